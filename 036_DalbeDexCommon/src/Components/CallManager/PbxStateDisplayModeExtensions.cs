/*
 * Sorts CallUiStates into two groups. IsCallWellReady is true for Making, Ringing, Answered,
 * Conferencing and TransferInit, and IsInActivities is true for WaitingToBeAnswered, OnHoldFarEnd,
 * LeaveVm and OnHold. The groups do not overlap, and every other state returns false from both.
 */
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Components.CallManager
{
    public static class PbxStateDisplayModeExtensions
    {
        public static bool IsCallWellReady(this CallUiStates state)
        {
            switch (state)
            {
                case CallUiStates.Making:
                case CallUiStates.Ringing:
                case CallUiStates.Answered:
                case CallUiStates.Conferencing:
                    return true;
            }

            return state == CallUiStates.TransferInit;
        }

        public static bool IsInActivities(this CallUiStates state)
        {
            switch (state)
            {
                case CallUiStates.WaitingToBeAnswered:
                case CallUiStates.OnHoldFarEnd:
                case CallUiStates.LeaveVm:
                case CallUiStates.OnHold:
                    return true;
                default:
                    return false;
            }
        }
    }
}
