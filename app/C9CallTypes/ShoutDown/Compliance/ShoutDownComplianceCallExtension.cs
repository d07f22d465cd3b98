/*
 * Sorts a ShoutDownState into non-busy or busy. A UBusy state counts as non-busy when the gateway
 * flag is true and as busy when it is false.
 */
using C9StateMachine;

namespace C9CallTypes.ShoutDown.Compliance;

public static class ShoutDownComplianceCallExtension
{
    public static bool IsShoutDownNoneBusyState(this ShoutDownState state, bool isGatewayUBusySignaledOnly)
    {
        return state.IsActive || state.IsOffline || (state.IsUBusy && isGatewayUBusySignaledOnly);
    }
    
    public static bool IsShoutDownBusyState(this ShoutDownState state, bool isGatewayUBusySignaledOnly)
    {
        return state.IsIBusy || (state.IsUBusy && !isGatewayUBusySignaledOnly) || state.IsAllBusy;
    }
}
