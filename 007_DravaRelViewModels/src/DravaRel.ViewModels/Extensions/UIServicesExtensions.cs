/*
 * Wraps the dialog service in helpers that build alerts from localized resources, passed as
 * lambdas rather than as strings. ShowDialog turns an optional Dialog into either a yes/no
 * question whose answer it returns, or an OK-only notice. The remaining helpers show fixed
 * messages.
 */
using System.Threading.Tasks;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;

namespace DravaRel.ViewModels.Extensions
{
    public static class UIServicesExtensions
    {
        /// <summary>
        /// Forwards to the IDialogService overload below, using the dialog service held by the UI
        /// services.
        /// </summary>
        public static Task<bool> ShowDialog(this IUIServices uiServices, Dialog dialogData) =>
            uiServices.DialogService.ShowDialog(dialogData);

        /// <summary>
        /// A null dialog returns true with nothing shown. A dialog requiring user input returns the
        /// user's yes (true) or no (false). Any other dialog shows an OK alert and then returns
        /// false.
        /// </summary>
        public static async Task<bool> ShowDialog(this IDialogService dialogService, Dialog dialogData)
        {
            switch (dialogData)
            {
                case var dialog when dialog == null:
                    return true;
                case var dialog when dialog.RequiresUserInput:
                    return await dialogService.DisplayAlertAsync(dialog.Title,
                        dialog.Message, () => AppResources.Yes, () => AppResources.No);
                default:
                    await dialogService.DisplayAlertAsync(dialogData.Title,
                        dialogData.Message, () => AppResources.ButtonOk);
                    break;
            }

            return false;
        }

        /// <summary>
        /// Each of these helpers pairs a fixed title and message resource with a single OK button
        /// and returns the alert's task.
        /// </summary>
        public static Task ShowNoInternetDialog(this IDialogService dialogService) =>
            dialogService.DisplayAlertAsync(() => AppResources.NoConnectivityMessageTitleLabel,
                () => AppResources.NoConnectivityMessageSubTitleLabel, () => AppResources.ButtonOk);

        public static Task ShowVerantwoordingConflictDialog(this IDialogService dialogService) =>
            dialogService.DisplayAlertAsync(() => AppResources.AttentionLabel,
                () => AppResources.VerantwoordingConflictMessage, () => AppResources.ButtonOk);

        public static Task ShowRegistrationOvernemenErrorDialog(this IDialogService dialogService) =>
            dialogService.DisplayAlertAsync(() => AppResources.AttentionLabel,
                () => AppResources.RegistratiesOvernemenDialogErrorMessage, () => AppResources.ButtonOk);
    }
}
