/*
 * Adapts a WPF Dispatcher to the IDispatcher interface by forwarding each call unchanged to the
 * wrapped dispatcher. Callers can then queue or run work on that dispatcher's thread, or check
 * whether they are already on it.
 */
using System;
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

        public DispatcherOperation BeginInvoke(Delegate method, params object[] args)
        {
            return _dispatcher.BeginInvoke(method, args);
        }

        /// <summary>
        /// Blocks until the delegate has run on the dispatcher thread, whereas BeginInvoke queues
        /// it and returns at once.
        /// </summary>
        public void Invoke(Delegate method, params object[] args)
        {
            _dispatcher.Invoke(method, args);
        }

        public void Invoke(Action callback)
        {
            _dispatcher.Invoke(callback);
        }

        public bool CheckAccess()
        {
            return _dispatcher.CheckAccess();
        }
    }
}
