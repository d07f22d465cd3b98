/*
 * Decides which call-control actions a call may take, given its state and the current transfer and
 * conference legs. It also picks which audio device to show and turns a call into a call history
 * entry. Leg arguments are compared by reference with the call, so a call that is itself a second
 * leg is kept out of hold, resume, hang-up while ringing and device toggling. Several checks read
 * SipConfigSettings.Instance, and a missing instance is handled by null-propagation.
 */
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.SipServices;
using MineTra.Contracts;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Extensions;
using System;

namespace C9CallTypes.Pbx.Services.CallManager
{
    public static class CallModelExtension
    {
        public static bool CanMute(this ICallModel callModel)
        {
            return callModel.CallState.CanMute();
        }

        /// <summary>
        /// Hold is allowed only from Connected, and never for a 3-way conference or for the second
        /// leg of a conference or transfer.
        /// </summary>
        public static bool CanHold(this ICallModel callModel, ICallModel conferenceLeg2, ICallModel transferLeg2)
        {
            return !callModel.Is3WayConference && conferenceLeg2 != callModel && transferLeg2 != callModel &&
                   callModel.CallState == CallUiStates.Connected;
        }

        /// <summary>
        /// Wider than CanHold, since it also allows resume from OnHold, TransferActiveCall and
        /// ConferenceCallHold.
        /// </summary>
        public static bool CanHoldOrResume(this ICallModel callModel, ICallModel conferenceLeg2,
            ICallModel transferLeg2)
        {
            return !callModel.Is3WayConference && transferLeg2 != callModel && conferenceLeg2 != callModel &&
                   (callModel.CallState == CallUiStates.Connected ||
                    callModel.CallState == CallUiStates.OnHold ||
                    callModel.CallState == CallUiStates.TransferActiveCall ||
                    callModel.CallState == CallUiStates.ConferenceCallHold);
        }

        public static bool CanTransferHold(this ICallModel callModel, ICallModel conferenceLeg1,
            ICallModel transferLeg1)
        {
            // With no settings instance the provider compares as null, which differs from
            // BroadSoft, so the provider check passes.
            return (SipConfigSettings.Instance?.PbxProvider != PbxProviders.BroadSoft) &&
                   transferLeg1 == null && conferenceLeg1 == null && !callModel.IsConference &&
                   callModel.CallState == CallUiStates.Connected && !callModel.RemoteLocked;
        }

        public static bool CanConferenceHold(this ICallModel callModel, ICallModel conferenceLeg1,
            ICallModel transferLeg1)
        {
            // With no settings instance the ?? false makes conference unavailable.
            return (SipConfigSettings.Instance?.IsConferenceSupported ?? false) && conferenceLeg1 == null &&
                   transferLeg1 == null &&
                   !callModel.Is3WayConference && callModel.CallState == CallUiStates.Connected &&
                   !callModel.RemoteLocked;
        }

        public static bool CanHangUp(this ICallModel callModel, ICallModel transferLeg2)
        {
            // && binds tighter than ||, so a Ringing call can hang up if the provider is not the
            // enum default, which includes a missing settings instance, or if the call is not
            // transfer leg 2.
            return callModel.CallState == CallUiStates.Connected || callModel.CallState == CallUiStates.Dialing ||
                   (callModel.CallState == CallUiStates.Ringing && SipConfigSettings.Instance?.PbxProvider != default(PbxProviders) ||
                   (callModel.CallState == CallUiStates.Ringing && transferLeg2 != callModel)) ||
                   callModel.CallState == CallUiStates.FirstRing;
        }

        public static bool CanCompleteTransfer(this ICallModel callModel, ICallModel transferLeg1, ICallModel transferLeg2)
        {
            // Completing is offered only on transfer leg 2 once leg 1 is in TransferActiveCall and
            // leg 2 is FirstRing or Connected.
            return transferLeg1 != null && transferLeg1.CallState == CallUiStates.TransferActiveCall &&
                   callModel == transferLeg2 &&
                   (callModel.CallState == CallUiStates.FirstRing ||
                    callModel.CallState == CallUiStates.Connected);
        }

