/*
 * Pure predicates that decide which call-control actions (mute, hold, resume, transfer,
 * conference, hang-up, device switch) a call's UI may offer, from its CallUiStates value and
 * whichever calls fill the transfer and conference leg slots, plus a mapper from a CallModel to a
 * CallHistoryEntry. None of the methods change state; callers pass in the leg references they
 * hold, as CallStore does for CanJoinConference. Leg tests on ICallModel operands compare
 * references, so a call counts as a leg only if it is that same object. Provider rules read
 * SipConfigSettings.Instance, which may be null.
 */
#nullable enable

using System;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.SipServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Components.CallManager
{
    public static class CallModelExtension
    {
        /// <summary>
        /// Delegates to the state overload, so muting is refused only in the three hold states.
        /// </summary>
        public static bool CanMute(this ICallModel callModel)
        {
            return callModel.CallState.CanMute();
        }

        /// <summary>
        /// Hold is offered only from Online, and never for a 3-way conference or for a call that is
        /// itself the second leg of a pending conference or transfer.
        /// </summary>
        public static bool CanHold(this ICallModel callModel, ICallModel? conferenceLeg2, ICallModel? transferLeg2)
        {
            return !callModel.Is3WayConference
                   && conferenceLeg2 != callModel
                   && transferLeg2 != callModel
                   && callModel.CallState == CallUiStates.Online;
        }

        /// <summary>
        /// Same exclusions as CanHold, but the three hold states are also accepted so one control
        /// can both hold and resume.
        /// </summary>
        public static bool CanHoldOrResume(this ICallModel callModel, ICallModel? conferenceLeg2, ICallModel? transferLeg2)
        {
            return !callModel.Is3WayConference
                   && transferLeg2 != callModel
                   && conferenceLeg2 != callModel
                   && (callModel.CallState == CallUiStates.Online
                       || callModel.CallState == CallUiStates.OnHold
                       || callModel.CallState == CallUiStates.OnHoldLocal
                       || callModel.CallState == CallUiStates.OnHoldRemote);
        }

        /// <summary>
        /// A null settings instance makes the PbxProviders.OnSip test pass. Note this rule checks
        /// IsConference while CanConferenceHold checks Is3WayConference.
        /// </summary>
        public static bool CanTransferHold(this ICallModel callModel, ICallModel? conferenceLeg1, ICallModel? transferLeg1)
        {
            return SipConfigSettings.Instance?.PbxProvider != PbxProviders.OnSip
                   && transferLeg1 == null
                   && conferenceLeg1 == null
                   && !callModel.IsConference
                   && callModel.CallState == CallUiStates.Online
                   && !callModel.RemoteLocked;
        }

        /// <summary>
        /// A null settings instance counts as conferencing not supported, so the result is false.
        /// </summary>
        public static bool CanConferenceHold(this ICallModel callModel, ICallModel? conferenceLeg1, ICallModel? transferLeg1)
        {
            return (SipConfigSettings.Instance?.IsConferenceSupported ?? false)
                   && conferenceLeg1 == null
                   && transferLeg1 == null
                   && !callModel.Is3WayConference
                   && callModel.CallState == CallUiStates.Online
                   && !callModel.RemoteLocked;
        }

        /// <summary>
        /// The two Ringing clauses combine so a ringing call can be hung up unless the provider is
        /// PbxProviders.OnSip and the call is transferLeg2; e.g. on that provider a ringing
        /// transfer target gives false, any other ringing call gives true.
        /// </summary>
        public static bool CanHangUp(this ICallModel callModel, ICallModel? transferLeg2)
        {
            return callModel.CallState == CallUiStates.Online ||
                   callModel.CallState == CallUiStates.Dialing ||
                   (callModel.CallState == CallUiStates.Ringing && SipConfigSettings.Instance?.PbxProvider != PbxProviders.OnSip) ||
                   (callModel.CallState == CallUiStates.Ringing && transferLeg2 != callModel) ||
                   callModel.CallState == CallUiStates.PrivateHold;
        }

        /// <summary>
        /// Needs this call to be the transfer target (leg 2) in PrivateHold or Online while leg 1
        /// sits in OnHoldLocal.
        /// </summary>
        public static bool CanCompleteTransfer(this ICallModel callModel, ICallModel? transferLeg1, ICallModel? transferLeg2)
        {
            return transferLeg1 != null
                   && transferLeg1.CallState == CallUiStates.OnHoldLocal
                   && transferLeg2 == callModel
                   && (callModel.CallState == CallUiStates.PrivateHold || callModel.CallState == CallUiStates.Online);
        }

        public static bool CanCompleteConference(this CallUiStates state)
        {
            return state == CallUiStates.Online || state == CallUiStates.OnHold;
        }

        /// <summary>
        /// Every state other than OnHold, OnHoldRemote and OnHoldLocal, including Ringing and
        /// Dialing, returns true.
        /// </summary>
        public static bool CanMute(this CallUiStates state)
        {
            return state != CallUiStates.OnHold &&
                   state != CallUiStates.OnHoldRemote &&
                   state != CallUiStates.OnHoldLocal;
        }

        public static bool CanToggleDevice(this ICallModel callModel, ICallModel? transferLeg2, ICallModel? conferenceLeg2)
        {
            if (callModel.Is3WayConference)
            {
                return false;
            }

            // An Online call may switch device unless it is the second transfer or conference leg;
            // a call in any of the three hold states always may; every other state returns false.
            return callModel.CallState == CallUiStates.Online
                ? !ReferenceEquals(callModel, transferLeg2) && !ReferenceEquals(callModel, conferenceLeg2)
                : callModel.CallState == CallUiStates.OnHold || callModel.CallState == CallUiStates.OnHoldLocal || callModel.CallState == CallUiStates.OnHoldRemote;
        }

        /// <summary>
        /// The last clause reduces to largeConfEnabled or exactly one active call. Example: Online,
        /// largeConfEnabled false, activeCalls 2 gives false; the same with largeConfEnabled true
        /// gives true. Dialing qualifies only when large conferences are off.
        /// </summary>
        public static bool CanJoinConference(ICallModel? confLeg1, ICallModel? confLeg2, CallUiStates callState, bool largeConfEnabled, int activeCalls)
        {
            return confLeg1 != null
                   && confLeg2 == null
                   && (callState == CallUiStates.OnHold
                       || callState == CallUiStates.Online
                       || (callState == CallUiStates.Dialing && !largeConfEnabled))
                   && ((!largeConfEnabled && activeCalls == 1) || largeConfEnabled);
        }

        /// <summary>
        /// The leg 1 side: this call is OnHoldRemote while a conference leg 2 exists and is Online.
        /// </summary>
        public static bool CanJoinConferenceAsLeg1(ICallModel? confLeg2, CallUiStates callState, CallUiStates confLeg2State)
        {
            return confLeg2 != null
                   && callState == CallUiStates.OnHoldRemote
                   && confLeg2State == CallUiStates.Online;
        }

        /// <summary>
        /// The call's own device is shown when remember is on or the call is Online, Ringing or
        /// PrivateHold; any other state falls back to defaultDevice.
        /// </summary>
        public static AudioDeviceTarget GetUIAudioDeviceTarget(bool isRememberOn, CallUiStates state, AudioDeviceTarget device, AudioDeviceTarget defaultDevice)
        {
            return isRememberOn || state == CallUiStates.Online || state == CallUiStates.Ringing || state == CallUiStates.PrivateHold
                ? device
                : defaultDevice;
        }

        public static CallHistoryEntry ToCallHistory(this CallModel cm, CallHistoryStates state = CallHistoryStates.Local, bool hideConferenceNumber = true, DateTime? endTime = null)
        {
            return new CallHistoryEntry
            {
                ButtonLabel = cm.ContactName,
                CallType = CallType.Pbx,
                UniqueId = cm.ConnectionStoreUniqueId,
                StartTime = cm.CallStartTime,
                EndTime = endTime,
                ExtensionNumber = cm.Extension,
                PreferredNumber = string.IsNullOrEmpty(cm.DialedNumber)
                    ? hideConferenceNumber || state == CallHistoryStates.Local ? cm.GetContactNumber() : cm.ConnectedNumber
                    : cm.DialedNumber,
                CallHistoryState = state
            };
        }
    }
}
