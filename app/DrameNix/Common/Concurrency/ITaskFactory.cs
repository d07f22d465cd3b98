/*
 * Wraps task creation, delays, continuations and combinators in an interface. StartNew takes an
 * action or a function, with optional state, cancellation token or creation options. Delay and
 * DelayAndContinue cover timed waits, and WhenAny, WhenAll and FromResult cover composition.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Concurrency
{
    public interface ITaskFactory
    {
        Task StartNew(Action action);

        Task StartNew(Action<object> action, object state);

        Task StartNew(Action action, CancellationToken cancellationToken);

        Task StartNew(Action<object> action, object state, CancellationToken cancellationToken);

        Task StartNew(Action action, TaskCreationOptions creationOptions);

        Task StartNew(Action<object> action, TaskCreationOptions creationOptions);

        Task StartNew(Action<object> action, object state, TaskCreationOptions creationOptions);

        Task<TResult> StartNew<TResult>(Func<TResult> function);

        Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state);

        Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state, CancellationToken cancellationToken);

        Task Delay(TimeSpan time, CancellationToken token);

        Task Delay(TimeSpan time);

        /// <summary>
        /// Runs continueAction once the delay task ends; the longer overload also accepts
        /// continuation options and a scheduler.
        /// </summary>
        Task DelayAndContinue(TimeSpan time, CancellationToken token, Action<Task> continueAction);

        Task DelayAndContinue(TimeSpan time, CancellationToken token, Action<Task> continueAction, TaskContinuationOptions taskContinuationOptions, TaskScheduler taskScheduler);

        Task DelayAndContinue(TimeSpan time, Action<Task> continueAction);

        Task WhenAny(params Task[] task);

        Task WhenAll(params Task[] tasks);

        Task<TResult> FromResult<TResult>(TResult result);

        /// <summary>
        /// Gives a scheduler for the calling thread's synchronization context, which suits the
        /// scheduler argument of the five-argument DelayAndContinue.
        /// </summary>
        TaskScheduler GetTaskSchedulerFromCurrentSynchronizationContext();
    }
}
