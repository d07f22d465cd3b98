/*
 * Extension methods that sort CallUiStates into two groups. IsCallWellReady covers Ringing,
 * Active, AutoAnswering and both Blocked states, and IsInActivities covers Connecting and the
 * three hold states. No state is in both groups, and any state in neither group returns false from
 * each.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;

namespace C9CallTypes.Pbx.Services.CallManager
{
    public static class PbxStateDisplayModeExtensions
    {
        public static bool IsCallWellReady(this CallUiStates state)
        {
            return state == CallUiStates.Ringing || state == CallUiStates.Active || state == CallUiStates.AutoAnswering || state == CallUiStates.BlockedBySystemPolicy || state == CallUiStates.BlockedByTraders;
        }

        public static bool IsInActivities(this CallUiStates state)
        {
            return state == CallUiStates.Connecting || state == CallUiStates.Hold || state == CallUiStates.HoldToTransfer || state == CallUiStates.HoldToConference;
        }
    }
}
