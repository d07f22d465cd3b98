// Stands in for PriorityQueueItem<...>, which no part holds: the queued call with its arguments
// and priority that MultiproducerSingleConsumerPriorityQueue builds and runs.
using System;

namespace DrameNix.Common.Concurrency
{
    /// <summary>
    /// Each class wraps a delegate, its arguments and a queue priority, all captured at
    /// construction, and invokes the delegate only when Execute is called. The nine classes differ
    /// only in how many arguments they carry, from one to nine. Because all of them implement
    /// IPriorityQueueItem, a consumer can hold them in one collection and run any of them without
    /// knowing the argument types. The fields keep exactly what was passed: value-type arguments
    /// are copied at construction, and reference-type arguments refer to the same objects. A change
    /// to such an object after queuing is therefore visible when Execute runs.
    /// </summary>
    public class PriorityQueueItem<T> : IPriorityQueueItem
    {
        /// <summary>
        /// The delegate is not checked for null; a null action fails only when Execute runs, with a
        /// NullReferenceException.
        /// </summary>
        private readonly Action<T> _action;
        private readonly T _arg;

        public PriorityQueueItem(Action<T> action, T arg, QueuePriority queuePriority)
        {
            _action = action;
            _arg = arg;
            QueuePriority = queuePriority;
        }

        /// <summary>
        /// Get-only and set once in the constructor, so an item's priority cannot change while it
        /// waits in a queue.
        /// </summary>
        public QueuePriority QueuePriority { get; }

        public void Execute()
        {
            // Any exception from the action propagates to whoever calls Execute. Each further call
            // to Execute invokes the action again with the same stored argument.
            _action(_arg);
        }
    }

    public class PriorityQueueItem<T1, T2> : IPriorityQueueItem
    {
        private readonly Action<T1, T2> _action;
        private readonly T1 _arg1;
        private readonly T2 _arg2;

        /// <summary>
        /// Arguments are passed to the action in constructor order, with the priority always given
        /// last.
        /// </summary>
        public PriorityQueueItem(Action<T1, T2> action, T1 arg1, T2 arg2, QueuePriority queuePriority)
        {
            _action = action;
            _arg1 = arg1;
            _arg2 = arg2;
            QueuePriority = queuePriority;
        }

        public QueuePriority QueuePriority { get; }

        public void Execute()
        {
            // Invokes the action with both stored arguments in their original order; exceptions
            // from the action propagate to the caller.
            _action(_arg1, _arg2);
        }
    }

    public class PriorityQueueItem<T1, T2, T3> : IPriorityQueueItem
    {
        private readonly Action<T1, T2, T3> _action;
        private readonly T1 _arg1;
        private readonly T2 _arg2;
        private readonly T3 _arg3;

        /// <summary>
        /// Same capture as the smaller variants, extended to three arguments; none of them is
        /// validated.
        /// </summary>
        public PriorityQueueItem(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3, QueuePriority queuePriority)
        {
            _action = action;
            _arg1 = arg1;
            _arg2 = arg2;
            _arg3 = arg3;
            QueuePriority = queuePriority;
        }

        public QueuePriority QueuePriority { get; }

        public void Execute()
        {
            // The stored values are passed positionally, so swapping two arguments of the same
            // type at construction would not be caught here.
            _action(_arg1, _arg2, _arg3);
        }
    }

    public class PriorityQueueItem<T1, T2, T3, T4> : IPriorityQueueItem
    {
        private readonly Action<T1, T2, T3, T4> _action;
        private readonly T1 _arg1;
        private readonly T2 _arg2;
        private readonly T3 _arg3;
        private readonly T4 _arg4;

        /// <summary>
        /// Four-argument form; the priority follows the last argument here and in every larger
        /// variant.
        /// </summary>
        public PriorityQueueItem(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, QueuePriority queuePriority)
        {
            _action = action;
            _arg1 = arg1;
            _arg2 = arg2;
            _arg3 = arg3;
            _arg4 = arg4;
            QueuePriority = queuePriority;
        }

        public QueuePriority QueuePriority { get; }

        public void Execute()
        {
            _action(_arg1, _arg2, _arg3, _arg4);
        }
    }

    public class PriorityQueueItem<T1, T2, T3, T4, T5> : IPriorityQueueItem
    {
        private readonly Action<T1, T2, T3, T4, T5> _action;
        private readonly T1 _arg1;
        private readonly T2 _arg2;
        private readonly T3 _arg3;
        private readonly T4 _arg4;
        private readonly T5 _arg5;

        /// <summary>
        /// Five-argument form; the delegate and arguments are held unchanged until Execute.
        /// </summary>
        public PriorityQueueItem(Action<T1, T2, T3, T4, T5> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, QueuePriority queuePriority)
        {
            _action = action;
            _arg1 = arg1;
            _arg2 = arg2;
            _arg3 = arg3;
            _arg4 = arg4;
            _arg5 = arg5;
            QueuePriority = queuePriority;
        }

