/*
 * A queued unit of work: Execute runs it, and QueuePriority ranks it.
 */
namespace DrameNix.Common.Concurrency
{
    public interface IPriorityQueueItem
    {
        void Execute();
        QueuePriority QueuePriority { get; }
    }
}
