/*
 * Shows a local notification and runs a callback when the user clicks it. If the notification
 * center cannot be used, a toast with an action button takes its place. Otherwise the
 * Plugin.Toasts notificator is awaited, and the callback runs only on a click. Each notification
 * attempt ends by clearing all delivered notifications and releasing the notification center
 * helper's current delegate.
 */
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Plugin.Toasts;
using System;
using System.Threading.Tasks;
using DravaRel.Utils.Logging;

namespace Magister.Core.Helper
{
    public class LocalNotificationService : ILocalNotificationService
    {
        private readonly IToastNotificator notificator;
        private readonly ILogger logger;
        private readonly INotificationCenterHelper notificationCenterHelper;
        private readonly IDialogService dialogService;
        private readonly IResourceHelper resourceHelper;

        public LocalNotificationService(IToastNotificator notificator,
                                        ILogger logger,
                                        INotificationCenterHelper notificationCenterHelper,
                                        IDialogService dialogService,
                                        IResourceHelper resourceHelper)
        {
            // Every dependency is required, and a null argument throws here in the constructor.
            this.notificator = notificator ?? throw new ArgumentNullException();
            this.logger = logger ?? throw new ArgumentNullException();
            this.notificationCenterHelper = notificationCenterHelper ?? throw new ArgumentNullException();
            this.dialogService = dialogService ?? throw new ArgumentNullException();
            this.resourceHelper = resourceHelper ?? throw new ArgumentNullException();
        }

        public async Task ShowLocalNotification(string title, string message, bool receivedInForeGround, Func<Task> onNotificationClick)
        {
            if (!this.notificationCenterHelper.CanUseLocalNotificationCenter())
            {
                // The wrapping lambda is never null, so this toast always carries its action
                // button, whatever onNotificationClick is.
                dialogService.ShowToast(message, async () =>
                {
                    await onNotificationClick();
                });

                return;
            }

            var res = await Notify(title, message);
            if (res == LocalNotificationResult.Handled)
            {
                await onNotificationClick();
            }
        }

        private async Task<LocalNotificationResult> Notify(string title, string message)
        {
            LocalNotificationResult result = LocalNotificationResult.Unhandled;
            try
            {
                var options = new NotificationOptions()
                {
                    Title = title,
                    Description = message,
                    IsClickable = true,
                    AndroidOptions = new AndroidOptions()
                    {
                        SmallDrawableIcon = resourceHelper.MagisterIcon,
                        ViewText = message,
                    },
                };
                INotificationResult notificationResult = await this.notificator.Notify(options);
                // Only a Clicked action counts as Handled. Any other action, or an exception while
                // building or showing the notification, leaves the result Unhandled.
                result = notificationResult.Action == NotificationAction.Clicked ? LocalNotificationResult.Handled : LocalNotificationResult.Unhandled;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whether or not showing succeeded, so delivered notifications are cleared
                // and the delegate is released even after an exception.
                this.notificator.CancelAllDelivered();
                this.notificationCenterHelper.ReleaseCurrentDelegate();
            }
            return result;
        }
    }
}
