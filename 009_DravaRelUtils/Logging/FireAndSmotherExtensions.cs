/*
 * Lets a task run unawaited. A null task is ignored, and only when the task faults is its base
 * exception written to debug output and passed to the optional callback. Reading t.Exception marks
 * the fault as observed, so it is not raised as unobserved. Success and cancellation do nothing.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DravaRel.Utils.Logging
{
    public static class FireAndSmotherExtensions
    {
        public static void FireAndSmother(this Task task, Action<Exception> onError = null)
        {
            if (task == null)
            {
                return;
            }

            task.ContinueWith(t =>
            {
                var exception = t.Exception?.GetBaseException();
                Debug.WriteLine($"FireAndSmother: {exception}");
                onError?.Invoke(exception);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
