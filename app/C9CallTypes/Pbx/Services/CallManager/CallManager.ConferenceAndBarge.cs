/*
 * Handles the call actions a user starts on PBX lines: taking over a shared line from another
 * device, barging into a line, finishing a conference, reading QoS stats and swapping calls. It
 * also handles SIP-side events for release, privacy, hold-retrieve and auto-hold. The methods
 * share state through `_callStore`, which holds the active calls, the two conference legs and the
 * two transfer legs, and they announce UI changes through `CallUpdate`. A conference needs a set
 * order of calls: `CompleteConference` first stores leg 2 and links the two legs. It then runs
 * either the 3-way path, which mixes the legs right away, or the large path. The large path only
 * marks the legs for joining, and `OnHoldRetrieve` finishes it later.
 */
#region using

using System;
using System.Linq;
using C9CallTypes.Pbx.ActivityRecord;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.QosStats;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;


#endregion

namespace C9CallTypes.Pbx.Services.CallManager
{
    /// <summary>
    /// Implements <see cref="ICallManager"/>.
    /// </summary>
    public partial class CallManager : ICallManager
    {
        #region Public Members

        /// <summary>
        /// Takes over a shared-line call on this device and stores the connection id returned by
        /// the SIP service. It returns early with no state change on the conference auto-hold
        /// guard, on a number that cannot be translated, or when this device is already in the
        /// call.
        /// </summary>
        private void AcceptSharedLine(ICallModel callModel, InvokeSource invokeSource)
        {
            Log(nameof(AcceptSharedLine), callModel);

            // Accept(Resume) call on another sip instance (with new connectionId)
            if (_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(GetAudioDeviceTarget()))
            {
                // The logged text adds a "Cannot accept the call:" prefix, while the user-facing
                // error shows only the shared conference message.
                var failedConferenceMessage = "Cannot accept the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.";
                _logService.Error(failedConferenceMessage);
                Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
                return;
            }
            
            // An empty or null `ConnectedNumber` falls back to the extension number of the line
            // the call is on.
            var calledNumber = string.IsNullOrEmpty(callModel.ConnectedNumber) ? callModel.CallExtension.Number : callModel.ConnectedNumber;
            var extendedCalledNumber = TranslateDialedNumber(calledNumber);
            // A null translation ends the method silently, with no log and no user error.
            if (extendedCalledNumber == null)
                return;

            // Do not resume my own call
            if (_callStore.GetActiveCalls().Any(ac => ac.GlobalCallId != null && callModel.UniqueCallIdentifier.StartsWith(ac.GlobalCallId)))
            {
                // The participant check matches by prefix, so an active call whose `GlobalCallId`
                // is "G1" blocks a shared call with `UniqueCallIdentifier` "G1-7". Active calls
                // with a null `GlobalCallId` are skipped.
                var alreadyActiveMessage = "Unable to resume. You are already a participant on this call.";
                _logService.Error(alreadyActiveMessage);
                Error(alreadyActiveMessage);
                return;
            }

            // this call is being resumed on a different device

            callModel.CallStartAction = CallStartAction.AcceptSharedLine;
            // Both values are set before the SIP call, so the model the service receives already
            // carries the shared-line start action and a cleared stop reason.
            callModel.CallStopReasons = CallStopReasons.None;

            // Picks the held SIP instance with the lowest `CallInstanceId`. For instances 3
            // (held), 1 (held) and 2 (not held), it picks 1. If none is held, both tags passed on
            // are null.
            var tags = ((IPbxReadWriteProperties)callModel).ExtendedSipInstances.OrderBy(esi => esi.CallInstanceId).FirstOrDefault(esi => esi.IsHeld);

            // Using existing callid (SIP Call-ID) in callModel must preserve existing GlobalCallID
            // In accept(resume), GlobalCallID (LocalTag/RemoteTag) of existing call must preserve
            callModel.ConnectionId = _sipService.AcceptSharedLine(callModel, extendedCalledNumber, tags?.LocalTag, tags?.RemoteTag, invokeSource);

            // The second log records the model after its `ConnectionId` has been replaced.
            Log(nameof(AcceptSharedLine), callModel);
        }
        //IM2193 - Activity Record Enhancements
        public void BargeLine(ICallModel callModel, InvokeSource invokeSource)
        {
            // A null model is ignored without any log or error.
            if (callModel == null)
                return;

            // `All` returns true for an empty sequence, so a call with no SIP instances is treated
            // as private, just like a call where every instance has privacy on or the remote side
            // is locked.
            if (((IPbxReadWriteProperties)callModel).ExtendedSipInstances.All(i => i.IsPrivacyOn) || callModel.RemoteLocked)
            {
                var alreadyActiveMessage = "Unable to barge. This call is set to private.";
                _logService.Error(alreadyActiveMessage);
                Error(alreadyActiveMessage);
                return;
            }

            // Logging starts only after the privacy check passes, so refused private calls leave
            // just the error entry.
            Log(nameof(BargeLine), callModel);
            // This is the same guard as in `AcceptSharedLine`: a local 3-way conference on the
            // current audio device cannot be auto-held, so no second call is started.
            if(_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(GetAudioDeviceTarget()))
            {
                var failedConferenceMessage = "Cannot barge the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.";
                _logService.Error(failedConferenceMessage);
                Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
                return;
            }            
            // The number comes from the same fallback and translation as in `AcceptSharedLine`. A
            // null translation again ends the method silently.
            var calledNumber = string.IsNullOrEmpty(callModel.ConnectedNumber) ? callModel.CallExtension.Number : callModel.ConnectedNumber;
            var extendedCalledNumber = TranslateDialedNumber(calledNumber);
            if (extendedCalledNumber == null)
                return;

            // A call already marked `Barge` with no stop reason is taken as a barge in progress,
            // so a repeated request does nothing. This check runs after number translation and
            // before the participant check.
            if (callModel.CallStartAction == CallStartAction.Barge
                && callModel.CallStopReasons == CallStopReasons.None)
                return;

            // Do not barge my own call
            if (_callStore.GetActiveCalls().Any(ac => ac.GlobalCallId != null && callModel.UniqueCallIdentifier.StartsWith(ac.GlobalCallId)))
            {
                // Active calls are compared by the same `GlobalCallId` prefix rule as in
                // `AcceptSharedLine`.
                var alreadyActiveMessage = "Unable to barge. You are already a participant on this call.";
                _logService.Error(alreadyActiveMessage);
                Error(alreadyActiveMessage);
                return;
            }

            // Picks the connected (not held) instance with the highest `CallInstanceId`. For
            // instances 1 (connected), 3 (connected) and 2 (held), it picks 3. Its tags are passed
            // remote first, then local.
            var connectedTags = ((IPbxReadWriteProperties)callModel).ExtendedSipInstances.OrderByDescending(esi => esi.CallInstanceId).FirstOrDefault(esi => !esi.IsHeld);

            var isAccepted = _sipService.BargeLine(callModel, extendedCalledNumber, connectedTags?.RemoteTag, connectedTags?.LocalTag, _audioDeviceManager, invokeSource);

            // A refused barge only writes an info log and leaves the model unchanged, so the
            // repeat-barge check above does not block a retry.
            if (!isAccepted)
            {
                _logService.Info($"Unable to barge, {callModel.ToLog()}");
                return;
            }

            // These values are set only after the SIP service accepts. From then on they make
            // further `BargeLine` calls on this model return early.
            callModel.CallStartAction = CallStartAction.Barge;
            callModel.CallStopReasons = CallStopReasons.None;

            // The barge is recorded in call history as an outgoing call, labelled with the far
            // end's name.
            var callHistoryEntry = callModel.ToCallHistory(CallHistoryStates.Outgoing);
            callHistoryEntry.ButtonLabel = callModel.FarendArName;
            _callHistory.StartCall(callHistoryEntry);

            Log(nameof(BargeLine), callModel);
        }

