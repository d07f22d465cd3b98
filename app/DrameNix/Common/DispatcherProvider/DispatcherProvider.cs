/*
 * Holds the IDispatcher passed to its constructor and exposes it read-only.
 */
namespace DrameNix.Common.DispatcherProvider
{
    public class DispatcherProvider : IDispatcherProvider
    {
        public DispatcherProvider(IDispatcher dispatcher) => this.Dispatcher = dispatcher;
        public IDispatcher Dispatcher { get; }
    }
}
