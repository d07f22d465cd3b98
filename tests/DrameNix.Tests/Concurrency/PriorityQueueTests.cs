/*
 * Tests the action queue made by ConcurrentActionQueueFactory: each test starts a queue, enqueues
 * actions at chosen priorities and waits on the task from TaskEnqueue to know that the work ahead
 * of it has run. HeldQueue blocks the consumer on a first action behind a gate, so later items
 * pile up and their run order depends only on priority until the test opens the gate. Other tests
 * check that a throwing awaited action faults only its own task and that many mixed-priority items
 * each run exactly once.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Concurrency;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.Concurrency
{
    public class PriorityQueueTests
    {
        // The consumer is held on a first action, so the rest wait in the queue and their order is
        // settled by the priorities alone.
        private static (IConcurrentActionPriorityQueue, ManualResetEventSlim) HeldQueue()
        {
            // Set by the test after it has enqueued everything; the blocking action waits on it
            // for at most 5 seconds.
            var gate = new ManualResetEventSlim();
            IConcurrentActionPriorityQueue queue = new ConcurrentActionQueueFactory().Create();
            queue.Start();
            // Waiting for this proves the consumer has already taken the blocking action, so it
            // cannot be sorted in among the items enqueued next.
            var started = new ManualResetEventSlim();
            queue.Enqueue(() => { started.Set(); gate.Wait(5000); });
            Assert.True(started.Wait(5000));
            return (queue, gate);
        }

        [Fact]
        public void HigherPrioritiesRunBeforePendingNormalWork()
        {
            var ran = new List<string>();
            var (queue, gate) = HeldQueue();
            queue.Enqueue(() => ran.Add("normal 1"), QueuePriority.Normal);
            queue.Enqueue(() => ran.Add("normal 2"));
            queue.Enqueue(() => ran.Add("high 1"), QueuePriority.High);
            // The two-argument overload hands "high" and "2" to the action, giving "high 2"; it
            // follows "high 1" at the same priority, and the assertion expects enqueue order to
            // hold within a priority.
            queue.Enqueue((a, b) => ran.Add(a + " " + b), "high", "2", QueuePriority.High);
            queue.Enqueue(() => ran.Add("super"), QueuePriority.Super);
            // Awaiting this item, listed last in the expected order, means every item before it
            // has run.
            var done = queue.TaskEnqueue(() => ran.Add("last"));
            gate.Set();

            Assert.True(done.Wait(5000));
            // Super first, then both High items, then both Normal ones (the second took the
            // default priority), then the awaited one.
            Assert.Equal(new[] { "super", "high 1", "high 2", "normal 1", "normal 2", "last" }, ran);
        }

        [Fact]
        public void ImmediateDropsThePendingWork()
        {
            var ran = new List<string>();
            var (queue, gate) = HeldQueue();
            queue.Enqueue(() => ran.Add("normal"));
            queue.Enqueue(() => ran.Add("high"), QueuePriority.High);
            // The assertion expects the Immediate item to discard the Normal and High items still
            // waiting, while "last", enqueued after it, still runs.
            queue.Enqueue(() => ran.Add("immediate"), QueuePriority.Immediate);
            var done = queue.TaskEnqueue(() => ran.Add("last"));
            gate.Set();

            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { "immediate", "last" }, ran);
        }

        [Fact]
        public void AnAwaitedActionThatThrowsFailsItsTaskAndTheQueueRunsOn()
        {
            // Filled with a Fake ILogService through reflection only when empty, so an instance
            // set elsewhere is kept.
            if (LogService.Instance == null)
                typeof(LogService).GetProperty(nameof(LogService.Instance)).SetValue(null, Fake.Of<ILogService>());
            IConcurrentActionPriorityQueue queue = new ConcurrentActionQueueFactory().Create();
            queue.Start();

            var failed = queue.TaskEnqueue(() => throw new System.InvalidOperationException("no line"));
            var failedWithResult = queue.TaskEnqueue<int>(() => throw new System.InvalidOperationException("no line"));

            // Task.Wait wraps the action's exception in an AggregateException whose InnerException
            // is the InvalidOperationException thrown.
            Assert.IsType<System.InvalidOperationException>(Assert.Throws<System.AggregateException>(() => failed.Wait(5000)).InnerException);
            Assert.IsType<System.InvalidOperationException>(Assert.Throws<System.AggregateException>(() => failedWithResult.Wait(5000)).InnerException);
            // A later item still running and returning 7 shows the consumer went on after both
            // failures.
            Assert.Equal(7, queue.TaskEnqueue(() => 7).Result);
        }

        [Fact]
        public void ReorderingWhileTheConsumerRunsRunsEachItemOnce()
        {
            var runs = new ConcurrentDictionary<int, int>();
            IConcurrentActionPriorityQueue queue = new ConcurrentActionQueueFactory().Create();
            queue.Start();
            // Items are enqueued while the consumer is already taking them; every third index
            // (6667 of the 20000, as 0, 3, ..., 19999) is High, so the queue reorders while
            // running.
            for (int i = 0; i < 20000; i++)
            {
                int n = i;
                queue.Enqueue(() => runs.AddOrUpdate(n, 1, (_, c) => c + 1), i % 3 == 0 ? QueuePriority.High : QueuePriority.Standard);
            }

            Assert.True(queue.TaskEnqueue(() => { }).Wait(20000));
            Assert.Equal(20000, runs.Count);
            // runs.Count of 20000 means every index ran; every count being 1 means none ran twice.
            Assert.All(runs.Values, c => Assert.Equal(1, c));
        }
    }
}
