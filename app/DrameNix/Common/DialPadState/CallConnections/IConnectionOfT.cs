// Stands in for the connection that carries the invoke mode it was made with, which the cloud dial
// tone connections extend and the connection strategies read.
namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface IConnection<out T> : IConnection
    {
        T InvokeMode { get; }
    }
}
