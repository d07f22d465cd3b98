/*
 * Supplies one IDispatcher through a read-only property.
 */
namespace DrameNix.Common.DispatcherProvider
{
    public interface IDispatcherProvider
    {
        IDispatcher Dispatcher { get; }
    }
}