        //IM3168 - New GUI for Conference Calls
        public void CompleteConference(ICallModel leg2, InvokeSource invokeSource)
        {
            // Stores `leg2` as conference leg 2, links both legs, and hands off to the large or
            // 3-way path. This assumes `ConferenceLeg1` is already set in the store; a null leg 1
            // throws when the legs are linked.
            Log(nameof(CompleteConference), leg2);

            // The previous leg 2 is kept so the failure paths can put it back with
            // `SetConferenceLeg2`.
            var preConfLeg2 = _callStore.ConferenceLeg2;
            _callStore.SetConferenceLeg2(leg2); // that should be the same as before

            // set cross references
            _callStore.ConferenceLeg1.OtherConferenceCall = _callStore.ConferenceLeg2;
            // Each leg's `OtherConferenceCall` now points to the other leg. Both paths below read
            // the legs through the store, not through the parameter.
            _callStore.ConferenceLeg2.OtherConferenceCall = _callStore.ConferenceLeg1;

            // `LargeConferenceEnabled` decides whether the legs are mixed now (3-way) or only
            // marked for a later join (large).
            if (LargeConferenceEnabled)
            {
                //IM5115 - KPI
                _logService.Kpi("Large Conference Completed");
                CompleteLargeConference(preConfLeg2, invokeSource);
            }
            else
            {
                //IM5115 - KPI
                _logService.Kpi("3Way Conference Completed");
                Complete3WayConference(preConfLeg2, invokeSource);
            }

            Log(nameof(CompleteConference), leg2);
        }

