/*
 * Drives the call manager's state changes when a SIP call connects and when calls are put on hold,
 * transfer hold or conference hold and later resumed or cancelled. Every path edits the call model
 * and the shared `_callStore` slots (`TransferLeg1`, `TransferLeg2`,
 * `CiscoTransferLeg2PlaceHolder`, `ConferenceLeg1`, `ConferenceLeg2`, and the expanded and
 * collapsed active calls). It then asks the SIP service to act, sends start or stop activity
 * records, and raises `CallUpdate` so listeners redraw. A transfer hold sets leg 1 and, on Cisco,
 * a placeholder leg 2 plus a timer whose expiry runs the cancel path. Resume and cancel both end
 * by clearing those transfer or conference slots.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.Pbx.ActivityRecord;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using Prism.Events;

namespace C9CallTypes.Pbx.Services.CallManager
{
    public partial class CallManager : ICallManager
    {
        /// <summary>
        /// Looks up the model by SIP call id and maps its start action to a release reason for
        /// `ActivateCall`. It then rewrites ids and tags, starts the record and history, and marks
        /// the Cisco self instance. Last, it sets the state to connected and raises events. Any
        /// exception is logged with the call id and not rethrown.
        /// </summary>
        internal void OnCallEstablished(ISipCallInfo sipCallInfo)
        {
            try
            {
                var callModel = _callStore.GetCallModelFromCallId(sipCallInfo.CallId);
                // Unknown call ids and 3-way or 4-way conference models are ignored, so none of
                // the activation below runs for them.
                if (callModel == null ||
                    callModel.Is3WayConference ||
                    callModel.Is4WayConference)
                    return;

                if (callModel.IsSharedLineGenerated)
                    _sipService.CreateButtonStoreConnection(callModel);

                // Close swoosh
                _eventAggregator.GetEvent<DialToneCloseBalloon>().Publish(callModel.CallId);

                // The switch maps the start action to a reason, for example `AllowBargeCall` gives
                // `CallBarged`. `OutboundCall` and `CallTransfer` have no case, so they fall to
                // the default `IncomingAnswered`.
                ReleaseReason releaseReason;
                switch (callModel.CallStartAction)
                {
                    case CallStartAction.AnswerInboundCall:
                        releaseReason = ReleaseReason.CallAnswered;
                        break;
                    case CallStartAction.AllowBargeCall:
                        releaseReason = ReleaseReason.CallBarged;
                        break;
                    case CallStartAction.AnswerSylkPresenceCall:
                        releaseReason = ReleaseReason.SylkPresenceAnswered;
                        break;
                    default:
                        releaseReason = ReleaseReason.IncomingAnswered;
                        break;
                }

                Log("AcceptIncomingCall", callModel);
                ActivateCall(callModel, releaseReason);
                // Both ids are overwritten only after `ActivateCall`, so activation still sees the
                // model's previous id. `GlobalCallId` is taken from SIP only for barge and
                // answered inbound calls.
                callModel.CallId = callModel.UcId = sipCallInfo.CallId;
                if (callModel.CallStartAction == CallStartAction.AllowBargeCall || callModel.CallStartAction == CallStartAction.AnswerInboundCall)
                    callModel.GlobalCallId = sipCallInfo.GlobalCallId;

                var localTag = sipCallInfo.LocalTag;
                var remoteTag = sipCallInfo.RemoteTag;
                // For Sylk presence answers the tags are stored swapped, so the SIP remote tag
                // becomes the model's local tag. Every other start action keeps the tags as SIP
                // reports them.
                if (callModel.CallStartAction == CallStartAction.AnswerSylkPresenceCall)
                {
                    localTag = sipCallInfo.RemoteTag;
                    remoteTag = sipCallInfo.LocalTag;
                }

                AddSipInstanceToCallModel(callModel, sipCallInfo.CallInstanceId, localTag, remoteTag);

                // The start record is sent after the SIP instance is added to the model, so the
                // record is built with the new tags.
                _pbxRecordingService.SendStartActivityRecord(callModel);

                // Add call history
                var callHistoryEntry = callModel.ToCallHistory(CallHistoryStates.Connected, true);
                callHistoryEntry.ButtonLabel = callModel.FarEndContactName;
                _callHistory.StartCall(callHistoryEntry);

                if (callModel.CallState != CallUiStates.SwitchAudio) // Switch audio already does this
                {
                    SetContactInfo(callModel, sipCallInfo.ToExtension, sipCallInfo.Cli);
                    SetConferenceAndBargedState(sipCallInfo.Cli, callModel);
                }

                if (_sipConfigSettings.PbxProvider == PbxProviders.Cisco)
                {
                    // On Cisco the instance flagged `IsSelf` here is the one that `HoldCall`,
                    // `CancelTransferHold` and `CancelConferenceHold` later look up for local and
                    // remote tags. For Sylk presence calls the first instance is taken rather than
                    // a match on the instance id.
                    var sipInstance = callModel.CallStartAction != CallStartAction.AnswerSylkPresenceCall
                        ? callModel?.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.CallInstanceId.Equals(sipCallInfo.CallInstanceId))
                        : callModel?.ExtendedSipInstances?.FirstOrDefault();

                    if (sipInstance != null)
                        sipInstance.IsSelf = true;

                    UpdateInstanceHold(callModel, sipCallInfo.CallInstanceId, false);
                }

                // The state is set to connected only after all setup above, so listeners raised
                // next see `SwitchCall` and `Active`. The notification is stopped using the call
                // id just rewritten from SIP.
                callModel.CallState = CallUiStates.SwitchCall;
                callModel.CallStopReasons = CallStopReasons.Active;
                callModel.IsPrivacyOn = _sipService.GetPrivacy();
                _soundPlayer.StopNotification(callModel.CallId);

                CallUpdate?.Invoke(callModel);
                CallConnected?.Invoke(callModel);
                // When this call is the second leg of a pending transfer, leg 1 is published again
                // so its view refreshes along with leg 2.
                if (_callStore.TransferLeg1 != null && _callStore.TransferLeg2 == callModel)
                    CallUpdate?.Invoke(_callStore.TransferLeg1);

                // Post-dial digits are sent only for outbound, transfer and automated calls.
                // `GenerateTone` is not awaited, so this method goes on while the digits are sent
                // on their own delays.
                if (callModel.CallStartAction == CallStartAction.OutboundCall ||
                    callModel.CallStartAction == CallStartAction.CallTransfer ||
                    callModel.CallStartAction == CallStartAction.AutomateCall)
                {
                    if (callModel.PostDial != null)
                        GenerateTone(callModel);
                }

                Log("OnCallEstablished", callModel);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"CallManager method=OnCallEstablished ucId={sipCallInfo?.CallId}");
            }
        }

        /// <summary>
        /// The slots are checked in order: collapsed call 1, collapsed call 2, then the expanded
        /// call. Only the first slot whose device matches gets the new file and rotation; if none
        /// match, nothing happens.
        /// </summary>
        private void RotateAudioRecordingFileByDevice(AudioDeviceTarget device, string recordingFile)
        {
            if (_callStore.CollapsedActiveCall1?.DeviceTarget == device)
            {
                _callStore.CollapsedActiveCall1.RecordingFile = recordingFile;
                _pbxRecordingService.RotateRecordingFile(_callStore.CollapsedActiveCall1, recordingFile);
            }
            else if (_callStore.CollapsedActiveCall2?.DeviceTarget == device)
            {
                _callStore.CollapsedActiveCall2.RecordingFile = recordingFile;
                _pbxRecordingService.RotateRecordingFile(_callStore.CollapsedActiveCall2, recordingFile);
            }
            else if (_callStore.ExpandedActiveCall?.DeviceTarget == device)
            {
                _callStore.ExpandedActiveCall.RecordingFile = recordingFile;
                _pbxRecordingService.RotateRecordingFile(_callStore.ExpandedActiveCall, recordingFile);
            }
        }

        /// <summary>
        /// Puts a call into transfer hold and makes it leg 1. Any transfer already in progress is
        /// cancelled first, and its old leg 1 is removed from the active calls and published.
        /// </summary>
        public void TransferHold(ICallModel callModel, InvokeSource invokeSource, bool fromCloudHub = false)
        {
            Log("TransferHold", callModel);
            callModel.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;

            if (_callStore.TransferLeg1 != null)
            {
                var transferLeg1 = _callStore.TransferLeg1;
                // Leg 1 is captured before the cancel because `CancelTransferHold` sets
                // `TransferLeg1` to null.
                CancelTransferHold();
                transferLeg1.IsActiveOnUi = false;
                _callStore.RemoveActiveCall(transferLeg1);
                CallUpdate?.Invoke(transferLeg1);
            }

            _sipService.HoldTransfer(callModel.CallExtension.Line, callModel, invokeSource, fromCloudHub);
            // `TransferLeg1` must be set before the placeholder is created. The timer started
            // there calls `CancelTransferHold`, which reads `TransferLeg1`.
            _callStore.TransferLeg1 = callModel;
            CreateLeg2PlaceHolder(callModel);
            callModel.CallState = CallUiStates.TransferHold;
            callModel.CallStopReasons = CallStopReasons.TransferActivated;
            _pbxRecordingService.SendStopActivityRecord(callModel);

            // A call that is not already expanded is swapped into the expanded position. The
            // "Transfer Completed" KPI is logged only when that swap happens.
            if (_callStore.ExpandedActiveCall != callModel)
            {
                _callStore.Swap(callModel); // Swaps Collapsed and Expanded Positions
                _logService.Kpi("Transfer Completed");
            }

            CallUpdate?.Invoke(callModel);

            Log("TransferHold", callModel);
        }

        /// <summary>
        /// On Cisco only, builds a placeholder leg 2 with a new GUID call id and local tag in the
        /// `CiscoTransferTrying` state. It then starts the hold timer with `CancelTransferHold` as
        /// its expiry action and tells the SIP service a transfer is trying, passing leg 1's first
        /// instance tags.
        /// </summary>
        private void CreateLeg2PlaceHolder(ICallModel callModel)
        {
            if (_sipConfigSettings.PbxProvider == PbxProviders.Cisco)
            {
                var ucid = Guid.NewGuid().ToString();
                var localTag = Guid.NewGuid().ToString();
                
                _callStore.CiscoTransferLeg2PlaceHolder = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this, _audioDeviceManager, _recordingRotationDelay, _extensionInfoCacheService, _logService)
                {
                    CallId = ucid,
                    CallStartAction = CallStartAction.CallTransfer,
                    CallState = CallUiStates.CiscoTransferTrying,
                    CallStartTime = _refreshLoginService.GetDateTimeNow(),
                    Volume = callModel.CallExtension.Volume
                };
                _callStore.StartTransferHoldTimer(_holdTimeSpan, CancelTransferHold);
                // The placeholder's SIP instance has an empty instance id and remote tag; only the
                // generated local tag is known at this point.
                AddSipInstanceToCallModel(_callStore.CiscoTransferLeg2PlaceHolder, "", localTag, "");
                
                var transferLeg1LocalTags = callModel.ExtendedSipInstances.FirstOrDefault();

                _sipService.NotifyCiscoTransferTrying(callModel.CallExtension.Number, ucid, localTag, callModel.CallId, transferLeg1LocalTags?.LocalTag, transferLeg1LocalTags?.RemoteTag);
            }
        }

        /// <summary>
        /// Leg 2 is the real `TransferLeg2`, or the Cisco placeholder when no real leg 2 exists.
        /// The KPI reports a leg 2 rejection when leg 1 is still in transfer hold and leg 2 is
        /// connected; otherwise it reports a cancellation.
        /// </summary>
        private void CancelTransferHold()
        {
            var transferLeg2 = _callStore.TransferLeg2 == null && _sipConfigSettings.PbxProvider == PbxProviders.Cisco
                ? _callStore.CiscoTransferLeg2PlaceHolder
                : _callStore.TransferLeg2;
            if (_callStore.TransferLeg1?.CallState == CallUiStates.TransferHold && transferLeg2?.CallState == CallUiStates.SwitchCall)
                _logService.Kpi("Leg2 Rejected Attended Transfer");
            else
                _logService.Kpi("Transfer Cancelled");

            if (transferLeg2 != null)
            {
                // If leg 2 has already ended, the method returns here, before leg 1 is restored to
                // hold or the transfer slots are cleared.
                if (transferLeg2.IsEnded) return;

                if (_sipConfigSettings.PbxProvider == PbxProviders.Cisco)
                {
                    // The cancel request goes out only when leg 1 has a self instance. The
                    // "transfer done" notification is sent on Cisco either way.
                    var transferLeg1LocalTags = _callStore.TransferLeg1.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.IsSelf);

                    if(transferLeg1LocalTags != null)
                        _sipService.CancelTransfer(_callStore.TransferLeg1.CallExtension.Line, _callStore.TransferLeg1.CallId, transferLeg1LocalTags.LocalTag, transferLeg1LocalTags.RemoteTag, transferLeg2.CallId, transferLeg2.ExtendedSipInstances.FirstOrDefault()?.LocalTag, "");
                    
                    _sipService.NotifyCiscoTransferDone(_callStore.TransferLeg1?.CallExtension.Number, transferLeg2.CallId, transferLeg2.ExtendedSipInstances.FirstOrDefault()?.LocalTag);
                }

                // The placeholder is marked ended and `EndCall` is raised for it, but it stays in
                // `CiscoTransferLeg2PlaceHolder`.
                if (_callStore.CiscoTransferLeg2PlaceHolder != null)
                {
                    _callStore.CiscoTransferLeg2PlaceHolder.IsEnded = true;
                    EndCall?.Invoke(_callStore.CiscoTransferLeg2PlaceHolder);
                }
            }

            if (_callStore.TransferLeg1 != null)
            {
                // Leg 1 falls back to plain hold, and its device is cleared unless the user keeps
                // devices on held calls. `TransferLeg2` is cleared before the update and
                // `TransferLeg1` after it, so listeners still see leg 1 as the transfer leg during
                // `CallUpdate`.
                _callStore.TransferLeg1.CallState = CallUiStates.Hold;
                _sipService.TransferConferenceHoldToHold(_callStore.TransferLeg1);

                if (!_userPreferenceCacheService.General.RememberDeviceOnHeldCalls)
                    _callStore.TransferLeg1.DeviceTarget = AudioDeviceTarget.None;

                _callStore.TransferLeg2 = null;
                CallUpdate?.Invoke(_callStore.TransferLeg1);
                _callStore.TransferLeg1 = null;
            }
        }

        /// <summary>
        /// Follows the same pattern as `TransferHold` for a conference: SIP hold, `ConferenceHold`
        /// state, stop record, then a swap into the expanded slot. The model is stored as
        /// `ConferenceLeg1` only after listeners are updated, and the same model is returned.
        /// </summary>
        public ICallModel ConferenceHold(ICallModel conferenceLeg1, InvokeSource invokeSource,
            bool fromCloudHub = false)
        {
            Log("ConferenceHold", conferenceLeg1);

            _sipService.HoldConference(conferenceLeg1.CallExtension.Line, conferenceLeg1, fromCloudHub, invokeSource);
            conferenceLeg1.CallState = CallUiStates.ConferenceHold;
            conferenceLeg1.CallStopReasons = CallStopReasons.ConferenceActivated;
            _pbxRecordingService.SendStopActivityRecord(conferenceLeg1);

            if (_callStore.ExpandedActiveCall != conferenceLeg1)
                _callStore.Swap(conferenceLeg1);

            conferenceLeg1.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;
            CallUpdate?.Invoke(conferenceLeg1);
            _callStore.SetConferenceLeg1(conferenceLeg1);
            Log("ConferenceHold", conferenceLeg1);
            return conferenceLeg1;
        }

        /// <summary>
        /// A remembered device is passed to SIP only when none is preselected and the leg keeps its
        /// device. For example, `PreSelectedDevice` `None` with `ShouldRememberDevice` true passes
        /// `leg1.DeviceTarget`; any other case passes null. If SIP refuses the resume, the failure
        /// is logged and all transfer state is left unchanged.
        /// </summary>
        private void ResumeTransferHold(ICallModel leg1, InvokeSource invokeSource)
        {
            Log("ResumeTransferHold", leg1);
            AudioDeviceTarget? deviceTarget = null;
            if (_audioDeviceManager.PreSelectedDevice == AudioDeviceTarget.None && leg1.ShouldRememberDevice)
                deviceTarget = leg1.DeviceTarget;

            if (!_sipService.ResumeTransfer(leg1, invokeSource, deviceTarget))
            {
                _logService.Error($"Unable to resume transfer call, {leg1.ToLog()}");
                return;
            }

            _logService.Kpi("Transfer Cancelled");

            // The hold timer is stopped so it cannot later call `CancelTransferHold` on a call
            // that has already resumed.
            _callStore.StopTransferHoldTimer();
            ActivateCallWithNearEndRelease(leg1);
            leg1.CallState = CallUiStates.SwitchCall;
            leg1.CallStartAction = CallStartAction.SwitchCall;
            leg1.CallStopReasons = CallStopReasons.Active;

            var transferLeg2 = _callStore.TransferLeg2;
            if (_sipConfigSettings.PbxProvider == PbxProviders.Cisco)
            {
                // On Cisco the placeholder takes precedence over a real leg 2. It is marked ended
                // after the "done" notification, but the slot itself is not cleared.
                transferLeg2 = _callStore.CiscoTransferLeg2PlaceHolder ?? _callStore.TransferLeg2;
                if (transferLeg2 != null)
                {
                    _sipService.NotifyCiscoTransferDone(leg1.CallExtension.Number, transferLeg2.CallId, transferLeg2.ExtendedSipInstances.FirstOrDefault()?.LocalTag);
                    transferLeg2.IsEnded = true;
                }
            }

            System.Threading.Thread.Sleep(50);
            _pbxRecordingService.SendStartActivityRecord(leg1);

            // Both transfer slots are cleared after the start record is sent and before the final
            // update.
            _callStore.TransferLeg1 = null;
            _callStore.TransferLeg2 = null;
            Log("ResumeTransferHold", leg1);
            CallUpdate?.Invoke(leg1);
        }

        private void CancelConferenceHold()
        {
            // Does nothing when no conference is pending. Otherwise it logs whether leg 2 rejected
            // the conference (connected but removed from the session) or the conference was
            // cancelled, using large-conference wording when `LargeConferenceEnabled` is set.
            if (_callStore.ConferenceLeg1 == null)
                return;

            if (_callStore.ConferenceLeg2?.CallStopReasons == CallStopReasons.ConferenceNInitiatedSessionRemoved && _callStore.ConferenceLeg2?.CallState == CallUiStates.SwitchCall)
                _logService.Kpi($"{(LargeConferenceEnabled ? "Leg2 Rejected Large Conference" : "Leg2 Rejected 3Way Conference")}");
            else
                _logService.Kpi($"{(LargeConferenceEnabled ? "Large Conference Cancelled" : "3Way Conference Cancelled")}");

            var conferenceLeg1 = _callStore.ConferenceLeg1;
            Log("CancelConferenceHold", conferenceLeg1);

            // The cancel request needs leg 1's self instance tags and uses its
            // `UniqueCallIdentifier` as the conference id; the leg 2 fields are sent empty.
            // Without a self instance, no cancel is sent, but leg 1 is still returned to hold.
            var localTags = conferenceLeg1.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.IsSelf);

            if (localTags != null)
            {
                var localTag = localTags.LocalTag;
                var remoteTag = localTags.RemoteTag;
                var conferenceId = conferenceLeg1.UniqueCallIdentifier;

                _sipService.CancelConferenceN(conferenceLeg1.CallExtension.Line, conferenceId, localTag, remoteTag, string.Empty, string.Empty, string.Empty);
            }

            conferenceLeg1.CallState = CallUiStates.Hold;
            _sipService.TransferConferenceHoldToHold(conferenceLeg1);

            // `ClearConference` runs before the update, so listeners see leg 1 as a plain held
            // call.
            _callStore.ClearConference();
            CallUpdate?.Invoke(conferenceLeg1);
            Log("CancelConferenceHold", conferenceLeg1);
        }

        private void ResumeConferenceHold(ICallModel leg1, InvokeSource invokeSource)
        {
            Log("ResumeConferenceHold", leg1);
            // The value is computed before the resume, while the state is still as held. For
            // example, a leg that is not active on the UI, not joining, started as `OutboundCall`
            // and in `ConferenceHold` gives true, and so does any leg that is active on the UI and
            // not joining. A start record is sent only when it is true.
            var hasBeenActive = (!leg1.IsActiveOnUi && !leg1.IsInJoinConference && leg1.CallStartAction != CallStartAction.None &&
                                 leg1.CallState == CallUiStates.ConferenceHold) || leg1.IsActiveOnUi && !leg1.IsInJoinConference;

            AudioDeviceTarget? deviceTarget = null;
            if (_audioDeviceManager.PreSelectedDevice == AudioDeviceTarget.None && leg1.ShouldRememberDevice)
                deviceTarget = leg1.DeviceTarget;

            // Resumes with the same device rule as `ResumeTransferHold`. On failure, the error is
            // logged and the conference slots are left untouched.
            if (!_sipService.ResumeConference(leg1, invokeSource, deviceTarget))
            {
                _logService.Error($"Unable to resume conference, {leg1.ToLog()}");
                return;
            }

            _logService.Kpi($"{(LargeConferenceEnabled ? "Large Conference Cancelled" : "3Way Conference Cancelled")}");
            ActivateCallWithNearEndRelease(leg1);
            leg1.CallState = CallUiStates.SwitchCall;
            leg1.CallStartAction = CallStartAction.SwitchCall;
            leg1.CallStopReasons = CallStopReasons.Active;

            if (hasBeenActive)
            {
                System.Threading.Thread.Sleep(50);
                _pbxRecordingService.SendStartActivityRecord(leg1);
            }

            // The join flags on both legs are reset before `ClearConference`, because once it runs
            // the store no longer holds leg 2.
            leg1.IsInJoinConference = false;
            if (_callStore.ConferenceLeg2 != null)
                _callStore.ConferenceLeg2.IsInJoinConference = false;

            _callStore.ClearConference();
            CallUpdate?.Invoke(leg1);
            Log("ResumeConferenceHold", leg1);
        }

        /// <summary>
        /// This function is need in case receiving party is not able to dtmf signalling
        /// </summary>
        /// <param name="callModel"></param>
        private async Task GenerateTone(ICallModel callModel)
        {
            // Each character is checked before it is sent, and sending stops once the call ends or
            // leaves `SwitchCall`. Characters in `_anyPause` wait 1 s; the others are converted
            // with `GetPhoneNumber` and sent, then wait 200 ms. For example, three digits and one
            // pause take about 1.6 s.
            string tones = callModel.PostDial;

            if (string.IsNullOrWhiteSpace(tones))
                return;

            foreach (char digit in tones)
            {
                if (callModel.IsEnded || callModel.CallState != CallUiStates.SwitchCall)
                    break;

                if (_anyPause.Any(d => d == digit))
                {
                    await _taskFactory.Delay(TimeSpan.FromSeconds(1));
                    continue;
                }

                _sipService.SendTone(callModel.CallExtension.Line, callModel.ConnectionId, digit.ToString().GetPhoneNumber());
                await _taskFactory.Delay(TimeSpan.FromMilliseconds(200));
            }

            // `PostDial` is cleared even when the loop stopped early, so the remaining digits are
            // never resent.
            callModel.PostDial = null;
        }

        /// <summary>
        /// Returns null while an earlier hold or invite is still pending on this call. Otherwise it
        /// marks the call pending, puts its self instance on hold, sets hold state and device
        /// memory, and sends the stop record.
        /// </summary>
        public ICallModel HoldCall(ICallModel callModel, bool removeCall, InvokeSource invokeSource)
        {
            if (callModel.IsPendingInvite)
                return default;

            Log("HoldCall", callModel);
            // `IsPendingInvite` is set here but not cleared in this method. A second `HoldCall` on
            // the same model returns null until it is reset elsewhere.
            callModel.IsPendingInvite = true;
            _sipService.HoldCall(callModel.CallExtension.Line, callModel, invokeSource);
            var localTag = callModel.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.IsSelf);
            if (localTag != null)
                UpdateInstanceHold(callModel, localTag.CallInstanceId, true);
            callModel.CallStopReasons = CallStopReasons.HoldActivated;
            callModel.CallState = CallUiStates.Hold;
            callModel.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;

            // The call is marked inactive on the UI only when removal was requested and the store
            // actually took it out of a collapsed slot.
            if (removeCall && _callStore.DeactivateCallFromCollapsedArea(callModel) != null)
                callModel.IsActiveOnUi = false;

            _pbxRecordingService.SendStopActivityRecord(callModel);

            CallUpdate?.Invoke(callModel);
            Log("HoldCall", callModel);
            return callModel;
        }
    }
}
