/*
 * Extension methods translate a group or a PBX call model into a CallConnectionState with a single
 * flag set, or none. A group yields IBusy equal to its PushToTalk value. For a call model, a null
 * model means Idle when registered and Offline otherwise. A non-null model sets one flag chosen by
 * its CallState and ignores isRegistered. isResume is true only for an Initiated call started as
 * HoldingWhenResume.
 */
using DalbeDex.Common.Models;
using DrameNix.Common.Pbx.Models;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public static class ConnectionStateExtensions
    {
        public static IConnectionState ToGroupConnectionState(this Group group)
        {
            var connectionState = new CallConnectionState
            {
                IsConnectionStateIBusy = group.PushToTalk
            };

            return connectionState;
        }

        public static IConnectionState ToPbxConnectionState(this CallModel callModel, out bool isResume, bool isRegistered)
        {
            isResume = false;

            var connectionState = new CallConnectionState();

            if (callModel == null)
            {
                if (isRegistered)
                {
                    connectionState.IsConnectionStateIdle = true;
                }
                else
                {
                    connectionState.IsConnectionStateOffline = true;
                }

                return connectionState;
            }

            switch (callModel.CallState)
            {
                case CallUiStates.Initiated:
                    // Example: an Initiated call with CallStartAction HoldingWhenResume sets
                    // isResume and still reports AllBusy.
                    if (callModel.CallStartAction == CallStartAction.HoldingWhenResume)
                    {
                        isResume = true;
                    }
                    connectionState.IsConnectionStateAllBusy = true;
                    break;
                case CallUiStates.Connected:
                case CallUiStates.Ringing:
                case CallUiStates.RingingConnected:
                    connectionState.IsConnectionStateIBusy = true;
                    break;
                case CallUiStates.HeldBySelf:
                    connectionState.IsConnectionStateIHold = true;
                    break;
                case CallUiStates.HeldByOther:
                    connectionState.IsConnectionStateUHold = true;
                    break;
                case CallUiStates.IncomingCallHandled:
                    connectionState.IsConnectionStateUBusy = true;
                    break;
                // These states, and any state not listed, return a state with every flag false.
                case CallUiStates.Unknown:
                case CallUiStates.CanTransfer:
                case CallUiStates.CanTransferAndConference:
                    break;
            }

            return connectionState;
        }
    }
}