        /// <summary>
        /// Completes 3-Way Conference after user selects the conference refer option
        /// This is activated in the CallManager by invoking the CompleteConference method
        /// </summary>
        /// <param name="preConfLeg2">Leg 2 in call that starts the conference, could be active, on Hold or ringing</param>
        /// <param name="invokeSource"></param>
        private void Complete3WayConference(ICallModel preConfLeg2, InvokeSource invokeSource)
        {
            // Each accepted state of leg 2 brings it onto leg 1's audio device and resumes leg 1,
            // and only then are the legs mixed. Any other state restores the previous leg 2 and
            // stops before any flag is set.
            Log(nameof(Complete3WayConference), preConfLeg2);

            // Make sure both conference legs are valid, else no conference is made
            if (_callStore.ConferenceLeg2.CallState == CallUiStates.Ringing) // was incoming at the time of User's call to CompleteConference
            {
                // Ringing for the incoming leg is stopped before it is answered.
                _soundPlayer.StopNotification(_callStore.ConferenceLeg2.CallId);

                // accept the incoming call into the right DeviceTarget: accept then toggle the line
                if (!_sipService.AcceptIncomingCall(_callStore.ConferenceLeg2, invokeSource, _callStore.ConferenceLeg1.DeviceTarget))
                {
                    // reset up the call to what it was before:
                    _callStore.SetConferenceLeg2(preConfLeg2);

                    // A failed accept restores the previous leg 2, reports the error and leaves
                    // both legs as they were.
                    _logService.Error("Cannot make a conference, conference leg 2 in unexpected state.");
                    Error("Cannot make a conference, conference leg 2 in unexpected state.");
                    Log(nameof(Complete3WayConference), preConfLeg2);
                    return;
                }
                // Toggle to the desired audio device
                if (_callStore.ConferenceLeg2.DeviceTarget != _callStore.ConferenceLeg1.DeviceTarget)
                {
                    // The answered call is moved to leg 1's device when it landed elsewhere, so
                    // both legs end up on the device that will carry the mix.
                    _sipService.ToggleCall(_callStore.ConferenceLeg2, _callStore.ConferenceLeg1.DeviceTarget, invokeSource);
                }

                // The start action records how leg 2 joined. Ringing gives `RingingToConf` and
                // Held gives `OnHoldToConf`; the InCall branch leaves it as it was.
                _callStore.ConferenceLeg2.CallStartAction = CallStartAction.RingingToConf;
                _sipService.ResumeConference(_callStore.ConferenceLeg1, invokeSource, _callStore.ConferenceLeg1.DeviceTarget);
                // Only the ringing and held branches send a start activity record for leg 2. An
                // already connected leg 2 gets none here.
                _pbxRecordingService.SendStartActivityRecord(_callStore.ConferenceLeg2);
            }
            else if (_callStore.ConferenceLeg2.CallState == CallUiStates.Held)
            {
                // The held leg 2 is resumed straight onto leg 1's device. If that fails, the
                // previous leg 2 is restored and nothing else changes.
                if (!_sipService.ResumeCall(_callStore.ConferenceLeg2, invokeSource, _callStore.ConferenceLeg1.DeviceTarget))
                {
                    // reset up the call to what it was before:
                    _callStore.SetConferenceLeg2(preConfLeg2);

                    _logService.Error("Cannot make a conference, conference leg 2 in unexpected state.");
                    Error("Cannot make a conference, conference leg 2 in unexpected state.");
                    Log(nameof(Complete3WayConference), preConfLeg2);
                    return;
                }
                // Toggle to the desired audio device
                if (_callStore.ConferenceLeg2.DeviceTarget != _callStore.ConferenceLeg1.DeviceTarget)
                {
                    _sipService.ToggleCall(_callStore.ConferenceLeg2, _callStore.ConferenceLeg1.DeviceTarget, invokeSource);
                }
                _callStore.ConferenceLeg2.CallStartAction = CallStartAction.OnHoldToConf;
                _sipService.ResumeConference(_callStore.ConferenceLeg1, invokeSource, _callStore.ConferenceLeg1.DeviceTarget);
                _pbxRecordingService.SendStartActivityRecord(_callStore.ConferenceLeg2);
            }
            else if (_callStore.ConferenceLeg2.CallState == CallUiStates.InCall)
            {
                // An already connected leg 2 needs no resume, only the device toggle. Leg 1 is
                // then resumed as in the other branches.
                if (_callStore.ConferenceLeg2.DeviceTarget != _callStore.ConferenceLeg1.DeviceTarget)
                {
                    _sipService.ToggleCall(_callStore.ConferenceLeg2, _callStore.ConferenceLeg1.DeviceTarget, invokeSource);
                }
                
                _sipService.ResumeConference(_callStore.ConferenceLeg1, invokeSource, _callStore.ConferenceLeg1.DeviceTarget);
            }            
            else // wrong state
            {
                // States such as Idle or any hold other than Held end up here, with the store
                // restored to its previous leg 2.
                _callStore.SetConferenceLeg2(preConfLeg2);
                
                _logService.Error("Cannot make a conference, conference leg 2 in unexpected state.");
                Error("Cannot make a conference, conference leg 2 in unexpected state.");
                Log(nameof(Complete3WayConference), preConfLeg2);
                return;
            }

            // Both legs are flagged as 3-way. `OnAutoHold` then releases an in-call 3-way leg
            // instead of putting it on hold.
            _callStore.ConferenceLeg1.Is3WayConference = _callStore.ConferenceLeg2.Is3WayConference = true;

            // Mix both legs, in leg1/ConferenceLine for local mix
            _sipService.ConferenceCall(_callStore.ConferenceLeg1.CallExtension.Line, _callStore.ConferenceLeg2.ConnectionId);

            // finish establishing 3-way conference
            {
                // conference leg 1, is now 3-Way conference
                _callStore.ConferenceLeg1.ConferenceCallLine = _callStore.ConferenceLeg1.CallExtension.Line;
                // Leg 1 now stands for the whole mixed call, so it is set to InCall and both legs
                // have their stop reasons cleared.
                _callStore.ConferenceLeg1.CallState = CallUiStates.InCall;
                _callStore.ConferenceLeg1.CallStopReasons = _callStore.ConferenceLeg2.CallStopReasons = CallStopReasons.None;

                // conference leg 2, is removed
                _callStore.ConferenceLeg2.CallState = CallUiStates.Idle;
                // Leg 2 leaves the active-call list but is still held in the store as
                // `ConferenceLeg2`.
                _callStore.ConferenceLeg2.IsActiveOnUi = false;
                _callStore.RemoveActiveCall(_callStore.ConferenceLeg2);

                _callStore.ConferenceLeg1.IsActiveOnUi = true;
                // `SetActiveCall` returns the call it displaced, if any. That call is marked
                // inactive and announced so the UI drops its active state.
                var deactivateCallModel = _callStore.SetActiveCall(_callStore.ConferenceLeg1, null);
                if (deactivateCallModel != null)
                {
                    deactivateCallModel.IsActiveOnUi = false;
                    CallUpdate?.Invoke(deactivateCallModel);
                }

                // finally, auto-unmute leg1
                SetMute(_callStore.ConferenceLeg1, false);

                // Updates are raised only after all state changes. Leg 2's update reports it as
                // Idle.
                CallUpdate?.Invoke(_callStore.ConferenceLeg1);
                CallUpdate?.Invoke(_callStore.ConferenceLeg2);
            }

            // According to manual, only UI shows "Establish Conference" for 3-way conference
            _callStore.EstablishConference();

            // The closing log uses the previous leg 2, as does the opening log.
            Log(nameof(Complete3WayConference), preConfLeg2);
        }

