/*
 * Lets concurrent callers share one in-flight task: under padLock a new task is started only when
 * the stored one has completed, otherwise the running one is returned.
 */
using System;
using System.Threading.Tasks;

namespace DravaRel.Models.Helpers
{
    public static class TaskHelpers
    {
        public static Task ReuseRunningTask(object padLock, ref Task runningTask, Func<Task> taskToWaitFor)
        {
            lock (padLock)
            {
                // runningTask must already hold a task; for example, while a refresh runs, a
                // second caller gets that same task instead of starting another.
                if (runningTask.IsCompleted)
                {
                    runningTask = taskToWaitFor();
                }

                return runningTask;
            }
        }
        
        public static Task<T> ReuseRunningTask<T>(object padLock, ref Task<T> runningTask, Func<Task<T>> taskToWaitFor)
        {
            lock (padLock)
            {
                if (runningTask.IsCompleted)
                {
                    runningTask = taskToWaitFor();
                }

                return runningTask;
            }
        }
    }
}
