/*
 * Connection with a settable back-reference to its parent connection.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface IChildConnection : IConnection
    {
        IParentConnection Parent { get; set; }
    }
}
