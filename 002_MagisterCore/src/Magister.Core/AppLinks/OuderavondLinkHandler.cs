/*
 * Turns an app link into navigation to the Ouderavonden page for one OuderavondId and
 * UitnodigingId pair. GetAppLinkFromValues fills a private OuderavondAppLink from the query
 * values. Validate then requires location Ouderavond, both ids positive, and a non-empty Uuid read
 * from the externeid key. Handle looks that Uuid up among the user accounts and switches user
 * first when it is not the current context's.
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
	public class OuderavondLinkHandler : IApplinkHandler
	{
		private readonly INavigationService navigationService;
		private readonly IUserContextService userContextService;
		private readonly IApplication application;
		private readonly IUserAccountsProvider userAccountProvider;

		public OuderavondLinkHandler(INavigationService navigationService, IUserContextService userContextService, IApplication application, IUserAccountsProvider userAccountProvider)
		{
			this.navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
			this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
			this.application = application ?? throw new ArgumentNullException(nameof(application));
			this.userAccountProvider = userAccountProvider ?? throw new ArgumentNullException(nameof(userAccountProvider));
		}

		/// <summary>
		/// Because Validate requires a Uuid, every accepted link goes through the account lookup.
		/// Unlike the other link handlers, there is no active-account route and no back step.
		/// </summary>
		public async Task Handle(string url)
		{
			var values = UrlHelper.GetQueryParameters(url);
			var ouderavondAppLink = this.GetAppLinkFromValues(values);
			if (this.Validate(ouderavondAppLink))
			{
				// The first matching account wins. An unknown Uuid opens Pages.AllAccounts
				// instead.
				var userAccount = this.userAccountProvider
					.GetUserAccounts()
					.FirstOrDefault(account => account.UuId == ouderavondAppLink.Uuid);

				if (userAccount == null)
				{
					await this.navigationService.NavigateToPageAsync(Pages.AllAccounts);
				}
				else
				{
					// Example: ouderavondid "5" and uitnodigingid "9" for the current user open
					// Ouderavonden with the tuple (5, 9). For another account, the same page is
					// opened from inside the SwitchUser callback.
					if (this.userContextService.UuId != userAccount.UuId)
					{
						// Bij het benaderen van een andere app-context gaan we eerst switchen
						await this.application.SwitchUser(this.navigationService, userAccount, async that =>
						{
							await that.CreateOrUpdateFlyoutPageAsync(Pages.Ouderavonden, (ouderavondAppLink.OuderavondId, ouderavondAppLink.UitnodigingId));
						});
					}
					else
					{
						// De gebruiker is gelijk, gewoon de route gaan gebruiken.
						await this.navigationService.NavigateToPageAsync(Pages.Ouderavonden, (ouderavondAppLink.OuderavondId, ouderavondAppLink.UitnodigingId));
					}
				}
			}
		}

		/// <summary>
		/// Fields stay at their defaults (0, Unknown, Guid.Empty) when a key is missing or its text
		/// does not parse, and Validate then rejects the link. Location parsing ignores case.
		/// </summary>
		private OuderavondAppLink GetAppLinkFromValues(System.Collections.Generic.IDictionary<string, string> values)
		{
			OuderavondAppLink result = new OuderavondAppLink();
			if (values.TryGetValue("uitnodigingid", out string uitnodigingIdStr)
				&& int.TryParse(uitnodigingIdStr, out int uitnodigingIdInt))
			{
				result.UitnodigingId = uitnodigingIdInt;
			}

			if (values.TryGetValue("ouderavondid", out string ouderavondIdStr)
				&& int.TryParse(ouderavondIdStr, out int ouderavondIdInt))
			{
				result.OuderavondId = ouderavondIdInt;
			}

			if (values.TryGetValue("location", out string locationStr)
				&& System.Enum.TryParse(locationStr, true, out AppLinkType locationEnum))
			{
				result.Location = locationEnum;
			}

			if (values.TryGetValue("externeid", out string uuidStr)
				&& Guid.TryParse(values["externeid"], out Guid uuidGuid))
			{
				result.Uuid = uuidGuid;
			}

			return result;
		}

		/// <summary>
		/// A zero or negative value in either id rejects the link.
		/// </summary>
		private bool Validate(OuderavondAppLink appLink)
		{
			return appLink.Location == AppLinkType.Ouderavond &&
					appLink.OuderavondId > 0 && appLink.UitnodigingId > 0 &&
					appLink.Uuid != Guid.Empty;
		}

		private sealed class OuderavondAppLink
		{
			public AppLinkType Location;

			public int OuderavondId;

			public int UitnodigingId;

			public Guid Uuid;
		}
	}
}
