/*
 * Both Create and GetOrCreate return IConcurrentActionPriorityQueue, not IConcurrentActionQueue.
 */
namespace DrameNix.Common.Concurrency
{
    public interface IConcurrentActionQueueFactory
    {
        IConcurrentActionPriorityQueue Create();
        IConcurrentActionPriorityQueue GetOrCreate();
    }
}
