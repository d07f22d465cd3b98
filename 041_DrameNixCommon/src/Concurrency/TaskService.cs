/*
 * Runs work on the thread pool through Task.Run; the non-generic Run discards the task, so its
 * callers cannot await it or observe its exceptions.
 */
namespace DrameNix.Common.Concurrency
{
    using System.Threading.Tasks;

    public class TaskService : ITaskService
    {
        public void Run(System.Action action)
        {
            Task.Run(action);
        }
    }

    public class TaskService<T> : ITaskService<T>
    {
        public Task<T> Run(System.Func<T> func)
        {
            return Task.Run(func);
        }
    }
}
