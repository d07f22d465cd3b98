/*
 * Exposes a read-write CdtState together with the holder's extension number.
 */
using C9StateMachine;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface ICdtStateHolder
    {
        CdtState State { get; set; }
        string GetExtensionNumber();
    }
}
