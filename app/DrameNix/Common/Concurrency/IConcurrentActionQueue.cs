/*
 * Disposable action queue with a Start step and a Count. Enqueue returns nothing, while
 * TaskEnqueue returns a task, with a result for the Func overload.
 */
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Concurrency
{

    public interface IConcurrentActionQueue : IDisposable
    {
        void Start();
        void Enqueue(Action action);
        Task TaskEnqueue(Action action);
        Task<T> TaskEnqueue<T>(Func<T> action);

        bool IsStarted { get; }
        int Count { get; }
    }
}
