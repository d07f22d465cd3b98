/*
 * Two task-running contracts: one runs an Action and returns nothing, the generic one returns a
 * Task<T>.
 */
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Concurrency
{
    public interface ITaskService
    {
        void Run(Action action);
    }

    public interface ITaskService<T>
    {
        Task<T> Run(Func<T> func);
    }
}
