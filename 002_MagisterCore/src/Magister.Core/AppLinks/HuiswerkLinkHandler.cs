/*
 * Turns an app link into navigation to the Afspraak page for one agenda item. Handle parses the
 * link's query values into a private HuiswerkAppLink and drops the link unless Location is
 * Huiswerk and the item id is positive. Without a user id, it opens the page for the active
 * account. With a user id, HandleNavigationWithUserId looks the account up and switches user first
 * when that account differs from the current context.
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
	public class HuiswerkLinkHandler : IApplinkHandler
	{
		private readonly INavigationService navigationService;
		private readonly IUserContextService userContextService;
		private readonly IApplication application;
		private readonly IUserAccountsProvider userAccountProvider;

		public HuiswerkLinkHandler(INavigationService navigationService, IUserContextService userContextService, IApplication application, IUserAccountsProvider userAccountProvider)
		{
			this.navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
			this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
			this.application = application ?? throw new ArgumentNullException(nameof(application));
			this.userAccountProvider = userAccountProvider ?? throw new ArgumentNullException(nameof(userAccountProvider));
		}

		/// <summary>
		/// Example: values idagendaitem "42" and location "huiswerk" with no userid leave UserId at
		/// Guid.Empty. If an account is active, Afspraak then opens with the tuple (42, 0). A link
		/// that fails Validate causes no navigation at all.
		/// </summary>
		public async Task Handle(string url)
		{
			var values = UrlHelper.GetQueryParameters(url);
			var huiswerkAppLink = this.GetAppLinkFromValues(values);
			if (this.Validate(huiswerkAppLink))
			{
				// An Afspraak page that is already shown is left first, before the new one opens.
				if (this.navigationService.CurrentPage == Pages.Afspraak)
				{
					await this.navigationService.NavigateBackAsync();
				}

				// If no account is active, the link ends here without navigation, though the back
				// step above may already have run.
				if (huiswerkAppLink.UserId == Guid.Empty)
				{
					// De huidige gebruiker is al de actieve gebruiker met nieuwe context.
					// Allen navigeren naar de nieuwe URL.

					if (this.userAccountProvider.GetActiveUserAccount() != null)
					{
						await this.navigationService.NavigateToPageAsync(Pages.Afspraak, (huiswerkAppLink.IdAgendaItem, 0));
					}
				}
				else
				{
					await this.HandleNavigationWithUserId(huiswerkAppLink);
				}
			}
		}

		/// <summary>
		/// FirstOrDefault takes the first account with a matching UuId. If nothing matches,
		/// Pages.AllAccounts opens instead of the target page.
		/// </summary>
		private async Task HandleNavigationWithUserId(HuiswerkAppLink huiswerkAppLink)
		{
			var userAccount = this.userAccountProvider
				.GetUserAccounts()
				.FirstOrDefault(account => account.UuId == huiswerkAppLink.UserId);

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
						await that.CreateOrUpdateFlyoutPageAsync(Pages.Afspraak, (huiswerkAppLink.IdAgendaItem, 0));
					});
				}
				else
				{
					// De gebruiker is gelijk, gewoon de route gaan gebruiken.
					await this.navigationService.NavigateToPageAsync(Pages.Afspraak, (huiswerkAppLink.IdAgendaItem, 0));
				}
			}
		}

		/// <summary>
		/// Each field is set only when its key exists and its text parses; otherwise it keeps its
		/// default (0, Unknown, Guid.Empty). Location parsing ignores case and also accepts numeric
		/// text, so "2" parses as Huiswerk.
		/// </summary>
		private HuiswerkAppLink GetAppLinkFromValues(System.Collections.Generic.IDictionary<string, string> values)
		{
			var result = new HuiswerkAppLink();
			if (values.TryGetValue("idagendaitem", out var idAgendaItemStr)
				&& int.TryParse(idAgendaItemStr, out var idAgendaItemInt))
			{
				result.IdAgendaItem = idAgendaItemInt;
			}

			if (values.TryGetValue("location", out var locationStr)
				&& System.Enum.TryParse<AppLinkType>(locationStr, true, out var locationEnum))
			{
				result.Location = locationEnum;
			}

			if (values.TryGetValue("userid", out var userIdStr)
				&& Guid.TryParse(values["userid"], out var userIdGuid))
			{
				result.UserId = userIdGuid;
			}

			return result;
		}

		private bool Validate(HuiswerkAppLink appLink)
		{
			return appLink.Location == AppLinkType.Huiswerk && appLink.IdAgendaItem > 0;
		}

		private sealed class HuiswerkAppLink
		{
			public AppLinkType Location;

			public int IdAgendaItem;

			public Guid UserId;
		}
	}
}
