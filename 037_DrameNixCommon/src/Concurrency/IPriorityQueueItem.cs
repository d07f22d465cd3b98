namespace DrameNix.Common.Concurrency
{
    /// <summary>
    /// Priority attached to each queued item, which decides how the queue handles it.
    /// Replace, Normal, High and Super are added for the queue and its callers: Normal is Standard,
    /// and High and Super go ahead of pending Standard work as Replace does.
    /// </summary>
    public enum QueuePriority { Standard, Immediate, Purge, Replace, Normal = Standard, High = Replace, Super = Replace }

    public interface IPriorityQueueItem
    {
        void Execute();
        QueuePriority QueuePriority { get; }
    }
}
