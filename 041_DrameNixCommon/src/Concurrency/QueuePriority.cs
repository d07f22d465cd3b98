/*
 * Three queue priority levels: Standard (0), Immediate (1) and Purge (2).
 */
namespace DrameNix.Common.Concurrency
{
    public enum QueuePriority
    {
        Standard,
        Immediate,
        Purge
    }
}
