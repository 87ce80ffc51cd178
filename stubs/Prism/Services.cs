// Stand-in for Prism (not served): Prism.Services dialog contract (implemented by the app's PageDialogService)
// and the action sheet buttons the view models create.
using System;
using System.Threading.Tasks;
using Prism.AppModel;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton, FlowDirection flowDirection);
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task DisplayAlertAsync(string title, string message, string cancelButton, FlowDirection flowDirection);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, FlowDirection flowDirection, params string[] otherButtons);
        Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons);
        Task DisplayActionSheetAsync(string title, FlowDirection flowDirection, params IActionSheetButton[] buttons);
        Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null,
            int maxLength = -1, KeyboardType keyboardType = KeyboardType.Default, string initialValue = "");
    }

    public interface IActionSheetButton
    {
        string Text { get; }
        bool IsCancel { get; }
        bool IsDestroy { get; }
        Task PressButton();
    }

    public class ActionSheetButton : IActionSheetButton
    {
        private readonly Action action;

        private ActionSheetButton(string text, Action action, bool isCancel, bool isDestroy)
        {
            Text = text;
            this.action = action;
            IsCancel = isCancel;
            IsDestroy = isDestroy;
        }

        public string Text { get; }
        public bool IsCancel { get; }
        public bool IsDestroy { get; }

        public Task PressButton()
        {
            action?.Invoke();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only Action-based factories exist in this stub; Prism's ActionSheetButton can also be
        /// built from a DelegateCommand.
        /// </summary>
        public static IActionSheetButton CreateButton(string text, Action action) => new ActionSheetButton(text, action, false, false);
        public static IActionSheetButton CreateCancelButton(string text, Action action) => new ActionSheetButton(text, action, true, false);
        public static IActionSheetButton CreateDestroyButton(string text, Action action) => new ActionSheetButton(text, action, false, true);
    }
}
