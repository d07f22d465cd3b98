/*
 * Dispatcher abstraction with an access check, synchronous Invoke overloads for a delegate or an
 * Action, and a BeginInvoke that returns a Task.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.DispatcherProvider
{
    public interface IDispatcher
    {
        bool CheckAccess();

        Task BeginInvoke(System.Delegate method, params object[] args);

        void Invoke(System.Delegate method, params object[] args);

        void Invoke(System.Action callback);
    }
}
