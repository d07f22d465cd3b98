/*
 * Request that carries only a string request id.
 */
namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface ICdtRequest
    {
        string RequestId { get; }
    }
}
