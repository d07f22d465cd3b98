using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Blocks until the task finishes; returns false when it faulted or was cancelled, instead
        /// of throwing.
        /// </summary>
        public static bool WaitAndHandleException(this Task task)
        {
            try
            {
                task.Wait();
                return true;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks whether a task has completed, and returns true if that task returns true.
        /// </summary>
        public static bool IsCompletedAndTrue(this Task<bool> task)
        {
            // Result is read only after IsCompleted, so this never blocks; a faulted task still
            // throws here.
            return task != null && task.IsCompleted && task.Result;
        }

        /// <summary>
        /// Checks whether a task has completed, and returns true if that task returns false.
        /// </summary>
        public static bool IsCompletedAndFalse(this Task<bool> task)
        {
            return task != null && task.IsCompleted && !task.Result;
        }
    }
}
