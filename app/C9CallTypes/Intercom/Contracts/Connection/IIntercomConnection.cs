// Stands in for the intercom connection contract that IntercomConnection implements.
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Intercom.Contracts.Connection
{
    public interface IIntercomConnection : IConnection
    {
        IntercomMode InvokeMode { get; }
    }
}
