/*
 * Wraps Acr.UserDialogs alerts, confirmations, toasts and action sheets behind IDialogService.
 * Alerts and confirmations first wait briefly for the app to reach the foreground, which is looked
 * up through the dependency container. If it never gets there, alerts are skipped and
 * confirmations answer false. Toasts and action sheets are shown without that check.
 */
using Acr.UserDialogs;
using Magister.Api;
using Magister.Api.Interface;
using Magister.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace Magister.Core.Helper
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Polls up to 10 times at 200 ms, so it waits at most about 2 seconds and then checks once
        /// more. A null answer also keeps the loop going and ends as false.
        /// </summary>
        private static async Task<bool> IsAppInForeground()
        {
            int timeout = 10;
            int waitInMs = 200;
            int i = 0;

            while (IsAppInForegroundHelper() != true && i < timeout)
            {
                await Task.Delay(waitInMs);
                i++;
            }

            return IsAppInForegroundHelper() ?? false;
        }

        internal static bool? IsAppInForegroundHelper() => DependencyContainer.Instance.Resolve<IApplication>()?.IsAppInForeground;

        public async Task ShowAlertAsync(string title, string message, string buttonText)
        {

            if (await IsAppInForeground())
            {
                await UserDialogs.Instance.AlertAsync(message, title, buttonText);
            }
        }

        public async Task ShowAlertAsync(string title, string message)
        {
            if (await IsAppInForeground())
            {
                await UserDialogs.Instance.AlertAsync(message, title, "Ok");
            }
        }

        public async Task ShowAlertAsync(string message)
        {
            if (await IsAppInForeground())
            {
                await UserDialogs.Instance.AlertAsync(message, "Oeps", "Ok");
            }
        }
        public async Task ShowAlertAsync()
        {
            if (await IsAppInForeground())
            {
                await UserDialogs.Instance.AlertAsync("Er is iets misgegaan.", "Oeps", "Ok");
            }
        }

        /// <summary>
        /// When the app is not in the foreground, no dialog is shown and the result is false, the
        /// same as a cancel.
        /// </summary>
        public async Task<bool> ShowDialogAsync(string title, string message)
        {
            return await IsAppInForeground()
                ? await UserDialogs.Instance.ConfirmAsync(message, title, okText: "Akkoord", cancelText: "Annuleren")
                : false;
        }

        public async Task<bool> ShowDialogAsync(string title, string message, string okText, string cancelText)
        {
            return await IsAppInForeground()
                ? await UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText)
                : false;
        }

        /// <summary>
        /// Shown for 3 seconds. The action button is added only for a non-null action, and tapping
        /// it runs that action.
        /// </summary>
        public void ShowToast(string message, Action action)
        {
            var toastConfig = new ToastConfig(message)
            {
                MessageTextColor = System.Drawing.Color.White,
                Duration = TimeSpan.FromSeconds(3),
                BackgroundColor = System.Drawing.Color.FromArgb(50, 50, 50),
            };

            if (action != null)
            {
                toastConfig.Action = new ToastAction()
                {
                    Text = "Bekijken",
                    TextColor = System.Drawing.Color.FromArgb(0, 150, 219),
                    Action = action,
                };
            }

            UserDialogs.Instance.Toast(toastConfig);
        }

        public async Task<string> ShowActionSheet(string[] options, string verwijderen = null)
        {
            // Passes no title and no cancel token. Verwijderen, when given, becomes the
            // destructive button, and the result is the text of the tapped button.
            return await UserDialogs.Instance.ActionSheetAsync(null, "Annuleren", verwijderen, null, options);
        }
    }
}
