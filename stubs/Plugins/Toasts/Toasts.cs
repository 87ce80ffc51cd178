// Stand-in for Plugin.Toasts (Toasts.Forms.Plugin; not served): a local notification is recorded
// (ToastNotification.Delivered, event NotificationShown) and its task completes when the host or a test calls
// ToastNotification.Answer (tapped = NotificationAction.Clicked) or dismisses it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.Toasts
{
    public enum NotificationAction
    {
        Timeout,
        Clicked,
        Dismissed,
        ApplicationHidden,
        Failed
    }

    public interface INotificationResult
    {
        NotificationAction Action { get; set; }
    }

    public class NotificationResult : INotificationResult
    {
        public NotificationAction Action { get; set; }
    }

    public class AndroidOptions
    {
        public int SmallDrawableIcon { get; set; }
        public string ViewText { get; set; }
    }

    public interface INotificationOptions
    {
        string Title { get; }
        string Description { get; }
        bool IsClickable { get; }
        AndroidOptions AndroidOptions { get; }
    }

    public class NotificationOptions : INotificationOptions
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsClickable { get; set; }
        public AndroidOptions AndroidOptions { get; set; } = new AndroidOptions();
    }

    public interface IToastNotificator
    {
        Task<INotificationResult> Notify(INotificationOptions options);
        void CancelAllDelivered();
    }

    public class ToastNotification : IToastNotificator
    {
        private static readonly object Gate = new object();
        private static readonly List<(INotificationOptions Options, TaskCompletionSource<INotificationResult> Result)> delivered =
            new List<(INotificationOptions, TaskCompletionSource<INotificationResult>)>();

        public static event EventHandler<INotificationOptions> NotificationShown;

        public static IReadOnlyList<INotificationOptions> Delivered { get { lock (Gate) return delivered.Select(d => d.Options).ToArray(); } }

        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public static void Init(object activity)
        {
        }

        // Answers the oldest delivered notification (or the oldest that `which` picks): Clicked when tapped, Dismissed when swiped away.
        public static bool Answer(NotificationAction action, Func<INotificationOptions, bool> which = null)
        {
            TaskCompletionSource<INotificationResult> result;
            lock (Gate)
            {
                var i = delivered.FindIndex(d => which == null || which(d.Options));
                if (i < 0)
                    return false;
                result = delivered[i].Result;
                delivered.RemoveAt(i);
            }
            result.TrySetResult(new NotificationResult { Action = action });
            return true;
        }

        /// <summary>
        /// No system notification is shown; the options are only kept in Delivered, and the task
        /// stays open until Answer or CancelAllDelivered completes it.
        /// </summary>
        public Task<INotificationResult> Notify(INotificationOptions options)
        {
            var result = new TaskCompletionSource<INotificationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (Gate)
                delivered.Add((options, result));
            NotificationShown?.Invoke(this, options);
            return result.Task;
        }

        public void CancelAllDelivered()
        {
            List<TaskCompletionSource<INotificationResult>> open;
            lock (Gate)
            {
                open = delivered.Select(d => d.Result).ToList();
                delivered.Clear();
            }
            open.ForEach(r => r.TrySetResult(new NotificationResult { Action = NotificationAction.Dismissed }));
        }
    }
}