        public static bool CanCompleteConference(this CallUiStates state) => state == CallUiStates.Connected ||
                                                               state == CallUiStates.OnHold;

        public static bool CanMute(this CallUiStates state)
        {
            // Mute is refused only in the three held states; every other state, Ringing included,
            // allows it.
            switch (state)
            {
                case CallUiStates.OnHold:
                case CallUiStates.TransferActiveCall:
                case CallUiStates.ConferenceCallHold:
                    return false;
                default:
                    return true;
            }
        }

        public static bool CanToggleDevice(this ICallModel callModel, ICallModel transferLeg2, ICallModel conferenceLeg2)
        {
            if (callModel.Is3WayConference)
                return false;

            // A connected call can toggle unless it is a second leg; the held states allow
            // toggling whatever the legs are.
            if (callModel.CallState == CallUiStates.Connected)
            {
                return callModel != transferLeg2 && !(callModel == conferenceLeg2);
            }

            return callModel.CallState == CallUiStates.OnHold || callModel.CallState == CallUiStates.ConferenceCallHold ||
                   callModel.CallState == CallUiStates.TransferActiveCall;
        }

        public static bool CanJoinConference(ICallModel confLeg1, ICallModel confLeg2, CallUiStates callState, bool largeConfEnabled, int activeCalls)
        {
            // Needs leg 1 set and leg 2 empty; Dialing counts only without large conference, and
            // without it exactly one call may be active, so largeConfEnabled false with 2 active
            // calls gives false.
            return confLeg1 != null && confLeg2 == null &&
                   (
                       callState == CallUiStates.OnHold ||
                       callState == CallUiStates.Connected ||
                       (callState == CallUiStates.Dialing && !largeConfEnabled)
                   ) && (largeConfEnabled || activeCalls == 1);
        }

        public static bool CanJoinConferenceAsLeg1(ICallModel confLeg2, CallUiStates callState, CallUiStates confLeg2State)
        {
            return confLeg2 != null && callState == CallUiStates.ConferenceCallHold &&
                   confLeg2State == CallUiStates.Connected;
        }

        public static AudioDeviceTarget GetUIAudioDeviceTarget(bool isRememberOn, CallUiStates state, AudioDeviceTarget device, AudioDeviceTarget defaultDevice)
        {
            // Shows the call's own device when remembering is on or the call is Connected, Ringing
            // or FirstRing; otherwise the default device.
            return isRememberOn || state == CallUiStates.Connected || state == CallUiStates.Ringing ||
                   state == CallUiStates.FirstRing
                ? device
                : defaultDevice;
        }

        public static CallHistoryEntry ToCallHistory(this ICallModel cm, CallHistoryStates state = CallHistoryStates.Initiated,
            bool hideConferenceNumber = true, DateTime? endTime = null)
        {
            // PreferredNumber uses DialedNumber when set; otherwise the contact number when hiding
            // conference numbers or when state is Initiated, else ConnectedNumber, so
            // hideConferenceNumber false with state not Initiated and no dialed number records
            // ConnectedNumber.
            return new CallHistoryEntry
            {
                CallType = CallType.Call,
                ButtonLabel = cm.ContactName,
                UniqueId = cm.ConnectionStoreUniqueId,
                StartTime = cm.CallStartTime,
                EndTime = endTime,
                ExtensionNumber = cm.Extension,
                PreferredNumber = string.IsNullOrEmpty(cm.DialedNumber)
                    ? hideConferenceNumber || state == CallHistoryStates.Initiated ? cm.GetContactNumber() : cm.ConnectedNumber
                    : cm.DialedNumber,
                CallHistoryState = state
            };
        }
    }
}
