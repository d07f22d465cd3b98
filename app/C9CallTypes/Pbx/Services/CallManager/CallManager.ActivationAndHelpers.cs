/*
 * Switches which call is active on the UI. The previously active call on the same device is
 * auto-held, released by the system or ended, and pending transfer or conference holds are
 * cancelled when activation moves elsewhere. The file also fills in caller contact details and
 * conference or barge flags, merges SIP dialog tags into a call's instance list, and forwards
 * privacy, volume, tone and error requests. Shared state lives in _callStore (the active call per
 * device, transfer and conference legs, live calls), and every change reaches listeners through
 * CallUpdate. TearDown resumes held transfer and conference legs before releasing each live call,
 * then clears those legs.
 */
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DalbeDex.Common.Components.Services.DialPlanServices;
using C9CallTypes.Pbx.ActivityRecord;
using System.Collections.Concurrent;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using DrameNix.Common.Services;
using DalbeDex.Common.Components.Services.DirectoryServices;

namespace C9CallTypes.Pbx.Services.CallManager
{
    public partial class CallManager : ICallManager
    {
        /// <summary>
        /// Makes callToActivate the active call on its device. The call already active there is
        /// handled first, then the store is updated and each changed model is published through
        /// CallUpdate.
        /// </summary>
        private void ActivateCall(ICallModel callToActivate, DrameNix.Common.DialPadState.CallConnections.ReleaseReason reason, bool forceActivate = false)
        {
            // A null call, or one already active on the UI, returns early; forceActivate lets an
            // already-active call run activation again.
            if (callToActivate == null || callToActivate.IsActiveOnUi)
            {
                if (!forceActivate)
                {
                    return;
                }
            }

            Log("ActivateCall", callToActivate);

            // A pending transfer is abandoned when activation moves away from it. That covers a
            // single leg 1 with a different call being activated, or both legs set and a call
            // other than leg 2 activated on leg 2's device.
            if (((_callStore.TransferLeg1 != null) && (_callStore.TransferLeg2 == null) && (_callStore.TransferLeg1 != callToActivate)) ||
                ( (_callStore.TransferLeg1 != null) && (_callStore.TransferLeg2 != null) && (_callStore.TransferLeg2 != callToActivate) && (_callStore.TransferLeg2.DeviceTarget == callToActivate.DeviceTarget)))
            {
                CancelTransferHold();
            }

            // Applies the same rule as the transfer check to the conference legs.
            if (((_callStore.ConferenceLeg1 != null) && (_callStore.ConferenceLeg2 == null) && (_callStore.ConferenceLeg1 != callToActivate)) ||
                ((_callStore.ConferenceLeg1 != null) && (_callStore.ConferenceLeg2 != null) && (_callStore.ConferenceLeg2 != callToActivate) && (_callStore.ConferenceLeg2.DeviceTarget == callToActivate.DeviceTarget)))
            {
                CancelConferenceHold();
            }
            // This is the call currently active on the same device as callToActivate; it is also
            // passed to SetActiveCall below.
            var call = _callStore.GetActiveCallWithDevice(callToActivate);
            if (call != null)
            {
                // With the AutoHold preference on, a connected call is held instead of dropped.
                // HoldCall may return null, and the original model is then kept.
                if (call.CallState == CallUiStates.Connected && (_userPreferenceCacheService?.Pbx?.AutoHold ?? false))
                {
                    call = HoldCall(call, false, DrameNix.Common.DialPadState.InvokeSource.MiddleWare) ?? call;
                    _logService.Info($"PBX, action=AutoHold, ucID={call.UcId}");
                    call.IsActiveOnUi = false;
                    CallUpdate?.Invoke(call);
                }
                else if ((call.CallState == CallUiStates.Connected || call.CallState == CallUiStates.OnHold || call.CallState == CallUiStates.OnHoldLocally)
                    && call.CallStopReasons != CallStopReasons.UserReleaseCalled)
                {
                    call = SystemReleaseCall(call, reason);
                }
                else if (call.CallStopReasons == CallStopReasons.UserReleaseCalled)
                {
                    call = CallEnded(call, false);
                }
                else
                {
                    call.IsActiveOnUi = false;
                    CallUpdate?.Invoke(call);
                }
            }

            callToActivate.IsActiveOnUi = true;
           // SetActiveCall returns the call it replaced, if any, which is deactivated and
           // published so the UI shows only one active call.
           var old = _callStore.SetActiveCall(callToActivate, call);
           if (old != null)
           {
               old.IsActiveOnUi = false;
               CallUpdate?.Invoke(old);
           }

           // Clears IsEnded so a reused model counts as live, and reapplies the model's stored
           // mute state to the now-active call.
           callToActivate.IsEnded = false;
            SetMute(callToActivate, callToActivate.IsMuted);
            CallUpdate?.Invoke(callToActivate);
            Log("ActivateCall", callToActivate);
        }

