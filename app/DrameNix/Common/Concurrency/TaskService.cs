/*
 * Wraps Task.Run behind interfaces. The void form drops the task, so its caller cannot await it or
 * observe its exceptions, while the generic form returns it.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;


namespace DrameNix.Common.Concurrency
{
    public class TaskService : ITaskService
    {
        public void Run(Action action)
        {
            Task.Run(action);
        }
    }

    public class TaskService<T> : ITaskService<T>
    {
        public Task<T> Run(Func<T> func)
        {
            return Task.Run(func);
        }
    }
}