        public QueuePriority QueuePriority { get; }

        public void Execute()
        {
            _action(_arg1, _arg2, _arg3, _arg4, _arg5);
        }
    }

    public class PriorityQueueItem<T1, T2, T3, T4, T5, T6> : IPriorityQueueItem
    {
        private readonly Action<T1, T2, T3, T4, T5, T6> _action;
        private readonly T1 _arg1;
        private readonly T2 _arg2;
        private readonly T3 _arg3;
        private readonly T4 _arg4;
        private readonly T5 _arg5;
        private readonly T6 _arg6;

        /// <summary>
        /// Six-argument form, built the same way as the smaller variants.
        /// </summary>
        public PriorityQueueItem(Action<T1, T2, T3, T4, T5, T6> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, QueuePriority queuePriority)
        {
            _action = action;
            _arg1 = arg1;
            _arg2 = arg2;
            _arg3 = arg3;
            _arg4 = arg4;
            _arg5 = arg5;
            _arg6 = arg6;
            QueuePriority = queuePriority;
        }

        public QueuePriority QueuePriority { get; }

        public void Execute()
        {
            _action(_arg1, _arg2, _arg3, _arg4, _arg5, _arg6);
        }
    }

    public class PriorityQueueItem<T1, T2, T3, T4, T5, T6, T7> : IPriorityQueueItem
    {
        private readonly Action<T1, T2, T3, T4, T5, T6, T7> _action;
        private readonly T1 _arg1;
        private readonly T2 _arg2;
        private readonly T3 _arg3;
        private readonly T4 _arg4;
        private readonly T5 _arg5;
        private readonly T6 _arg6;
        private readonly T7 _arg7;

        /// <summary>
        /// Seven-argument form; the fields are readonly, so an item cannot be retargeted after
        /// construction.
        /// </summary>
        public PriorityQueueItem(Action<T1, T2, T3, T4, T5, T6, T7> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, QueuePriority queuePriority)
        {
            _action = action;
            _arg1 = arg1;
            _arg2 = arg2;
            _arg3 = arg3;
            _arg4 = arg4;
            _arg5 = arg5;
            _arg6 = arg6;
            _arg7 = arg7;
            QueuePriority = queuePriority;
        }

        public QueuePriority QueuePriority { get; }

        public void Execute()
        {
            _action(_arg1, _arg2, _arg3, _arg4, _arg5, _arg6, _arg7);
        }
    }

    public class PriorityQueueItem<T1, T2, T3, T4, T5, T6, T7, T8> : IPriorityQueueItem
    {
        private readonly Action<T1, T2, T3, T4, T5, T6, T7, T8> _action;
        private readonly T1 _arg1;
        private readonly T2 _arg2;
        private readonly T3 _arg3;
        private readonly T4 _arg4;
        private readonly T5 _arg5;
        private readonly T6 _arg6;
        private readonly T7 _arg7;
        private readonly T8 _arg8;

        /// <summary>
        /// Eight-argument form.
        /// </summary>
        public PriorityQueueItem(Action<T1, T2, T3, T4, T5, T6, T7, T8> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, QueuePriority queuePriority)
        {
            _action = action;
            _arg1 = arg1;
            _arg2 = arg2;
            _arg3 = arg3;
            _arg4 = arg4;
            _arg5 = arg5;
            _arg6 = arg6;
            _arg7 = arg7;
            _arg8 = arg8;
            QueuePriority = queuePriority;
        }

        public QueuePriority QueuePriority { get; }

        public void Execute()
        {
            _action(_arg1, _arg2, _arg3, _arg4, _arg5, _arg6, _arg7, _arg8);
        }
    }

    public class PriorityQueueItem<T1, T2, T3, T4, T5, T6, T7, T8, T9> : IPriorityQueueItem
    {
        private readonly Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> _action;
        private readonly T1 _arg1;
        private readonly T2 _arg2;
        private readonly T3 _arg3;
        private readonly T4 _arg4;
        private readonly T5 _arg5;
        private readonly T6 _arg6;
        private readonly T7 _arg7;
        private readonly T8 _arg8;
        private readonly T9 _arg9;

        /// <summary>
        /// The largest form, with nine arguments; calls needing more cannot be wrapped by these
        /// classes.
        /// </summary>
        public PriorityQueueItem(Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, T9 arg9, QueuePriority queuePriority)
        {
            _action = action;
            _arg1 = arg1;
            _arg2 = arg2;
            _arg3 = arg3;
            _arg4 = arg4;
            _arg5 = arg5;
            _arg6 = arg6;
            _arg7 = arg7;
            _arg8 = arg8;
            _arg9 = arg9;
            QueuePriority = queuePriority;
        }

        public QueuePriority QueuePriority { get; }

        public void Execute()
        {
            // Execute returns nothing, so any result of the call must be delivered by the action
            // itself.
            _action(_arg1, _arg2, _arg3, _arg4, _arg5, _arg6, _arg7, _arg8, _arg9);
        }
    }
}