        /// <summary>
        /// Unlike the 3-way path, this path accepts only a held or connected leg 2, so a ringing
        /// leg 2 falls into the wrong-state branch. It sends both legs to `ResumeConferenceN`,
        /// unmutes leg 1 and marks both legs as joining. It sets no 3-way flag and does not
        /// establish the conference in the store.
        /// </summary>
        private void CompleteLargeConference(ICallModel preConfLeg2, InvokeSource invokeSource)
        {
            Log(nameof(CompleteLargeConference), preConfLeg2);

            {
                if (_callStore.ConferenceLeg2.CallState == CallUiStates.Held || _callStore.ConferenceLeg2.CallState == CallUiStates.InCall)
                {
                    // Both legs go to the SIP service together, targeting leg 1's audio device.
                    _sipService.ResumeConferenceN(_callStore.ConferenceLeg1, _callStore.ConferenceLeg2, _callStore.ConferenceLeg1.DeviceTarget, invokeSource);
                    SetMute(_callStore.ConferenceLeg1, false);
                }
                else // wrong state
                {
                    // A leg 2 that is ringing, idle or in any other state is replaced by the
                    // previous leg 2, and the conference is not started.
                    _callStore.SetConferenceLeg2(preConfLeg2);

                    _logService.Error("Cannot make a conference, conference leg 2 in unexpected state.");
                    Error("Cannot make a conference, conference leg 2 in unexpected state.");
                    Log(nameof(CompleteLargeConference), preConfLeg2);
                    return;
                }
            }

            // `IsInJoinConference` is the marker `OnHoldRetrieve` looks for when leg 1 comes back
            // from conference hold to finish the join.
            _callStore.ConferenceLeg1.IsInJoinConference = _callStore.ConferenceLeg2.IsInJoinConference = true;

            // Note: see OnHoldRetrieve() for conference retrieved action on this conference, and OnReleaseActiveCall for conf release/drop, notice: establish-conference vars are unchanged

            Log(nameof(CompleteLargeConference), preConfLeg2);
        }


