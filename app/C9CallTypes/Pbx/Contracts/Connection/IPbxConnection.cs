// Stands in for the PBX connection contract that PbxConnection implements.
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Pbx.Contracts.Connection
{
    public interface IPbxConnection : IConnection
    {
    }
}
