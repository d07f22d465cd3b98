// Stands in for the ring-down connection contract that RingDownConnection implements.
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.RingDown.Contracts
{
    public interface IRingDownConnection : IConnection
    {
        RingDownInvokeMode InvokeMode { get; }
    }
}
