/*
 * Gives the shared flow for push notification handlers that open a page for a specific user
 * account. HandleNotification checks the notification with the subclass's IsValid. In the
 * foreground it shows a local notification whose click callback runs HandleNotificationClicked,
 * and in the background it runs that method directly. HandleNotificationClicked asks the subclass
 * for the target account. It switches the active user when needed and then calls the subclass's
 * Navigate. If the account already matches, it navigates directly instead.
 */
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace Magister.Core.Notifications
{
    public abstract class BaseNotificationTypeHandler : INotificationTypeHandler
    {
        protected ILocalNotificationService LocalNotificationService { get; }
        protected IApplication Application { get; }
        protected IUserAccountsProvider UserAccountsProvider { get; }
        protected INavigationService NavigationService { get; }

        public BaseNotificationTypeHandler(ILocalNotificationService localNotificationService, IApplication application, IUserAccountsProvider userAccountsProvider, INavigationService navigationService)
        {
            LocalNotificationService = localNotificationService ?? throw new ArgumentNullException("localNotificationService");
            Application = application ?? throw new ArgumentNullException("application");
            UserAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException("userAccountsProvider");
            NavigationService = navigationService ?? throw new ArgumentNullException("navigationService");
        }

        public async Task HandleNotification(CrossNotification notification, bool receivedInForeGround)
        {
            if (IsValid(notification))
            {
                if (receivedInForeGround)
                {
                    // In the foreground nothing navigates yet. Account switching and navigation
                    // are deferred to the callback passed to the local notification service.
                    await LocalNotificationService.ShowLocalNotification(notification.Title, notification.Message, receivedInForeGround, () =>
                    {
                        return HandleNotificationClicked(notification, receivedInForeGround);
                    });
                }
                else
                {
                    // Outside the foreground no local notification is shown, and switching and
                    // navigation start at once.
                    await HandleNotificationClicked(notification, receivedInForeGround);
                }
            }
        }

        protected async Task HandleNotificationClicked(CrossNotification notification, bool receivedInForeGround)
        {
            var userAccountToSwitchTo = GetUserAccountToSwitchTo(notification);
            // A null account ends the handling, so no switch and no navigation take place.
            if (userAccountToSwitchTo == null)
            {
                return;
            }

            var currentActiveUserAccountId = UserAccountsProvider.GetActiveUserAccount()?.Id;
            // A switch is needed when there is no active account or its id differs. For example,
            // with active id 5 and target id 7 the user is switched, and with active id 7 the code
            // navigates in place.
            if (!currentActiveUserAccountId.HasValue || (currentActiveUserAccountId.HasValue && currentActiveUserAccountId.Value != userAccountToSwitchTo.Id))
            {
                // Navigation runs inside the callback given to SwitchUser, on the instance the
                // callback receives, and always as a root page.
                await Application.SwitchUser(this, userAccountToSwitchTo, async (that) => await that.Navigate(notification, userAccountToSwitchTo, true));
            }
            else
            {
                // With no switch, asRootPage is the inverse of the foreground flag, so a
                // background notification navigates as root and a foreground tap does not.
                await Navigate(notification, userAccountToSwitchTo, !receivedInForeGround);
            }
        }

        protected abstract bool IsValid(CrossNotification notification);
        public abstract UserAccount GetUserAccountToSwitchTo(CrossNotification notification);
        protected abstract Task Navigate(CrossNotification notification, UserAccount account, bool asRootPage);
    }
}
