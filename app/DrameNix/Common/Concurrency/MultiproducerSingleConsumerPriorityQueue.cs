using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;

namespace DrameNix.Common.Concurrency
{
    /// <summary>
    /// Single background consumer that runs items in order, with Immediate, Replace, High and Super
    /// priorities that can jump ahead of or discard pending Standard work. These fields hide the base class
    /// fields of the same names, so this queue and its own StartConsumer use only the collection
    /// created here.
    /// </summary>
    public sealed class MultiproducerSingleConsumerPriorityQueue : MultiProducerSingleConsumerQueue, IConcurrentActionPriorityQueue
    {
        public MultiproducerSingleConsumerPriorityQueue()
        {
            _pcQueue = new BlockingCollection<IPriorityQueueItem>();
            _immediateRequeue = new List<IPriorityQueueItem>();
            _standardRequeue = new List<IPriorityQueueItem>();
            _superRequeue = new List<IPriorityQueueItem>();
            _cancellationToken = new CancellationTokenSource();
        }

        /// <summary>
        /// Same loop as the base class, but it reads this class's collection of IPriorityQueueItem.
        /// Start in the base class calls this override.
        /// </summary>
        protected override void StartConsumer()
        {
            try
            {
                foreach (IPriorityQueueItem action in _pcQueue.GetConsumingEnumerable(_cancellationToken.Token))
                {
                    try
                    {
                        action.Execute();
                    }
                    catch (OperationCanceledException ex) when (_cancellationToken.IsCancellationRequested)
                    {
                        _logService.Info(ex, "Queue consumption cancelled.");
                        // Clearing here drops every pending item once the queue is cancelled.
                        // Tasks from TaskEnqueue whose items are dropped are never started.
                        _pcQueue.Clear();
                    }
                    catch (Exception ex)
                    {
                        _logService.Error(ex, "Error processing Action in MultiProducerSingleConsumerPCQueue.");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _logService.Info("_pcQueue pending operations have been cancelled on dispose.");
            }
            catch (Exception ex)
            {
                _logService.Warn(ex, "Completed _pcQueue.");
            }
        }

        public override int Count => _pcQueue.Count;

        public override void Enqueue(Action action)
        {
            // Plain Enqueue always goes in as Standard priority, after everything already pending.
            Enqueue<object>(x => action.Invoke(), null, QueuePriority.Standard);
        }

        public override System.Threading.Tasks.Task TaskEnqueue(Action action)
        {
            // The task is created cold and only started on the consumer thread after the action
            // finishes, so awaiting it waits for the queued work itself. If the action throws,
            // the task is still started and rethrows the action's exception to its awaiter.
            ExceptionDispatchInfo error = null;
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() => error?.Throw());
            Enqueue(() =>
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                    throw;
                }
                finally
                {
                    task.Start();
                }
            });
            return task;
        }

        public override System.Threading.Tasks.Task<T> TaskEnqueue<T>(Func<T> action)
        {
            // The closure captures result. The cold task returns it only after the consumer has
            // assigned it and called Start, or rethrows the action's exception.
            T result = default(T);
            ExceptionDispatchInfo error = null;
            System.Threading.Tasks.Task<T> task = new System.Threading.Tasks.Task<T>(() =>
            {
                error?.Throw();
                return result;
            });
            Enqueue(() =>
            {
                try
                {
                    result = action.Invoke();
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                    throw;
                }
                finally
                {
                    task.Start();
                }
            });
            return task;
        }

        public void Enqueue(Action action, QueuePriority queuePriority)
        {
            Enqueue<object>(x => action.Invoke(), null, queuePriority);
        }

        public void Enqueue<T>(Action<T> action, T arg, QueuePriority queuePriority)
        {
            IPriorityQueueItem item = new PriorityQueueItem<T>(action, arg, queuePriority);
            Enqueue(item, queuePriority);
        }

