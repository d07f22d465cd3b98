/*
 * Both Create and GetOrCreate hand out IConcurrentActionPriorityQueue instances.
 */
namespace DrameNix.Common.Concurrency
{
    public interface IConcurrentActionQueueFactory
    {
        IConcurrentActionPriorityQueue Create();
        IConcurrentActionPriorityQueue GetOrCreate();
    }
}
