// Stand-in for Acr.UserDialogs (not served): Alert, Confirm, Prompt and ActionSheet become pending dialogs
// (UserDialogs.Pending / UserDialogs.Current, event DialogShown) whose tasks complete when the host or a test
// answers them with UserDialogs.Answer(buttonOrText); toasts are recorded (UserDialogs.Toasts, event ToastShown).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IDisposable Toast(ToastConfig config);
    }

    public enum DialogKind
    {
        Alert,
        Confirm,
        Prompt,
        ActionSheet,
        Fingerprint
    }

    public sealed class PendingDialog
    {
        private readonly Func<string, bool> answer;
        private readonly Action cancel;

        internal PendingDialog(DialogKind kind, string title, string message, IReadOnlyList<string> buttons, string placeholder,
            Func<string, bool> answer, Action cancel)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons;
            Placeholder = placeholder;
            this.answer = answer;
            this.cancel = cancel;
        }

        public DialogKind Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        public string Placeholder { get; }

        internal bool TryAnswer(string text) => answer(text);
        internal void Cancel() => cancel();

        public override string ToString()
        {
            var lines = new List<string> { $"[{Kind}]" };
            if (!string.IsNullOrEmpty(Title)) lines.Add(Title);
            if (!string.IsNullOrEmpty(Message)) lines.Add(Message);
            if (Kind == DialogKind.Prompt) lines.Add($"<{Placeholder}>");
            lines.Add(string.Join(" | ", Buttons.Select(b => $"[{b}]")));
            return string.Join(Environment.NewLine, lines);
        }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
        public string Value => Text;
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
    }

    public class ToastAction
    {
        public string Text { get; set; }
        public System.Drawing.Color? TextColor { get; set; }
        public Action Action { get; set; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message) => Message = message;

        public string Message { get; set; }
        public System.Drawing.Color? MessageTextColor { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public ToastAction Action { get; set; }
    }

    /// <summary>
    /// Besides Instance and Init, this static class keeps the pending dialogs and toasts and raises
    /// events for them, which the real static UserDialogs class does not do.
    /// </summary>
    public static class UserDialogs
    {
        private static readonly object Gate = new object();
        private static readonly List<PendingDialog> pending = new List<PendingDialog>();
        private static readonly List<ToastConfig> toasts = new List<ToastConfig>();

        public static IUserDialogs Instance { get; set; } = new StandInUserDialogs();

        public static event EventHandler<PendingDialog> DialogShown;
        public static event EventHandler<PendingDialog> DialogClosed;
        public static event EventHandler<ToastConfig> ToastShown;

        public static PendingDialog Current { get { lock (Gate) return pending.FirstOrDefault(); } }
        public static IReadOnlyList<PendingDialog> Pending { get { lock (Gate) return pending.ToArray(); } }
        public static IReadOnlyList<ToastConfig> Toasts { get { lock (Gate) return toasts.ToArray(); } }

        /// <summary>
        /// Init ignores its argument and does nothing here; in the real library an Android app must
        /// call it with its activity before any dialog can be shown.
        /// </summary>
        public static void Init(object activity)
        {
        }

        // Answers the current dialog with a button text (alert/confirm/action sheet, case-insensitive) or, for a
        // prompt, the typed text (the prompt's cancel text cancels it). Returns false when nothing matched.
        public static bool Answer(string buttonOrText)
        {
            var dialog = Current;
            if (dialog == null || !dialog.TryAnswer(buttonOrText))
                return false;
            Close(dialog);
            return true;
        }

        // Dismisses the current dialog as the back button would (confirm: false, prompt: not ok, sheet: cancel).
        public static bool Dismiss()
        {
            var dialog = Current;
            if (dialog == null)
                return false;
            dialog.Cancel();
            Close(dialog);
            return true;
        }

        public static void ClearToasts()
        {
            lock (Gate)
                toasts.Clear();
        }

        internal static void Show(PendingDialog dialog, CancellationToken? cancelToken)
        {
            lock (Gate)
                pending.Add(dialog);
            // A cancelled token completes the task with the dialog's cancel result: done for an
            // alert, false for a confirm, a not-ok prompt, or the sheet's cancel text. The real
            // library cancels the task instead, so awaiting it throws.
            cancelToken?.Register(() =>
            {
                dialog.Cancel();
                Close(dialog);
            });
            DialogShown?.Invoke(null, dialog);
        }

        internal static void ShowToast(ToastConfig config)
        {
            lock (Gate)
                toasts.Add(config);
            ToastShown?.Invoke(null, config);
        }

        private static void Close(PendingDialog dialog)
        {
            bool removed;
            lock (Gate)
                removed = pending.Remove(dialog);
            if (removed)
                DialogClosed?.Invoke(null, dialog);
        }

        internal static bool Matches(string answer, string button) =>
            button != null && string.Equals(answer?.Trim(), button.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    internal sealed class StandInUserDialogs : IUserDialogs
    {
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var done = NewCompletion<bool>();
            UserDialogs.Show(new PendingDialog(DialogKind.Alert, title, message, new[] { okText ?? "Ok" }, null,
                answer => Complete(done, true), () => done.TrySetResult(true)), cancelToken);
            return done.Task;
        }

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) =>
            AlertAsync(config.Message, config.Title, config.OkText, cancelToken);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var done = NewCompletion<bool>();
            var ok = okText ?? "Ok";
            var cancel = cancelText ?? "Cancel";
            UserDialogs.Show(new PendingDialog(DialogKind.Confirm, title, message, new[] { ok, cancel }, null,
                answer => UserDialogs.Matches(answer, ok) ? Complete(done, true)
                    : UserDialogs.Matches(answer, cancel) && Complete(done, false),
                () => done.TrySetResult(false)), cancelToken);
            return done.Task;
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", CancellationToken? cancelToken = null)
        {
            var done = NewCompletion<PromptResult>();
            var ok = okText ?? "Ok";
            var cancel = cancelText ?? "Cancel";
            UserDialogs.Show(new PendingDialog(DialogKind.Prompt, title, message, new[] { ok, cancel }, placeholder,
                answer => UserDialogs.Matches(answer, cancel)
                    ? Complete(done, new PromptResult(false, string.Empty))
                    : Complete(done, new PromptResult(true, answer ?? string.Empty)),
                () => done.TrySetResult(new PromptResult(false, string.Empty))), cancelToken);
            return done.Task;
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var done = NewCompletion<string>();
            var all = (buttons ?? new string[0]).Concat(new[] { destructive, cancel }).Where(b => b != null).ToArray();
            UserDialogs.Show(new PendingDialog(DialogKind.ActionSheet, title, null, all, null,
                answer =>
                {
                    var chosen = all.FirstOrDefault(b => UserDialogs.Matches(answer, b));
                    return chosen != null && Complete(done, chosen);
                },
                () => done.TrySetResult(cancel)), cancelToken);
            return done.Task;
        }

        public IDisposable Toast(ToastConfig config)
        {
            UserDialogs.ShowToast(config);
            // The returned object does nothing when disposed; in the real library, disposing it
            // hides the toast.
            return new NoDispose();
        }

        private static TaskCompletionSource<T> NewCompletion<T>() =>
            new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        private static bool Complete<T>(TaskCompletionSource<T> done, T result)
        {
            done.TrySetResult(result);
            return true;
        }

        private sealed class NoDispose : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
