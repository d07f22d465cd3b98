/*
 * Runs queued actions one at a time on a single long-running background task fed by a
 * BlockingCollection, while any thread may enqueue. Start must be called to launch the consumer.
 * An action enqueued before Start is still added after the error is logged, and it runs once the
 * consumer starts. Dispose cancels the token, completes adding and disposes the collection, which
 * ends consumption. Subclasses supply TaskEnqueue and may override StartConsumer, Enqueue and
 * Count.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.Logging;
using C9Logging.Contracts;

namespace DrameNix.Common.Concurrency
{
    public abstract class MultiProducerSingleConsumerQueue : IConcurrentActionQueue
    {
        public abstract Task TaskEnqueue(Action action);
        public abstract Task<T> TaskEnqueue<T>(Func<T> action);

        protected readonly ILogService _logService = LogService.Instance;

        protected MultiProducerSingleConsumerQueue()
        {
            _pcQueue = new BlockingCollection<Action>();
            _cancellationToken = new CancellationTokenSource();
        }

        public virtual void Start()
        {
            lock (_locker)
            {
                if (IsStarted)
                    return;

                // LongRunning asks for a dedicated thread, since the consumer blocks for the
                // queue's whole life. Because the lock sets IsStarted, a second Start returns
                // early without a second consumer.
                Task.Factory.StartNew(() => StartConsumer(), TaskCreationOptions.LongRunning);

                IsStarted = true;
            }
        }

        public bool IsStarted { get; private set; }

        public virtual void Enqueue(Action action)
        {
            if (false == IsStarted)
            {
                _logService.Error($"{nameof(_pcQueue)} not started.  Discarding Action.");
            }

            // After CompleteAdding, new actions are dropped with an info log instead of Add
            // throwing.
            if (null == _pcQueue || _pcQueue.IsAddingCompleted)
            {
                _logService.Info($"{nameof(_pcQueue)} cannot Enqueue new items.");
                return;
            }

            _pcQueue.Add(action);
        }

        protected virtual void StartConsumer()
        {
            try
            {
                // Blocks until an item arrives. The loop ends once adding is completed and the
                // queue is empty, and throws OperationCanceledException when the token is
                // cancelled.
                foreach (Action action in _pcQueue.GetConsumingEnumerable(_cancellationToken.Token))
                {
                    try
                    {
                        action();
                    }
                    catch (OperationCanceledException ex) when (_cancellationToken.IsCancellationRequested)
                    {
                        // Reached only when the token is already cancelled. Any pending actions
                        // are then cleared rather than run.
                        _logService.Info(ex, "Queue consumption cancelled.");
                        _pcQueue.Clear();
                    }
                    catch (Exception ex)
                    {
                        // A failing action is logged, and the loop goes on to the next one, so one
                        // fault does not stop the consumer.
                        _logService.Error(ex, "Error processing Action in MultiProducerSingleConsumerPCQueue.");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _logService.Info($"{nameof(_pcQueue)} pending operations have been cancelled on dispose.");
            }
            catch (Exception ex)
            {
                _logService.Warn(ex, $"Completed {nameof(_pcQueue)}.");
            }
        }

        /// <summary>
        /// Counts only pending actions, not the one currently running.
        /// </summary>
        public virtual int Count => _pcQueue.Count;

        public void Dispose()
        {
            try
            {
                // Cancelling first wakes the consumer blocked in GetConsumingEnumerable. A second
                // Dispose hits the already disposed collection and lands in the catch below.
                _cancellationToken.Cancel(false);
                _pcQueue.CompleteAdding();
                _pcQueue.Dispose();
            }
            catch (ObjectDisposedException ex)
            {
                _logService.Warn(ex, $"{nameof(_pcQueue)} already disposed.");
            }            
        }

        private readonly BlockingCollection<Action> _pcQueue;
        private readonly CancellationTokenSource _cancellationToken;
        private readonly object _locker = new object();
    }
}