        /// <summary>
        /// A variant of ActivateCall that does not cancel transfer or conference holds. It hangs up
        /// the previous non-held call directly through the SIP service, and it publishes only the
        /// replaced call, not the previous or activated call.
        /// </summary>
        private void ActivateCallWithNearEndRelease(ICallModel callToActivate)
        {
            Log("ActivateCallWithNearEndRelease", callToActivate);
            var call = _callStore.GetActiveCallWithDevice(callToActivate);
            if (call != null)
            {

                if (call.CallState == CallUiStates.Connected && (_userPreferenceCacheService?.Pbx?.AutoHold ?? false))
                {
                    call = HoldCall(call, false, DrameNix.Common.DialPadState.InvokeSource.MiddleWare) ?? call;
                    _logService.Info($"PBX, action=AutoHold, ucID={call.UcId}");
                    call.IsActiveOnUi = false;
                }
                else if (call.CallStopReasons == CallStopReasons.UserReleaseCalled)
                {
                    call = CallEnded(call, false);
                }
                else
                {
                    // The stop reason is set before the hangup so it is already recorded on the
                    // model when the SIP service acts on it. The activity record is then closed.
                    call.CallStopReasons = CallStopReasons.LocalPhoneHungUpNearEndRelease;
                    _sipService.HangUpCall(call.CallExtension.Line, call, call.ConnectionId, DrameNix.Common.DialPadState.InvokeSource.MiddleWare, DrameNix.Common.DialPadState.CallConnections.ReleaseReason.NiceDayGolfClap);
                    _pbxRecordingService.SendStopActivityRecord(call);
                }
            }

            callToActivate.IsActiveOnUi = true;
            var old = _callStore.SetActiveCall(callToActivate, call);
            if (old != null)
            {
                old.IsActiveOnUi = false;
                CallUpdate?.Invoke(old);
            }

            Log("ActivateCallWithNearEndRelease", callToActivate);
        }


        /// <summary>
        /// Resolves far-end identity in priority order: the conference or barge marker name, then a
        /// linked speed dial, then a contact repository lookup.
        /// </summary>
        private void SetContactInfo(ICallModel callModel, string fromNumber, string fromName)
        {
            Log("SetContactInfo", callModel);
            if (IsRemoteIdConferenceOrBarge(fromName))
            {
                callModel.FarEndContactName = ConferenceName;
            }
            else if (callModel.TargetSpeedDial != null && !callModel.TargetSpeedDialUnlinked)
            {
                callModel.ContactId = callModel.TargetSpeedDial.Id;
                callModel.FarEndContactName = callModel.TargetSpeedDial.Name;
                callModel.PhoneNumberType = callModel.TargetSpeedDial.PreferredPhoneType;
                callModel.IsFavorite = callModel.TargetSpeedDial.IsFavorite;
            }
            else
            {
                // When the caller number differs from the stored connected number, ContactId is
                // reset to 0 so the lookup is not pinned to the earlier contact. For example, a
                // call connected to 5551000 that reports 5552000 drops its ContactId.
                if (!string.IsNullOrEmpty(fromNumber) && !string.IsNullOrEmpty(callModel.ConnectedNumber) && !callModel.ConnectedNumber.IsSameNumber(fromNumber))
                {
                    callModel.ContactId = 0;
                }
                var contact = _contactsRepository.GetContact(fromNumber, callModel.ContactId, fromName) as DrameNix.Common.Community.ContactInfo;
                // The phone type comes from fromNumber, or from DialedNumber when fromNumber is
                // empty. ConnectedNumber is then replaced by the contact's number of that type.
                var number = contact.GetPhoneType(!string.IsNullOrEmpty(fromNumber) ? fromNumber: callModel.DialedNumber);
                callModel.ContactId = contact.Id;
                callModel.FarEndContactName = contact.Name;
                callModel.PhoneNumberType = number;
                callModel.IsFavorite = contact.IsFavorite;
                callModel.ConnectedNumber = contact.GetPhoneNumber(number);
            }
            Log("SetContactInfo", callModel);
        }


