/*
 * Extension checks that fold IntercomState flags into three groups: non-busy (idle or offline),
 * busy (any of three busy flags) and ringing (either ring flag).
 */
using C9StateMachine;

namespace C9CallTypes.Intercom.Compliance
{
    public static class ConnectionStateExtensions
    {
        public static bool IsNonBusy(this IntercomState state)
        {
            return state.IsIdle || state.IsOffline;
        }

        public static bool IsBusy(this IntercomState state)
        {
            return state.IsIBusy || state.IsUBusy || state.IsAllBusy;
        }

        public static bool IsRinging(this IntercomState state)
        {
            return state.IsIRing || state.IsURing;
        }
    }
}