        /// <summary>
        /// Returns an empty string when no call is expanded; otherwise it returns whatever text the
        /// QoS service builds for that call.
        /// </summary>
        public string CurrentActiveCallQosStats()
        {
            var callModel = _callStore.ExpandedActiveCall;
            if (callModel == null)
                return string.Empty;

            var callStats = _qosStatsService.FetchStats(callModel);
            return callStats;
        }

        public void Swap(ICallModel callModel)
        {
            Log(nameof(Swap), callModel);
            // The store returns the call that the swap displaced, or null. Only that displaced
            // call is marked inactive and announced here.
            var swapped = _callStore.Swap(callModel);
            if (swapped != null)
            {
                swapped.IsActiveOnUi = false;
                CallUpdate?.Invoke(swapped);
            }
        }

        #endregion Public Members

        #region Private Members


        /// <summary>
        /// Both tone stop calls are made on the call's line, so either kind of tone playing there
        /// is ended.
        /// </summary>
        private void StopTone(ICallModel callModel)
        {
            Log(nameof(StopTone), callModel);
            _sipService.StopTone(callModel.CallExtension.Line);
            _sipService.StopPlayTone(callModel.CallExtension.Line);
        }

        #endregion

        #region Private Handlers

        /// <summary>
        /// Sends a release only for live or hold-for-action states, and only when the call was not
        /// lost. A transfer or conference hold cancels that pending action instead of releasing the
        /// call. A lost call is closed through `CallEnded`. Other states, such as Ringing or Held
        /// without the Lost reason, are left alone. Exceptions are logged and not rethrown.
        /// </summary>
        private void OnReleaseActiveCall(ICallModel callToRelease, ReleaseReason reason)
        {
            try
            {
                if (callToRelease != null)
                {
                    Log(nameof(OnReleaseActiveCall), callToRelease);
                    // All calls that are not already on-hold are released by sending sip cancel or bye command to the device.

                    if ((callToRelease.CallState == CallUiStates.InCall ||
                        callToRelease.CallState == CallUiStates.AutoHold || 
                        callToRelease.CallState == CallUiStates.OutgoingCallHold || 
                        callToRelease.CallState == CallUiStates.TransferHold || 
                        callToRelease.CallState == CallUiStates.ConferenceHold) &&
                        callToRelease.CallStopReasons != CallStopReasons.Lost)
                    {
                        // A call in TransferHold or ConferenceHold is part of a pending transfer
                        // or conference, so that operation is cancelled rather than the single
                        // call being released.
                        if (callToRelease.CallState == CallUiStates.TransferHold)
                           CancelTransferHold();
                        else if (callToRelease.CallState == CallUiStates.ConferenceHold)
                            CancelConferenceHold();
                        else
                            SystemReleaseCall(callToRelease, reason);
                    }
                    else
                    {
                        // A lost call is only marked as ended locally, since sending a cancel or
                        // bye for it is skipped above.
                        if (callToRelease.CallStopReasons == CallStopReasons.Lost)
                            CallEnded(callToRelease, true); // "Call Ended" PBX usability fix for 5.0
                    }

                    Log(nameof(OnReleaseActiveCall), callToRelease);

                }
            }
            catch (Exception ex)
            {
                // The log falls back to a null `UcId` if the model itself is null when the
                // exception is thrown.
                _logService.Error(ex, $"CallManager method={nameof(OnReleaseActiveCall)} ucId={callToRelease?.UcId}");
            }
        }

