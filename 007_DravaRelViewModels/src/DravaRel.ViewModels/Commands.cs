/*
 * Builds logged, cached AsyncCommands for view model properties. Every public overload adapts its
 * delegate to Func<object, Task> (casting the parameter to T, or turning an IObservable<Unit> into
 * a Task) and passes the hash code of the original delegate to the private GetLogCommand. That
 * method keys a static cache on the declaring type of the calling member plus the caller name. It
 * returns the cached command when the hash matches; otherwise it builds a new command whose
 * execution first logs a tracking event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Utils.Logging;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
    public static class Commands
    {
        private static readonly object PadLock = new object();

        private static IDictionary<string, ValueTuple<int, AsyncCommand>> cachedCommands =
            new Dictionary<string, ValueTuple<int, AsyncCommand>>();

        /// <summary>
        /// Resolved on first command execution from Application.Current; if the app isn't an
        /// ILoggingApplication the logger is null and events are skipped.
        /// </summary>
        private static readonly Lazy<ILogger?> logger =
            new Lazy<ILogger?>(() => (Xamarin.Forms.Application.Current as ILoggingApplication)?.GetLogger());

        public static ICommand GetLogCommand<T>(Func<T, Task> execute, Func<T, bool>? canExecute = null,
            [CallerMemberName] string callerName = "") => GetLogCommand(execute.GetHashCode(),
            param => execute((T) param),
            param => canExecute?.Invoke((T) param) ?? true,
            callerName);

        public static ICommand GetLogCommand<T>(Func<T, IObservable<Unit>> execute, Func<T, bool>? canExecute = null,
            [CallerMemberName] string callerName = "") => GetLogCommand(execute.GetHashCode(),
            param => execute((T) param).ToTask(),
            param => canExecute?.Invoke((T) param) ?? true,
            callerName);

        public static ICommand GetLogCommand(Func<IObservable<Unit>> execute, Func<bool>? canExecute = null,
            [CallerMemberName] string callerName = "") => GetLogCommand(execute.GetHashCode(),
            param => execute().ToTask(),
            _ => canExecute?.Invoke() ?? true,
            callerName);

        public static ICommand GetLogCommand(Func<Task> execute, Func<bool>? canExecute = null,
            [CallerMemberName] string callerName = "") => GetLogCommand(execute.GetHashCode(),
            param => execute(),
            param => canExecute?.Invoke() ?? true,
            callerName);

        private static ICommand GetLogCommand(int executeHashCode, Func<object, Task> execute,
            Func<object, bool> canExecute, [CallerMemberName] string callerName = "")
        {
            // Frame 0 is this method, frame 1 the public overload and frame 2 the member that
            // asked for the command. For ViewModelBase.RefreshCommand the getter is declared in
            // ViewModelBase, giving the key "ViewModelBase.RefreshCommand".
            var viewmodelName = new StackFrame(2).GetMethod()!.DeclaringType!.Name;
            var commandName = callerName;
            var key = viewmodelName + "." + commandName;

            lock (PadLock)
            {
                // A hit needs both the same key and the same execute hash code. On a hit the
                // cached command keeps its original canExecute, and raising CanExecuteChanged
                // makes bindings query it again. On a miss the entry under that key is
                // overwritten.
                if (cachedCommands.TryGetValue(key, out var cachedCommand) && cachedCommand.Item1 == executeHashCode)
                {
                    cachedCommand.Item2.RaiseCanExecuteChanged();

                    return cachedCommand.Item2;
                }

                var newCommand = new AsyncCommand(AddLogging(execute, commandName, viewmodelName), canExecute);
                cachedCommands[key] = (executeHashCode, newCommand);

                return newCommand;
            }
        }

        private static Func<object, Task> AddLogging(Func<object, Task> execute, string commandName,
            string viewmodelName) =>
            param =>
            {
                logger.Value?.TrackEvent("Command " + commandName,
                    new Dictionary<string, string> {{"viewmodel", viewmodelName}});

                return execute(param);
            };
    }
}
