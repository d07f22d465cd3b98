// Stands in for IReflection, which no part holds: an entry of the socket object monitor's tree,
// an object or one of its properties (ReflectionPropertyBase answers IsProperty with true).
namespace DrameNix.Common.SocketObjectMonitor
{
    public interface IReflection
    {
        bool IsProperty { get; }
    }
}
