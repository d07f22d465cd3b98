/*
 * Queue of actions with Start, IsStarted and Count; Enqueue returns nothing, while TaskEnqueue
 * hands back a Task or Task<T> to await. The queue is disposable.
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