        /// <summary>
        /// When the remote party id is a conference marker, the call is flagged as a far-end
        /// conference unless it is a local conference. It is flagged as barged only if it started
        /// from IncomingAlertTimeout. Otherwise all three flags are cleared, and a 4-way call in
        /// DisconnectingConferenceLeg1 also cancels the conference hold.
        /// </summary>
        private void SetConferenceAndBargedState(string remotePartyId, ICallModel callModel)
        {
            Log("SetConferenceAndBargedState", callModel);
            if (IsRemoteIdConferenceOrBarge(remotePartyId))
            {
                if (!callModel.IsConference)
                {
                    callModel.IsFarendConference = true;
                }
                if (callModel.CallStartAction == CallStartAction.IncomingAlertTimeout)
                {
                    callModel.IsBarged = true;
                }
            }
            else
            {
                callModel.IsBarged = false;
                callModel.IsFarendConference = false;
                if (callModel.Is4WayConference)
                {
                    if (callModel.CallState == CallUiStates.DisconnectingConferenceLeg1)
                    {
                        CancelConferenceHold();
                    }
                    callModel.Is4WayConference = false;
                }
            }
            Log("SetConferenceAndBargedState", callModel);
        }

        private bool IsRemoteIdConferenceOrBarge(string remotePartyId)
        {
            // Uses an exact, case-sensitive comparison against either marker value.
            return string.Equals(remotePartyId, ConferenceText) || string.Equals(remotePartyId, ConferenceName);
        }

        private void AddSipInstanceToCallModel(ICallModel callModel, string callInstance, string localTag, string remoteTag)
        {
            Log("AddSipInstanceToCallModel", callModel);
            // An existing instance matches by remote tag, by local tag, or by a call instance id
            // that is non-empty on both sides.
            var x = callModel.ExtendedSipInstances.FirstOrDefault(esi => esi.RemoteTag == remoteTag || esi.LocalTag == localTag
                || (!string.IsNullOrEmpty(esi.CallInstanceId) && !string.IsNullOrEmpty(callInstance) && esi.CallInstanceId.Equals(callInstance)));

            if (x == null)
            {
                // A new entry is added only when at least one tag is non-blank. Prepend puts the
                // newest instance first.
                if (!string.IsNullOrWhiteSpace(remoteTag) || !string.IsNullOrWhiteSpace(localTag))
                {
                    var esi = new ExtendedSipInstance()
                    {
                        RemoteTag = remoteTag,
                        LocalTag = localTag,
                        CallInstanceId = callInstance,
                    };
                    callModel.ExtendedSipInstances = callModel.ExtendedSipInstances.Prepend(esi);
                }
            }
            else
            {
                // On a match, the call instance id is replaced only by a non-empty value, while
                // both tags are always overwritten, even with empty ones.
                if (!string.IsNullOrEmpty(callInstance))
                {
                    x.CallInstanceId = callInstance;
                }
                x.LocalTag = localTag;
                x.RemoteTag = remoteTag;
            }
        }

        /// <summary>
        /// Marks a near-end release and stops the activity record before hanging up. It returns the
        /// same model so callers can chain it.
        /// </summary>
        private ICallModel SystemReleaseCall(ICallModel callModel, DrameNix.Common.DialPadState.CallConnections.ReleaseReason releaseReason)
        {
            Log("SystemReleaseCall", callModel);
            callModel.CallStopReasons = CallStopReasons.LocalPhoneHungUpNearEndRelease;
            _pbxRecordingService.SendStopActivityRecord(callModel);
            HangUpCall(callModel, releaseReason, DrameNix.Common.DialPadState.InvokeSource.MiddleWare);
            Log("SystemReleaseCall", callModel);
            return callModel;
        }

        /// <summary>
        /// Applies privacy at the SIP layer first, then mirrors the flag on every live call and
        /// publishes each one.
        /// </summary>
        public void SetPrivacy(bool on)
        {
            _sipService.SetPrivacy(on);
            foreach (var call in _callStore.LiveCalls)
            {
                call.IsPrivacyOn = on;
                CallUpdate?.Invoke(call);
            }
        }

