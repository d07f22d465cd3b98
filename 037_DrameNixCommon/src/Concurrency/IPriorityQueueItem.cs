namespace DrameNix.Common.Concurrency
{
    /// <summary>
    /// Priority attached to each queued item, which decides how the queue handles it.
    /// </summary>
    public enum QueuePriority { Standard, Immediate, Purge }

    public interface IPriorityQueueItem
    {
        void Execute();
        QueuePriority QueuePriority { get; }
    }
}