        public void Enqueue<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, QueuePriority queuePriority)
        {
            IPriorityQueueItem item = new PriorityQueueItem<T1, T2>(action, arg1, arg2, queuePriority);
            Enqueue(item, queuePriority);
        }

        public void Enqueue<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3, QueuePriority queuePriority)
        {
            IPriorityQueueItem item = new PriorityQueueItem<T1, T2, T3>(action, arg1, arg2, arg3, queuePriority);
            Enqueue(item, queuePriority);
        }

        public void Enqueue<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, QueuePriority queuePriority)
        {
            IPriorityQueueItem item = new PriorityQueueItem<T1, T2, T3, T4>(action, arg1, arg2, arg3, arg4, queuePriority);
            Enqueue(item, queuePriority);
        }

        public void Enqueue<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, QueuePriority queuePriority)
        {
            IPriorityQueueItem item = new PriorityQueueItem<T1, T2, T3, T4, T5>(action, arg1, arg2, arg3, arg4, arg5, queuePriority);
            Enqueue(item, queuePriority);
        }

        public void Enqueue<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, QueuePriority queuePriority)
        {
            IPriorityQueueItem item = new PriorityQueueItem<T1, T2, T3, T4, T5, T6>(action, arg1, arg2, arg3, arg4, arg5, arg6, queuePriority);
            Enqueue(item, queuePriority);
        }

        public void Enqueue<T1, T2, T3, T4, T5, T6, T7>(Action<T1, T2, T3, T4, T5, T6, T7> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, QueuePriority queuePriority)
        {
            IPriorityQueueItem item = new PriorityQueueItem<T1, T2, T3, T4, T5, T6, T7>(action, arg1, arg2, arg3, arg4, arg5, arg6, arg7, queuePriority);
            Enqueue(item, queuePriority);
        }

        public void Enqueue<T1, T2, T3, T4, T5, T6, T7, T8>(Action<T1, T2, T3, T4, T5, T6, T7, T8> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, QueuePriority queuePriority)
        {
            IPriorityQueueItem item = new PriorityQueueItem<T1, T2, T3, T4, T5, T6, T7, T8>(action, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, queuePriority);
            Enqueue(item, queuePriority);
        }

        public void Enqueue<T1, T2, T3, T4, T5, T6, T7, T8, T9>(Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, T9 arg9, QueuePriority queuePriority)
        {
            IPriorityQueueItem item = new PriorityQueueItem<T1, T2, T3, T4, T5, T6, T7, T8, T9>(action, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, queuePriority);
            Enqueue(item, queuePriority);
        }

        /// <summary>
        /// All priority paths run under one lock so the clear-and-rebuild steps below cannot
        /// interleave with another producer's add.
        /// </summary>
        private void Enqueue(IPriorityQueueItem priorityQueueItem, QueuePriority queuePriority)
        {
            lock (_locker)
            {
                //Only log errors if not initialized.
                if (!IsStarted)
                {
                    _logService.Error("_pcQueue not started.  Discarding Action.");
                }

                //Should only get theses errors when shutting down.  Log them as informational and exit method.
                if (null == _pcQueue || _pcQueue.IsAddingCompleted)
                {
                    _logService.Info("_pcQueue cannot Enqueue new items.");
                    return;
                }
				
                switch (queuePriority)
                {
                    case QueuePriority.Standard:
                        _pcQueue.Add(priorityQueueItem);
                        break;
                    case QueuePriority.Replace:
                    case QueuePriority.High:
                    case QueuePriority.Super:
                        ReprioritizeQueue(priorityQueueItem);
                        break;
                    case QueuePriority.Immediate:
                        // Immediate removes all pending work of any priority, so the new item is
                        // the next one to run.
                        _pcQueue.Clear();
                        _pcQueue.Add(priorityQueueItem);
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the pending order as: existing Super items, then existing Immediate, Replace and
        /// High items, each in their old order with the new item after those of its own rank, then
        /// existing Standard items. Example: pending [S1, R1, S2] plus new R2 becomes [R1, R2, S1, S2].
        /// The pending items are taken out one by one, so an item that the consumer has already
        /// taken is not put back (and run a second time).
        /// </summary>
        private void ReprioritizeQueue(IPriorityQueueItem priorityQueueItem)
        {
            IPriorityQueueItem item;
            while (_pcQueue.TryTake(out item))
            {
                if (item.QueuePriority == QueuePriority.Standard)
                {
                    _standardRequeue.Add(item);
                }

                if (item.QueuePriority == QueuePriority.Super)
                {
                    _superRequeue.Add(item);
                }

                if (item.QueuePriority == QueuePriority.Immediate || item.QueuePriority == QueuePriority.Replace || item.QueuePriority == QueuePriority.High)
                {
                    _immediateRequeue.Add(item);
                }
            }

            (priorityQueueItem.QueuePriority == QueuePriority.Super ? _superRequeue : _immediateRequeue).Add(priorityQueueItem);

            _pcQueue.AddRange(_superRequeue);
            _pcQueue.AddRange(_immediateRequeue);
            _pcQueue.AddRange(_standardRequeue);

            // The scratch lists are reused between calls and must be empty before the next
            // rebuild. They are only touched under _locker.
            _superRequeue.Clear();
            _immediateRequeue.Clear();
            _standardRequeue.Clear();
        }


        private readonly BlockingCollection<IPriorityQueueItem> _pcQueue;
        private readonly CancellationTokenSource _cancellationToken;
        private readonly object _locker = new object();
        private readonly IList<IPriorityQueueItem> _immediateRequeue;
        private readonly IList<IPriorityQueueItem> _standardRequeue;
        private readonly IList<IPriorityQueueItem> _superRequeue;

    }
}
