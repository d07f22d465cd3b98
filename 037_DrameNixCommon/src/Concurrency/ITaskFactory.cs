/*
 * Gives code a replaceable object for starting, delaying and combining tasks. The StartNew
 * overloads cover action and function forms, with or without state, cancellation and creation
 * options. DelayAndContinue pairs a timed wait with a continuation that receives the delay's Task.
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
        Task StartNew(Action<object> action, TaskCreationOptions creationOptions);
        Task StartNew(Action<object> action, object state, TaskCreationOptions creationOptions);
        Task<TResult> StartNew<TResult>(Func<TResult> function);
        Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state);
        Task<TResult> StartNew<TResult>(Func<object, TResult> function, object state, CancellationToken cancellationToken);
        Task Delay(TimeSpan time, CancellationToken token);
        Task Delay(TimeSpan time);
        Task DelayAndContinue(TimeSpan time, CancellationToken token, Action<Task> continueAction);
        Task DelayAndContinue(TimeSpan time, Action<Task> continueAction);
        /// <summary>
        /// Unlike Task.WhenAny, this returns a plain Task, so the result does not say which task
        /// finished.
        /// </summary>
        Task WhenAny(params Task[] task);
        Task WhenAll(params Task[] tasks);
    }
}
