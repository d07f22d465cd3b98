namespace DrameNix.Common.Concurrency
{
    /// <summary>
    /// Priority attached to each queued item, which decides how the queue handles it.
    /// Replace, Normal, High and Super are added for the queue and its callers: Normal is Standard;
    /// High goes ahead of pending Standard work as Replace does, and Super goes ahead of that too.
    /// </summary>
    public enum QueuePriority { Standard, Immediate, Purge, Replace, High, Super, Normal = Standard }

    public interface IPriorityQueueItem
    {
        void Execute();
        QueuePriority QueuePriority { get; }
    }
}
