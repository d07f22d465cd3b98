// Stands in for IConcurrentActionPriorityQueue, which no part holds: the action queue with the
// priority overloads that MultiproducerSingleConsumerPriorityQueue implements and its callers use.
using System;

namespace DrameNix.Common.Concurrency
{
    public interface IConcurrentActionPriorityQueue : IConcurrentActionQueue
    {
        void Enqueue(Action action, QueuePriority queuePriority);
        void Enqueue<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, QueuePriority queuePriority = QueuePriority.Standard);
        void Enqueue<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3, QueuePriority queuePriority = QueuePriority.Standard);
    }
}
