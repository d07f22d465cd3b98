/*
 * Exposes a read-write HootState for its holder.
 */
using C9StateMachine;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface INonMultiCastHootStateHolder
    {
        HootState State { get; set; }
    }
}
