/*
 * Supplies an IDispatcher through a single property.
 */
namespace DrameNix.Common.DispatcherProvider {
    public interface IDispatcherProvider {
        IDispatcher Dispatcher { get; }
    }
}
