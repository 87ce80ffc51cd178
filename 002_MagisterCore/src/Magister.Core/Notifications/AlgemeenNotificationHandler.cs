/*
 * Handles Algemeen push notifications by showing their title and message in an alert dialog. It
 * never selects a user account to switch to.
 */
using Magister.Api.Model;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace Magister.Core.Notifications
{
    public class AlgemeenNotificationHandler : INotificationTypeHandler
    {
        private readonly IDialogService dialogService;

        public AlgemeenNotificationHandler(IDialogService dialogService)
        {
            this.dialogService = dialogService ?? throw new ArgumentNullException();
        }

        public async Task HandleNotification(CrossNotification notification, bool receivedInForeGround)
        {
            // Invalid notifications are ignored without any message, and the alert is shown in the
            // same way in the foreground and the background.
            if (IsValid(notification))
            {
                await dialogService.ShowAlertAsync(notification.Title, notification.Message);
            }
        }

        public UserAccount GetUserAccountToSwitchTo(CrossNotification notification)
        {
            // Null tells callers that no account switch applies to this notification type.
            return null;
        }

        private bool IsValid(CrossNotification notification)
        {
            // A title or message made only of whitespace makes the notification invalid.
            return notification != null && !string.IsNullOrWhiteSpace(notification.Title) && !string.IsNullOrWhiteSpace(notification.Message) && notification.Type == PushNotificationType.Algemeen;
        }
    }
}
