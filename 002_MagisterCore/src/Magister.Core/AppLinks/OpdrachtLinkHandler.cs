/*
 * Turns an app link into navigation to the Opdracht page for one item id. Handle parses the link's
 * query values into a private OpdrachtAppLink and drops the link unless Location is Opdracht and
 * IdOpdracht is positive. Without a user id, it opens the page for the active account. With a user
 * id, HandleNavigationWithUserId looks the account up and switches user first when that account
 * differs from the current context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;

namespace Magister.Core.AppLinks
{
	public class OpdrachtLinkHandler : IApplinkHandler
	{
		private readonly INavigationService navigationService;
		private readonly IUserContextService userContextService;
		private readonly IApplication application;
		private readonly IUserAccountsProvider userAccountProvider;

		public OpdrachtLinkHandler(INavigationService navigationService, IUserContextService userContextService, IApplication application, IUserAccountsProvider userAccountProvider)
		{
			this.navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
			this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
			this.application = application ?? throw new ArgumentNullException(nameof(application));
			this.userAccountProvider = userAccountProvider ?? throw new ArgumentNullException(nameof(userAccountProvider));
		}

		/// <summary>
		/// Example: values idopdracht "7" and location "opdracht" with no userid leave UserId at
		/// Guid.Empty. If an account is active, Opdracht then opens with the plain int 7, not a
		/// tuple as in the Huiswerk handler. A link that fails Validate causes no navigation.
		/// </summary>
		public async Task Handle(string url)
		{
			var values = UrlHelper.GetQueryParameters(url);
			var opdrachtenAppLink = this.GetAppLinkFromValues(values);
			if (this.Validate(opdrachtenAppLink))
			{
				// An Opdracht page that is already shown is left first, before the new one opens.
				if (this.navigationService.CurrentPage == Pages.Opdracht)
				{
					await this.navigationService.NavigateBackAsync();
				}

				// If no account is active, the link ends here without navigation, though the back
				// step above may already have run.
				if (opdrachtenAppLink.UserId == Guid.Empty)
				{
					// De huidige gebruiker is al de actieve gebruiker met nieuwe context.
					// Allen navigeren naar de nieuwe URL.

					if (this.userAccountProvider.GetActiveUserAccount() != null)
					{
						await this.navigationService.NavigateToPageAsync(Pages.Opdracht, opdrachtenAppLink.IdOpdracht);
					}
				}
				else
				{
					await this.HandleNavigationWithUserId(opdrachtenAppLink);
				}
			}
		}

		/// <summary>
		/// FirstOrDefault takes the first account with a matching UuId. If nothing matches,
		/// Pages.AllAccounts opens instead of the target page.
		/// </summary>
		private async Task HandleNavigationWithUserId(OpdrachtAppLink opdrachtenAppLink)
		{
			var userAccount = this.userAccountProvider
				.GetUserAccounts()
				.FirstOrDefault(account => account.UuId == opdrachtenAppLink.UserId);

			if (userAccount == null)
			{
				await this.navigationService.NavigateToPageAsync(Pages.AllAccounts);
			}
			else
			{
				// For another account, the page is opened inside the callback handed to
				// SwitchUser, through the object it passes in, not directly from here.
				if (this.userContextService.UuId != userAccount.UuId)
				{
					// Bij het benaderen van een andere app-context gaan we eerst switchen
					await this.application.SwitchUser(this.navigationService, userAccount, async that =>
					{
						await that.CreateOrUpdateFlyoutPageAsync(Pages.Opdracht, opdrachtenAppLink.IdOpdracht);
					});
				}
				else
				{
					// De gebruiker is gelijk, gewoon de route gaan gebruiken.
					await this.navigationService.NavigateToPageAsync(Pages.Opdracht, opdrachtenAppLink.IdOpdracht);
				}
			}
		}

		/// <summary>
		/// Each field is set only when its key exists and its text parses; otherwise it keeps its
		/// default (0, Unknown, Guid.Empty). Location parsing ignores case and also accepts numeric
		/// text, so "3" parses as Opdracht.
		/// </summary>
		private OpdrachtAppLink GetAppLinkFromValues(System.Collections.Generic.IDictionary<string, string> values)
		{
			OpdrachtAppLink result = new OpdrachtAppLink();
			if (values.TryGetValue("idopdracht", out string idAgendaItemStr)
				&& int.TryParse(idAgendaItemStr, out int idAgendaItemInt))
			{
				result.IdOpdracht = idAgendaItemInt;
			}

			if (values.TryGetValue("location", out string locationStr)
				&& System.Enum.TryParse(locationStr, true, out AppLinkType locationEnum))
			{
				result.Location = locationEnum;
			}

			if (values.TryGetValue("userid", out string userIdStr)
				&& Guid.TryParse(values["userid"], out Guid userIdGuid))
			{
				result.UserId = userIdGuid;
			}

			return result;
		}

		private bool Validate(OpdrachtAppLink appLink)
		{
			return appLink.Location == AppLinkType.Opdracht && appLink.IdOpdracht > 0;
		}

		private sealed class OpdrachtAppLink
		{
			public AppLinkType Location;

			public int IdOpdracht;

			public Guid UserId;
		}
	}
}
