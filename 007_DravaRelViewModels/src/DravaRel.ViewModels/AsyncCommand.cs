/*
 * Wraps an asynchronous delegate as a Xamarin.Forms ICommand that runs one execution at a time.
 * Calls that arrive while the previous task is still running are dropped. CanExecuteChanged
 * handlers are held through WeakEventManager, so the command doesn't keep its subscribers alive.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
    public class AsyncCommand : ICommand
    {
        public AsyncCommand(Func<object, Task> execute, Func<object, bool>? canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        private readonly Func<object, Task> execute;
        private readonly Func<object, bool>? canExecute;
        private readonly WeakEventManager weakEventManager = new WeakEventManager();
        private readonly object taskLock = new object();
        private Task task = Task.CompletedTask;

        public event EventHandler? CanExecuteChanged
        {
            add => weakEventManager.AddEventHandler(value, nameof(CanExecuteChanged));
            remove => weakEventManager.RemoveEventHandler(value, nameof(CanExecuteChanged));
        }

        public void RaiseCanExecuteChanged() =>
            weakEventManager.HandleEvent(this, EventArgs.Empty, nameof(CanExecuteChanged));

        public virtual Task ExecuteAsync(object? parameter)
        {
            // Double-checked: the lock only guards starting a new task, so two threads can't both
            // launch execute. A call made while the stored task is still running returns
            // Task.CompletedTask without invoking execute.
            if (task.IsCompleted)
            {
                lock (taskLock)
                {
                    if (task.IsCompleted)
                    {
                        return task = execute(parameter);
                    }
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// With no canExecute delegate the command is always executable.
        /// </summary>
        public bool CanExecute(object? parameter) => canExecute?.Invoke(parameter) ?? true;

        [Obsolete("Use ExecuteAsync")]
        public void Execute(object parameter) => ExecuteAsync(parameter);
    }
}
