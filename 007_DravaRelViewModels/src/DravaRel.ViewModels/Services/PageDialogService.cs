/*
 * Implements Prism's IPageDialogService on top of Acr.UserDialogs through UserDialogs.Instance.
 * Each overload that takes a FlowDirection forwards to its counterpart without one. The overload
 * that takes IActionSheetButton objects turns them into strings, shows the string action sheet,
 * and then presses the button whose text comes back.
 */
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.AppModel;
using Prism.Services;

namespace DravaRel.ViewModels.Services
{
    /// <summary>
    /// De dialogen van de app (alert, bevestiging, actionsheet) als dialogen van het toestel.
    /// </summary>
    public class PageDialogService : IPageDialogService
    {
        /// <summary>
        /// Prism passes the title first, but ConfirmAsync takes the message first, so the two are
        /// swapped here. The result is true when the accept button is chosen.
        /// </summary>
        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            UserDialogs.Instance.ConfirmAsync(message, title, acceptButton, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton, FlowDirection flowDirection) =>
            DisplayAlertAsync(title, message, acceptButton, cancelButton);

        public Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            UserDialogs.Instance.AlertAsync(message, title, cancelButton);

        public Task DisplayAlertAsync(string title, string message, string cancelButton, FlowDirection flowDirection) =>
            DisplayAlertAsync(title, message, cancelButton);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons) =>
            UserDialogs.Instance.ActionSheetAsync(title, cancelButton, destroyButton, null, otherButtons);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, FlowDirection flowDirection, params string[] otherButtons) =>
            DisplayActionSheetAsync(title, cancelButton, destroyButton, otherButtons);

        /// <summary>
        /// Example: Cancel (IsCancel), Delete (IsDestroy) and Edit become a sheet with cancel
        /// "Cancel", destroy "Delete" and other buttons ["Edit"]. Tapping Edit returns "Edit", and
        /// that button is then pressed. Only the first cancel button and the first destroy button
        /// are shown, and when texts are duplicated the first match is pressed.
        /// </summary>
        public async Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons)
        {
            var gekozen = await DisplayActionSheetAsync(title,
                buttons.FirstOrDefault(b => b.IsCancel)?.Text,
                buttons.FirstOrDefault(b => b.IsDestroy)?.Text,
                buttons.Where(b => !b.IsCancel && !b.IsDestroy).Select(b => b.Text).ToArray());

            var button = buttons.FirstOrDefault(b => b.Text == gekozen);
            if (button != null)
            {
                await button.PressButton();
            }
        }

        public Task DisplayActionSheetAsync(string title, FlowDirection flowDirection, params IActionSheetButton[] buttons) =>
            DisplayActionSheetAsync(title, buttons);

        /// <summary>
        /// Returns the entered text on OK and null on cancel. A null placeholder is passed on as an
        /// empty string.
        /// </summary>
        public async Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null,
            int maxLength = -1, KeyboardType keyboardType = KeyboardType.Default, string initialValue = "")
        {
            var result = await UserDialogs.Instance.PromptAsync(message, title, accept, cancel, placeholder ?? "");
            return result.Ok ? result.Text : null;
        }
    }
}
