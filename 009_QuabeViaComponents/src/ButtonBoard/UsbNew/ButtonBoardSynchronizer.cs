/*
 * Creates one priority action queue through the factory and starts it unless it is already
 * running, then exposes it so callers can queue button-board work on it.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Common.Concurrency;

namespace QuabeVia.Components.ButtonBoard.UsbNew
{
    public class ButtonBoardSynchronizer : IButtonBoardSynchronizer
    {
        public ButtonBoardSynchronizer(IConcurrentActionQueueFactory concurrentActionQueueFactory)
        {
            ConcurrentActionPriorityQueue = concurrentActionQueueFactory.Create();

            if (!ConcurrentActionPriorityQueue.IsStarted)
            {
                ConcurrentActionPriorityQueue.Start();
            }
        }

        public IConcurrentActionPriorityQueue ConcurrentActionPriorityQueue { get; }
    }
}
