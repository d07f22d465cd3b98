using System.Collections.Generic;
using System.Threading;
using DrameNix.Common.Concurrency;
using Xunit;

namespace DrameNix.Tests.Concurrency
{
    public class PriorityQueueOrderTests
    {
        [Fact]
        public void HighPriorityWorkRunsBeforePendingNormalWork()
        {
            var ran = new List<string>();
            var gate = new ManualResetEventSlim();
            IConcurrentActionPriorityQueue queue = new MultiproducerSingleConsumerPriorityQueue();
            queue.Start();

            // The consumer is held on the first action, so the rest wait in the queue and their
            // order is settled by the priorities alone.
            queue.Enqueue(() => gate.Wait(5000));
            queue.Enqueue(() => ran.Add("normal 1"), QueuePriority.Normal);
            queue.Enqueue(() => ran.Add("normal 2"));
            queue.Enqueue(() => ran.Add("high 1"), QueuePriority.High);
            queue.Enqueue((a, b) => ran.Add(a + " " + b), "high", "2", QueuePriority.High);
            var done = queue.TaskEnqueue(() => ran.Add("last"));
            gate.Set();

            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { "high 1", "high 2", "normal 1", "normal 2", "last" }, ran);
        }
    }
}