        public void ResetDefaultPrivacyFlag()
        {
            // Delegates to the SIP service; nothing about the privacy flag is kept here.
            _sipService.ResetDefaultPrivacyFlag();
        }

        public bool GetDefaultPrivacy()
        {
            // Reads the privacy value from the SIP service and returns it unchanged.
            return _sipService.GetPrivacy(true);
        }

        /// <summary>
        /// Raises `PrivacyUpdate` before logging the new state. Exceptions from subscribers are
        /// caught and logged, so they do not reach the SIP event source.
        /// </summary>
        private void OnPrivacy(bool on)
        {
            try
            {
                PrivacyUpdate?.Invoke(on);
                _logService.Info($"Privacy is toggled {(on ? "on" : "off")}");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"CallManager method={nameof(OnPrivacy)} privacy={on}");
            }
        }

        /// <summary>
        /// Finds the call by its SIP call id and skips unknown calls and calls without a
        /// `UniqueCallIdentifier`. When a large conference is waiting to join, retrieving leg 1
        /// from ConferenceHold completes it. Every other retrieval is a normal resume.
        /// </summary>
        private void OnHoldRetrieve(string callId, string msg)
        {
            try
            {
                var callModel = _callStore.GetCallModelFromCallId(callId);

                if (callModel != null && callModel.UniqueCallIdentifier != null)
                {
                    Log(nameof(OnHoldRetrieve), callModel);
                    // All three conditions must hold: the retrieved call is leg 1, it is in
                    // ConferenceHold, and `CompleteLargeConference` has marked it as joining.
                    if (_callStore.ConferenceLeg1 == callModel && callModel.CallState == CallUiStates.ConferenceHold && callModel.IsInJoinConference)
                    {
                        // save call start action
                        var save = _callStore.ConferenceLeg1.CallStartAction;

                        // set up CRMPopup - CTI as per ref tag CTIINFO
                        _callStore.ConferenceLeg1.FarendArName = _callStore.ConferenceLeg2.FarendArName;
                        // Leg 1 takes leg 2's far-end name and connected number, so the single
                        // remaining call reports the party that was just joined.
                        _callStore.ConferenceLeg1.ConnectedNumber = _callStore.ConferenceLeg2.ConnectedNumber;

                        // need to set it here to be able to restart recording - to reset rec file counter
                        _callStore.ConferenceLeg1.CallStartAction = CallStartAction.ConfRetrieve;
                        // The start action is set to `ConfRetrieve` only around these two
                        // recording calls, then put back. This lets recording restart with a reset
                        // file counter.
                        _pbxRecordingService.ResetFileCounter(_callStore.ConferenceLeg1);
                        _pbxRecordingService.SendStartActivityRecord(_callStore.ConferenceLeg1);

                        // restore action, it could be used later
                        _callStore.ConferenceLeg1.CallStartAction = save;

                        // Reapplies leg 1's current mute state, so the retrieve does not change
                        // whether the user is muted.
                        SetMute(_callStore.ConferenceLeg1, _callStore.ConferenceLeg1.IsMuted);
                        _sipService.ResumeConference(_callStore.ConferenceLeg1, InvokeSource.CallManager, _callStore.ConferenceLeg1.DeviceTarget);
                        _callStore.ConferenceLeg2.IsActiveOnUi = false;
                        // As in the 3-way path, leg 2 leaves the active-call list and leg 1
                        // becomes the active call.
                        _callStore.RemoveActiveCall(_callStore.ConferenceLeg2);
                        _callStore.ConferenceLeg1.IsActiveOnUi = true;
                        var deactivateCallModel = _callStore.SetActiveCall(_callStore.ConferenceLeg1, null);  // no need to deactivate current active call -  setactive will take care of it
                        // Only a call displaced by `SetActiveCall` needs to be marked inactive and
                        // announced.
                        if (deactivateCallModel != null)
                        {
                            deactivateCallModel.IsActiveOnUi = false;
                            CallUpdate?.Invoke(deactivateCallModel);
                        }

                        // `ConfEstablished` and the cleared join flag mean a later retrieve of leg
                        // 1 goes through `ResumeCall` instead of this branch.
                        _callStore.ConferenceLeg1.CallState = CallUiStates.InCall;
                        _callStore.ConferenceLeg1.CallStartAction = CallStartAction.ConfEstablished;
                        _callStore.ConferenceLeg1.CallStopReasons = CallStopReasons.None;
                        _callStore.ConferenceLeg1.IsInJoinConference = _callStore.ConferenceLeg2.IsInJoinConference = false;
                        // Both legs are flagged as 4-way, not 3-way, so `OnAutoHold` does not
                        // treat them as a 3-way conference that must be released.
                        _callStore.ConferenceLeg1.Is4WayConference = _callStore.ConferenceLeg2.Is4WayConference = true;
                        _callStore.EstablishConference();

                        // Here `callModel` is the same object as leg 1, so this announces the
                        // finished conference.
                        CallUpdate?.Invoke(callModel);
                    }
                    else
                    {
                        // Any other retrieved call, including a conference leg not waiting to
                        // join, is resumed as a normal call.
                        ResumeCall(callModel, InvokeSource.CallManager);
                    }

                }
                // This log runs even when no call matched the id, with a null model.
                Log(nameof(OnHoldRetrieve), callModel);
            }
            catch (Exception ex)
            {
                // The call id is logged in the ucId field because the model may not have been
                // found.
                _logService.Error(ex, $"CallManager method={nameof(OnHoldRetrieve)} ucId={callId}");
            }
        }

