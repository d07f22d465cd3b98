/*
 * Creates a single priority action queue from the factory and starts it at construction unless it
 * is already running. Consumers such as the ticker service can therefore enqueue work on it at
 * once.
 */
using C9ButtonBoard.Contracts.Services;
using DrameNix.Common.Concurrency;
using Prism.Ioc;

namespace C9ButtonBoard.Services {
    public class ButtonBoardSynchronizer : IButtonBoardSynchronizer {
        
        public ButtonBoardSynchronizer(IConcurrentActionQueueFactory concurrentActionQueueFactory) {
            ConcurrentActionPriorityQueue = concurrentActionQueueFactory.Create();
            if (!ConcurrentActionPriorityQueue.IsStarted)
                ConcurrentActionPriorityQueue.Start();
        }
        
        public IConcurrentActionPriorityQueue ConcurrentActionPriorityQueue { get; }
    }
}
