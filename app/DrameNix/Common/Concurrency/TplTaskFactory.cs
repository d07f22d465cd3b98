/*
 * Implements ITaskFactory by forwarding each call directly to Task.Factory, the static Task
 * methods or TaskScheduler, with no state of its own. Code that depends on the interface thus
 * avoids calling the static TPL members itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Concurrency
{
    public class TplTaskFactory : ITaskFactory
    {
        /// <summary>
        /// One cached, already completed Task&lt;bool&gt; with result false, shared by every
        /// caller.
        /// </summary>
        public static Task CompletedTask => _completedTask;

        private static readonly Task _completedTask = Task.FromResult(false);

        //TaskFactory
        public Task StartNew(Action action)
        {
            // Task.Factory.StartNew runs on TaskScheduler.Current, which may not be the thread
            // pool when called from inside a task on another scheduler.
            return Task.Factory.StartNew(action);
        }

        public Task StartNew(Action action, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(action, cancellationToken);
        }

        public Task StartNew(Action action, TaskCreationOptions creationOptions)
        {
            return Task.Factory.StartNew(action, creationOptions);
        }

        public Task StartNew(Action<object> action, object state, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(action, state, cancellationToken);
        }

        public Task StartNew(Action<object> action, TaskCreationOptions creationOptions)
        {
            // Passes null as the state, so the action always receives null.
            return Task.Factory.StartNew(action, null, creationOptions);
        }

        public Task StartNew(Action<object> action, object state, TaskCreationOptions creationOptions)
        {
            return Task.Factory.StartNew(action, state, creationOptions);
        }

        public Task<TResult> StartNew<TResult>(Func<TResult> function)
        {
            return Task.Factory.StartNew(function);
        }

        public Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state)
        {
            return Task.Factory.StartNew(function, state);
        }

        public Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(function, state, cancellationToken);
        }

        public Task StartNew(Action<object> action, object state)
        {
            return Task.Factory.StartNew(action, state);
        }

        //Task
        public Task Delay(TimeSpan time, CancellationToken token)
        {
            return Task.Delay(time, token);
        }

        public Task Delay(TimeSpan time)
        {
            return Task.Delay(time);
        }

        public Task DelayAndContinue(TimeSpan time, CancellationToken token, Action<Task> continueAction)
        {
            // The same token guards the continuation. If the token is cancelled, the continuation
            // is cancelled too, continueAction does not run, and the returned task ends canceled.
            return Task.Delay(time, token).ContinueWith(continueAction, token);
        }

        public Task DelayAndContinue(TimeSpan time, CancellationToken token, Action<Task> continueAction, TaskContinuationOptions taskContinuationOptions, TaskScheduler taskScheduler)
        {
            // Lets the caller choose continuation options and a scheduler, for example one taken
            // from GetTaskSchedulerFromCurrentSynchronizationContext.
            return Task.Delay(time, token).ContinueWith(continueAction, token, taskContinuationOptions, taskScheduler);
        }

        public Task DelayAndContinue(TimeSpan time, Action<Task> continueAction)
        {
            // With no token, continueAction always runs once the delay has elapsed.
            return Task.Delay(time).ContinueWith(continueAction);
        }

        public Task WhenAny(params Task[] tasks)
        {
            // The underlying result is a Task<Task>. Because it is exposed only as Task, the first
            // finished task can be reached only by casting.
            return Task.WhenAny(tasks);
        }

        public Task WhenAll(params Task[] tasks)
        {
            // Completes when every task has finished, and faults with all their exceptions
            // gathered together if any of them failed.
            return Task.WhenAll(tasks);
        }

        public Task<TResult> FromResult<TResult>(TResult result)
        {
            return Task.FromResult(result);
        }

        public TaskScheduler GetTaskSchedulerFromCurrentSynchronizationContext()
        {
            // Throws InvalidOperationException when the calling thread has no current
            // SynchronizationContext.
            return TaskScheduler.FromCurrentSynchronizationContext();
        }
    }
}
