/*
 * Handles Cijfer push notifications for Leerling or Ouder persons. It finds the target account
 * from the tenant, Uuid and person id carried by the notification and opens the
 * LaatsteCijferOverzicht page with the value true as its parameter.
 */
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace Magister.Core.Notifications
{
    public class CijferNotificationHandler : BaseNotificationTypeHandler
    {
        public CijferNotificationHandler(ILocalNotificationService localNotificationService, IApplication application, IUserAccountsProvider userAccountsProvider, INavigationService navigationService) : base(localNotificationService, application, userAccountsProvider, navigationService)
        {
        }

        protected override bool IsValid(CrossNotification notification)
        {
            // All conditions must hold. A PersonId of 0, an empty Uuid or any other PersoonType
            // rejects the notification.
            return notification != null && notification.Uuid != Guid.Empty && notification.PersonId > 0 && notification.Type == PushNotificationType.Cijfer && (notification.PersoonType == PushNotificationPersoonType.Leerling || notification.PersoonType == PushNotificationPersoonType.Ouder);
        }

        public override UserAccount GetUserAccountToSwitchTo(CrossNotification notification)
        {
            // A null result, when no stored account matches all three keys, makes the base handler
            // stop without navigating.
            return UserAccountsProvider.GetUserAccount(notification.TenantId, notification.Uuid, notification.PersonId);
        }

        protected override async Task Navigate(CrossNotification notification, UserAccount account, bool asRootPage)
        {
            // The same true value is passed as the page parameter in both branches.
            var asOverzicht = true;
            if (asRootPage)
            {
                await NavigationService.CreateOrUpdateFlyoutPageAsync(Pages.LaatsteCijferOverzicht, asOverzicht);
            }
            else
            {
                await NavigationService.NavigateToPageAsync(Pages.LaatsteCijferOverzicht, asOverzicht, false);
            }
        }
    }
}
