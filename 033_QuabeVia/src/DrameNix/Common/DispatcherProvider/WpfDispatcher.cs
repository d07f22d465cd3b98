/*
 * Adapts a WPF Dispatcher to IDispatcher, forwarding every call to the wrapped instance unchanged.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DrameNix.Common.DispatcherProvider
{
    public class WpfDispatcher : IDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public WpfDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public Task BeginInvoke(Delegate method, params object[] args)
        {
            // Returns the operation's task, which completes once the delegate has run on the
            // dispatcher thread, instead of blocking the caller.
            return _dispatcher.BeginInvoke(method, args).Task;
        }

        public void Invoke(Delegate method, params object[] args)
        {
            _dispatcher.Invoke(method, args);
        }

        public void Invoke(Action callback)
        {
            _dispatcher.Invoke(callback);
        }

        /// <summary>
        /// True when the calling thread is the dispatcher's own thread.
        /// </summary>
        public bool CheckAccess()
        {
            return _dispatcher.CheckAccess();
        }
    }
}