        /// <summary>
        /// Cancels any pending conference or transfer the call belongs to, then releases or holds
        /// it based on its state. The cancel checks are separate `if`s, so one call can trigger
        /// more than one cancel. Exceptions are logged and not rethrown.
        /// </summary>
        private void OnAutoHold(ICallModel callToHold, ReleaseReason reason)
        {
            try
            {
                if (callToHold != null)
                {
                    Log(nameof(OnAutoHold), callToHold);
                    // Auto-holding conference leg 2 while leg 1 exists cancels the pending
                    // conference.
                    if (_callStore.ConferenceLeg1 != null && _callStore.ConferenceLeg2 == callToHold)
                    {
                        CancelConferenceHold();
                    }
                    if (_callStore.ConferenceLeg1 == callToHold) //Conference Leg1 Can keep one leg and create conference leg2 to make the conference call
                    {
                        CancelConferenceHold();
                    }
                    // Transfer leg 1 always cancels the transfer; transfer leg 2 cancels it only
                    // while connected.
                    if (_callStore.TransferLeg1 == callToHold || (_callStore.TransferLeg2 == callToHold && callToHold.CallState == CallUiStates.InCall))
                    {
                        CancelTransferHold();
                    }

                    // A call still being placed, or already auto-held, is released instead of
                    // held. The state is read after the cancels above.
                    if (callToHold.CallState == CallUiStates.OutgoingCallHold || callToHold.CallState == CallUiStates.AutoHold)
                    {
                        SystemReleaseCall(callToHold, reason);
                    }
                    else if (callToHold.CallState == CallUiStates.InCall)
                    {
                        // An in-call 3-way conference leg is released, as is an in-call transfer
                        // leg 2 while transfer leg 1 exists. Other in-call calls are put on hold.
                        if (callToHold.Is3WayConference ||
                            (_callStore.TransferLeg1 != null && _callStore.TransferLeg2 == callToHold)) // IM2041_TransferXferScenario_WhenCallingWrongNumber
                        {
                            SystemReleaseCall(callToHold, reason);
                        }
                        else
                        {
                            // `HoldCall` returns a model. The store then decides which call to
                            // remove from the collapsed area, and only that call is marked
                            // inactive and announced.
                            var deactivateCallModel = HoldCall(callToHold, false, InvokeSource.CallManager);
                            if (deactivateCallModel != null)
                            {
                                var deactivateCallModel2 = _callStore.DeactivateCallFromCollapsedArea(deactivateCallModel);
                                if (deactivateCallModel2 != null)
                                {
                                    deactivateCallModel2.IsActiveOnUi = false;
                                    CallUpdate?.Invoke(deactivateCallModel2);
                                }
                            }
                        }
                    }
                    // The info log is written for every non-null call, whether it was released,
                    // held or left unchanged.
                    _logService.Info("PBX, action=AutoHold, ucID=" + callToHold.UcId);
                    Log(nameof(OnAutoHold), callToHold);
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"CallManager method={nameof(OnAutoHold)} ucId={callToHold?.UcId}");
            }
        }

        #endregion Private Handlers
    }
}