        /// <summary>
        /// Only concrete CallModel instances are published; other ICallModelBase implementations
        /// are ignored.
        /// </summary>
        public void FireCallUpdate(ICallModelBase callModelBase)
        {
            if (callModelBase is CallModel callModel)
            {
                CallUpdate?.Invoke(callModel);
            }
        }
        /// <summary>
        /// Plays the repeating hold-recall tone only while PBX do-not-disturb is off. The method
        /// contains no await, so it completes synchronously.
        /// </summary>
        public async Task PlayHoldRecallTone(ICallModelBase callModelBase)
        {
            if (!_dndService.PbxDndOn)
            {
                _soundPlayer.QuickPlay("HoldRecallTone", RingCadence.Repeat);
            }
        }
        public void StopHoldRecallTone(ICallModelBase callModelBase)
        {
        }

        /// <summary>
        /// An empty translation is logged with the original number and shown to the user. The empty
        /// string is still returned, so callers must check it.
        /// </summary>
        private string TranslateDialedNumber(string connectToNumber)
        {
            var dialedNumber = _dialPlanService.TranslateDialedNumber(connectToNumber);
            if (string.IsNullOrEmpty(dialedNumber))
            {
                _logService.Error($"Call cannot be completed, telephone number is not valid. Dial Plan has resulted in an empty number. Original Number: {connectToNumber}");
                Error("Call cannot be completed, telephone number is not valid.");
            }
            return dialedNumber;
        }

        public void SilenceCall(string callId)
        {
            _soundPlayer.StopNotification(callId);
        }
        /// <summary>
        /// Shows the call-well volume indicator, then applies the level to the given audio device.
        /// </summary>
        public void SetVolume(ICallModel callModel, MineTra.Contracts.AudioDeviceTarget device, int volume)
        {
            _cloudHubService.TryDisplayPbxCallWellVolumneMode(callModel, volume);
            _sipService.UpdatePlaybackVolumeForDevice(device, volume);
        }
        /// <summary>
        /// Logs at warning level and flags whether the call is conference leg 1 or leg 2. A null
        /// call is skipped.
        /// </summary>
        public void Log(string method, ICallModel callModel)
        {
            if (callModel != null)
            {
                _logService.Warn($"class={this.GetType().Name} " +
                        $"method={method} ucID={callModel.UcId} callState={callModel.CallState} " +
                        $"startReason={callModel.CallStartAction} " +
                        $"stopReason={callModel.CallStopReasons} " +
                        $"isLeg1={( _callStore.ConferenceLeg1 != null && callModel == _callStore.ConferenceLeg1 ? "true" : "false")} " +
                        $"isLeg2={( _callStore.ConferenceLeg2 != null && callModel == _callStore.ConferenceLeg2 ? "true" : "false")}");
            }
        }
        /// <summary>
        /// Stops the pending click-action progress before showing the error, so the UI does not
        /// stay in a busy state.
        /// </summary>
        private void Error(string message, bool allowToast = false, string buttonLabel = "")
        {
            _callProgressService.StopExecutingClickAction();
            _pbxErrorService.ShowError(message, allowToast, buttonLabel);
        }
        /// <summary>
        /// Releases every live call. The loop runs over a copy so that changes to LiveCalls during
        /// release do not affect the iteration.
        /// </summary>
        public void TearDown()
        {
            foreach (var call in _callStore.LiveCalls.ToList())
            {
                // Calls held for a transfer or conference are resumed before release so each one
                // ends from a normal state.
                if (call.CallState == CallUiStates.OnHoldForTransfer || call.CallState == CallUiStates.DisconnectingConferenceLeg1 || call.CallState == CallUiStates.OnHoldForConference)
                {
                    ResumeCall(call, DrameNix.Common.DialPadState.InvokeSource.MiddleWare);
                }
                SystemReleaseCall(call, DrameNix.Common.DialPadState.CallConnections.ReleaseReason.NiceDayGolfClap);
                StopTone(call);
                _soundPlayer.StopNotification(call.CallId);
            }

            // After the loop, the transfer and conference legs are cleared so no stale references
            // survive teardown.
            _callStore.TransferLeg1 = null;
            _callStore.TransferLeg2 = null;
            _callStore.ClearConference();
        }
    }
}
