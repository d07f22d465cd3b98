// Stands in for IReflectionFunction, which no part holds: a filter of the socket object monitor
// that ReflectionFunctionParser builds from its text.
namespace DrameNix.Common.SocketObjectMonitor
{
    public interface IReflectionFunction
    {
        bool Execute(IReflectionObject executionTarget);
    }
}
