/*
 * Runs work: the plain form takes an Action, the generic one a Func<T> returned as Task<T>.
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
