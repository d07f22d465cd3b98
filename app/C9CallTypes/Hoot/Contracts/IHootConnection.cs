// Stands in for the hoot connection contract that HootConnection implements.
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Hoot.Contracts
{
    public interface IHootConnection : IConnection
    {
    }
}
