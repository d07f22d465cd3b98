// Stands in for the button board's work queue holder, as ButtonBoardSynchronizer (012) implements
// it.
using DrameNix.Common.Concurrency;

namespace C9ButtonBoard.Contracts.Services
{
    /// <summary>
    /// Holds the queue on which all board work runs in order.
    /// </summary>
    public interface IButtonBoardSynchronizer
    {
        IConcurrentActionPriorityQueue ConcurrentActionPriorityQueue { get; }
    }
}
