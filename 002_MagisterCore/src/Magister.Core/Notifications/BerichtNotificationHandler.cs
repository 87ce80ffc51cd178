/*
 * Handles Bericht push notifications. A notification is valid when its Uuid is not empty. The
 * target account is found by that Uuid. Navigation loads the message whose id is parsed from
 * NavigationInfo and opens the BerichtMappenOP page with it as the "bericht" parameter.
 */
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using DravaRel.Models;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Magister.Core.Notifications
{
    public class BerichtNotificationHandler : BaseNotificationTypeHandler
    {
        public BerichtNotificationHandler(ILocalNotificationService localNotificationService, IApplication application, IUserAccountsProvider userAccountsProvider, INavigationService navigationService, IModel model) : base(localNotificationService, application, userAccountsProvider, navigationService)
        {
            Model = model ?? throw new ArgumentNullException("model");
        }

        public IModel Model { get; }

        protected override bool IsValid(CrossNotification notification)
        {
            return notification != null && notification.Uuid != Guid.Empty && notification.Type == PushNotificationType.Bericht;
        }

        public override UserAccount GetUserAccountToSwitchTo(CrossNotification notification)
        {
            var activeUserAccount = UserAccountsProvider.GetActiveUserAccount();
            // An active Ouder account whose UuId matches is kept as it is, so the base handler
            // sees equal ids and does not switch.
            if (activeUserAccount?.IsOuderAccount == true && (activeUserAccount?.UuId == notification.Uuid))
            {
                return activeUserAccount;
            }
            // Otherwise the first account with a matching UuId whose Kind is null or visible to
            // the parent is used. If there is none, the result is null and the base handler stops.
            return UserAccountsProvider.GetUserAccounts().Where(u => u.UuId == notification.Uuid).Where(u => u.Kind == null || u.Kind.ZichtbaarVoorOuder).FirstOrDefault();
        }

        protected async override Task Navigate(CrossNotification notification, UserAccount account, bool asRootPage)
        {
            // A NavigationInfo of "42" gives id 42. Null or non-numeric text gives 0.
            var berichtId = int.TryParse(notification.NavigationInfo, out var id) ? id : 0;
            // Errors from the load are replaced by an empty sequence. DefaultIfEmpty then makes
            // the await yield null, because awaiting an empty observable would throw.
            var bericht = await Model.Berichten.GetNewBericht(berichtId).Catch(System.Reactive.Linq.Observable.Empty<DravaRel.Models.Entities.Berichten.Bericht>()).DefaultIfEmpty();

            var pageName = Pages.BerichtMappenOP;
            var navigationParameters = new Prism.Navigation.NavigationParameters
            {
                { "bericht", bericht }
            };
            // Both branches open the page as root. The true case creates or updates the flyout
            // page, and the false case navigates as root through the navigation service.
            if (asRootPage)
            {
                await NavigationService.CreateOrUpdateFlyoutPageAsync(pageName, navigationParameters);
            }
            else
            {
                await NavigationService.NavigateToPageAsRootAsync(pageName, navigationParameters);
            }
        }
    }
}
