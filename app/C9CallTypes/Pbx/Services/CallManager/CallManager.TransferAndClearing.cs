namespace C9CallTypes.Pbx.Services.CallManager;

using Prism.Events;
using System;
using System.Linq;
using System.Windows;
using System.Threading;

using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.SipServices;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.DialPadState.CallConnections;

using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;

using System.Diagnostics.CodeAnalysis;

public partial class CallManager : ICallManager
{
    /// <summary>
    /// This is when the user confirms they want to complete the transfer
    /// In this context, the user must?have 3 calls up
    ///
    /// For managing transfer state, I am using : CallIsPresented(true) which is called from
    /// PresentCall(event) that is firing from within sipClient_EventAlert (NEW_CALL) - which means a call has come in, or has
    /// been transferred to me.No Colored icon ( == called from event status.NEW_CALL)
    ///
    /// It is also managed by sipService.FailedAttendedTransfer,
    /// And by AttendedTransferStart - CallConnected event (3)
    /// </summary>
    public bool CompleteTransfer(ICallModel callModel)
    {
        // Returns false without changing any state when the model cannot complete against the two
        // stored transfer legs, so a refused request leaves the call untouched.
        if (!callModel.CanCompleteTransfer(_callStore.TransferLeg1, _callStore.TransferLeg2))
        {
            return false;
        }

        // Set before any SIP call so that the CallStopped and CallCleared handling that follows
        // sees this reason and logs "Attended Transfer Completed".
        callModel.CallStopReasons = CallStopReasons.CompleteTransferFarendAction;

        // A held leg is hung up first and then blind-transferred to its dialed number; otherwise
        // the legs are joined by an attended transfer.
        if ((callModel as ICallModel).CallState == CallUiStates.OnHold)
        {
            // CALL Is ON HOLD SO EXPECT CALLSTOPPED TO FOLLOW
            _sipService.HangUpCall(
                callModel.CallExtension.Line,
                callModel,
                callModel.ConnectionId,
                InvokeSource.Pbx,
                ReleaseReason.LocalHangUp);

            // A null translation aborts with false after the hang-up has already been sent, so the
            // held leg is released even though no transfer follows.
            string translatedNumber = TranslateDialedNumber(callModel.DialedNumber);

            if (translatedNumber == null)
            {
                return false;
            }

            // This is the cisco full transfer done before the other end has answered
            _sipService.BlindTransferCall(_callStore.TransferLeg1.CallExtension.Line, translatedNumber);

            // Only Cisco is notified of the finished transfer, using the first extended instance's
            // local tag, which may be null when there are none.
            if (_sipConfigSettings.PbxProvider == PbxProviders.Cisco)
            {
                _sipService.NotifyCiscoTransferDone(callModel.CallExtension.Number,
                                                        callModel.UniqueCallIdentifier,
                                                        callModel.ExtendedSipInstances.FirstOrDefault()?.LocalTag);
            }

            // Leg 1 is ended here; leg 2 is ended by the CallStopped that follows its hang-up.
            EndCall?.Invoke(_callStore.TransferLeg1);
        }
        else if (callModel.CallFailedStatus == 0)
        {
            // CallFailedStatus is 0 => SUCCESS - No call rejections etc.
            // DIFFERENT PBX BEHAVIOURS EXIST:

            // CISCO Behaviour:
            // ----------------
            // CISCO IS THE ONLY INSTANCE where the other end may never ANSWER, as this is executed before there is an
            // option for other end to answer by a Cisco PBX
            // CISCO CAN ALSO RETURN 200-OK FROM REFER MESSAGE

            if (_sipConfigSettings.PbxProvider == PbxProviders.Cisco)
            {
                // With no extended instances both tags passed on are null.
                IExtendedSipInstance firstExtendedInstance = callModel.ExtendedSipInstances.FirstOrDefault();
                // On Cisco the REFER goes out before the attended transfer and the done notice, in
                // that order.
                _sipService.ReferTransfer(callModel.CallId, firstExtendedInstance?.RemoteTag, firstExtendedInstance?.LocalTag);
                _sipService.AttendTransferCall(_callStore.TransferLeg1.CallExtension.Line, callModel.CallExtension.Line);
                _sipService.NotifyCiscoTransferDone(callModel.CallExtension.Number, callModel.CallId, firstExtendedInstance?.LocalTag);
            }
            else
            {
                // For normal T-one behaviour, PBX like Asterisk and MetaSwitch,
                // the other leg has already answered
                _sipService.AttendTransferCall(_callStore.TransferLeg1.CallExtension.Line, callModel.CallExtension.Line);
            }
        }

        // True is also returned when the call is neither on hold nor free of failures, even though
        // no transfer is sent then.
        return true;
    }

    /// <summary>
    /// A call has ended, maybe i hung up, maybe the phone did, but we came to a decision
    /// that we can move this call to the end call event.
    ///
    /// For managing transfer state, I am using CallCleared which identifies call models and access extended
    /// sip instance, where a transfer is initiated
    ///
    /// calls from sipService.EventCallCleared
    ///
    /// </summary>
    internal void CallCleared(string callId, string fromTag, string toTag)
    {
        // Any exception is logged with the call id and swallowed, so one bad event cannot stop
        // later call events.
        try
        {
            // Set when the stop record for the other conference leg has already been sent, so the
            // general stop record further down is skipped.
            bool isHandledByMedia = false;

            ICallModel callModel = _callStore.GetCallModelFromCallId(callId);

            // An already released call is ignored unless it is still in a 3-way conference, which
            // lets the conference teardown below run for it.
            if (callModel == null ||
                (callModel as ICallModel).CallState == CallUiStates.Released && !callModel.Is3WayConference)
            {
                return;
            }

            Log("CallCleared", callModel);

            _sipService.ReleaseOnCallCleared(callModel, false);

            // PBX manager selects the one that hung up
            // by checking it's remote instance tag (to tag)
            var remoteTag = callModel.CallStopReasons == CallStopReasons.LocalHangup
                            || callModel.CallStopReasons == CallStopReasons.CompleteTransferLocalAction
                                ? fromTag
                                : toTag;
            // After a local hang-up or local transfer the leg that left is found by the from tag;
            // in every other case by the to tag.
            var rmTag = callModel.ExtendedSipInstances.FirstOrDefault(esi => esi.RemoteTag.IsSameRemoteTag(remoteTag));
            if (rmTag != null)
            {
                // Only the one matching instance is removed; the rest decide below whether a
                // barged or shared line stays visible.
                callModel.ExtendedSipInstances = callModel.ExtendedSipInstances.Delete(rmTag).ToList();
            }

            // All three reasons count as a far-end end of an on-hold call for the KPI.
            if (callModel.CallStopReasons == CallStopReasons.CiscoFullTransfered
                || (callModel.CallStopReasons == CallStopReasons.TransferHangup && _callStore.TransferLeg2 == null)
                || callModel.CallStopReasons == CallStopReasons.EndpointHangup)
            {
                _logService.Kpi("On Hold C2C call ended from far end");
            }

            if (callModel.CallStopReasons == CallStopReasons.CompleteTransferFarendAction)
            {
                _logService.Kpi("Attended Transfer Completed");
            }

            // A call still NotCompleted when cleared is treated as an invalid number, which also
            // drives the conference branch below.
            if (callModel.CallStopReasons == CallStopReasons.NotCompleted)
            {
                callModel.CallStopReasons = CallStopReasons.InvalidNumberDialled;
            }

            // ------------- Conferencing Scneanrio Handling ---------------
            if (callModel.Is4WayConference)
            {
                // A 4-way conference only drops its flag here; the call then falls through to the
                // normal clearing path.
                callModel.Is4WayConference = false;
            }
            else if (callModel.Is3WayConference)
            {
                // The second leg failed, so the surviving leg becomes the single active call on
                // the UI in place of this one.
                if (callModel.CallStopReasons == CallStopReasons.InvalidNumberDialled)
                {
                    //leg2 Releases after a few seconds
                    callModel.OtherConferenceCall.Is3WayConference = false;
                    callModel.OtherConferenceCall.CallState = CallUiStates.OnCall;
                    callModel.OtherConferenceCall.IsActiveOnUi = true;
                    _callStore.ReplaceActive(callModel.OtherConferenceCall, callModel);

                    (callModel.OtherConferenceCall as IPbxItemBase).IsPrivacyOn = _sipService.GetPrivacy(false);

                    // When Confcall is switched for leg1, both UcId and CallExtension for leg2-Conf are not the same as callModel
                    // used in _callstore.ReplaceActive   Both Call model needs to be updated to maintain show privacy state correctly across line change
                    // Because the callStore can no longer be treated as a sorted Array, to use UCID as index
                    if (callModel.CallExtension.Line == callModel.ConferenceCallLine)
                    {
                        // When this model owned the conference line the survivor takes over its
                        // line, start time and id, so the UI and privacy state stay tied to that
                        // line.
                        callModel.OtherConferenceCall.CallExtension.Line = callModel.ConferenceCallLine;
                        callModel.OtherConferenceCall.CallStartTime = callModel.CallStartTime;
                        callModel.OtherConferenceCall.Ts = callModel.Ts;
                        callModel.OtherConferenceCall.UcId = callModel.CallId;
                    }

                    // explicitly calling CallUpdate here to refresh UI
                    CallUpdate?.Invoke(callModel.OtherConferenceCall);

                    // dont want this to run into 4 way exception block
                    callModel.Is3WayConference = false;
                    // The flag is cleared first so the CallEnded below does not treat this model
                    // as a conference; then recording moves from this leg to the survivor.
                    _pbxRecordingService.SendStopActivityRecord(callModel);

                    // A start record is sent only when the survivor is not already recording, to
                    // avoid a duplicate start.
                    if (!callModel.OtherConferenceCall.CallRecordingActive)
                    {
                        // Record new Conf-Leg2 details to RPC
                        _pbxRecordingService.SendStartActivityRecord(callModel.OtherConferenceCall);
                    }

                    // Nudge End Ride Along Call
                    CallEnded(callModel, true);

                    // End the Conference
                    _callStore.End3WayConference(callModel, callModel.OtherConferenceCall);

                    // Returns early so the transfer, recording and missed-call steps below are not
                    // run a second time for this leg.
                    Log("CallCleared", callModel);
                    return;
                }
                else if (callModel.CallStopReasons == CallStopReasons.LocalHangup)
                {
                    // On a local hang-up the stop record goes for the other leg, and the flag
                    // stops a second one going for this call.
                    _pbxRecordingService.SendStopActivityRecord(callModel.OtherConferenceCall);
                    isHandledByMedia = true; //OtherModel sent directly above, don't send twice.
                }

                // END THE CONFERENCE FOR LEG2 - 
                // IT HAS BEEN DESTROYED/DISCONNECTED AS LEG2-CONF WAS NOT ANSWERED
                if (callModel.OtherConferenceCall != null)
                {
                    // Nudge the End Ride Along call
                    CallEnded(callModel.OtherConferenceCall, true);
                }

                // Runs even when the other conference call is null.
                _callStore.End3WayConference(callModel, callModel.OtherConferenceCall);
            }

            // if this is the last call - and we are transferring to resume the call - Release
            // And inform sipclient about the update
            if (_callStore.CiscoTransferLeg2PlaceHolder?.CallState == CallUiStates.TransferOnHold
                && callModel == _callStore.TransferLeg1)
            {
                // Only when the Cisco leg 2 placeholder is held for transfer and leg 1 has now
                // cleared, Cisco is told the transfer is done with the placeholder's ids.
                _callStore.StopTransferHoldTimer();

                _sipService.NotifyCiscoTransferDone(callModel.CallExtension.Number,
                                                        _callStore.CiscoTransferLeg2PlaceHolder.CallId,
                                                        _callStore.CiscoTransferLeg2PlaceHolder.ExtendedSipInstances.FirstOrDefault()?.LocalTag);
            }

            // Both legs must still exist; the hold timer is stopped whichever leg cleared.
            if (_callStore.TransferLeg1 != null && _callStore.TransferLeg2 != null)
            {
                _callStore.StopTransferHoldTimer();

                // IF Call model is leg1 transfer, and leg1 hung up BEFORE ANSWER
                if (callModel == _callStore.TransferLeg1
                    && _callStore.TransferLeg1.CallStopReasons == CallStopReasons.TransferHangup
                    && _callStore.TransferLeg2.CallStopReasons == CallStopReasons.CompleteTransferFarendAction)
                {
                    // We already have answer, we can release the transfer.
                    _callStore.TransferLeg1.IsTransferLeg1Completing = true;

                    // Leg 2 already answered, so leg 1 hanging up finishes the transfer and leg 2
                    // is released and ended with it.
                    _sipService.ReleaseOnCallCleared(_callStore.TransferLeg2, false);
                    CallEnded(_callStore.TransferLeg2, true);
                }
                else if (callModel == _callStore.TransferLeg1
                        && _callStore.TransferLeg1.CallStopReasons == CallStopReasons.TransferHangup
                        && _callStore.TransferLeg2.CallStopReasons == CallStopReasons.NotCompleted
                            || callModel == _callStore.TransferLeg2
                                && _callStore.TransferLeg1.CallStopReasons == CallStopReasons.TransferHangup
                                && _callStore.TransferLeg2.CallStopReasons == CallStopReasons.InvalidNumberDialled)
                {
                    // Covers leg 1 hanging up before leg 2 answered, and leg 2 failing as an
                    // invalid number; either way the held transfer is cancelled.
                    CancelTransferHold();
                }
            }

            // SEND CALL RECORDING STOP RECORD FOR LEG1
            if (callModel.CallState != CallUiStates.ProvidingResources &&
                    callModel.CallState != CallUiStates.OnHold &&
                    callModel.CallStopReasons != CallStopReasons.TransferHangup &&
                    callModel.CallStopReasons != CallStopReasons.EndpointHangup &&
                    callModel.CallStopReasons != CallStopReasons.CompleteTransferLocalAction &&
                    callModel.CallStopReasons != CallStopReasons.CiscoFullTransfered && // -- Attended Wait for other end answer situation
                    !isHandledByMedia)
            {
                // No stop record is sent for calls still setting up, on hold, or ended by a
                // transfer or far-end hang-up, nor when the other leg's record was already sent
                // above.
                _pbxRecordingService.SendStopActivityRecord(callModel);
            }

            // When set, the call stays listed as a shared or barged line and is not moved to ended
            // calls.
            bool isSharedLineUpdated = false;

            if (callModel.IsBarged ||
                callModel.IsFarendConference)
            {
                // A barged or far-end conference call with other instances still present stays
                // visible, unless its resources were handed over or it was disconnected locally.
                if (callModel.ExtendedSipInstances.Any() && //IsBarged...
                    callModel.CallState != CallUiStates.ProvidedResource &&
                    callModel.CallState != CallUiStates.OnCallDisconnectedLocal)
                {
                    // Check whether it is a shared line on hold scenario
                    bool isHold = _sipConfigSettings.PbxProvider == PbxProviders.Cisco
                                    && callModel.ExtendedSipInstances.Any(esi => esi.IsHeld);

                    // Privacy shows as on only when every remaining instance has it on; with no
                    // instances All would be true, but the Any check above rules that out.
                    bool isPrivateEnabled = callModel.ExtendedSipInstances.All(e => e.IsPrivacyOn);
                    // Only a Cisco instance still held keeps the line shown as a held shared line;
                    // every other case shows it released.
                    callModel.CallState = isHold
                        ? CallUiStates.SharedLineOnHold
                        : CallUiStates.Released;

                    callModel.IsActiveOnUi = false;
                    _callStore.RemoveActiveCall(callModel);
                    (callModel as IPbxItemBase).IsPrivacyOn = isPrivateEnabled;

                    // update the call state for DialpadddStateManager. No need to restart
                    // CallEnded() call as there is no kpi logging there
                    CallUpdate?.Invoke(callModel);

                    // If participate in other single ride along, update as well
                    OnSharedLineUpdated?.Invoke(callModel);

                    isSharedLineUpdated = true;
                }
            }

            // Any call not kept as a shared line is moved to ended calls, including after a 3-way
            // teardown.
            if (!isSharedLineUpdated)
            {
                // the call is over so just move it.
                CallEnded(callModel, true);
            }

            // Only to confirm is active - because release each call?
            if (callModel.CallState == CallUiStates.OnCallDisconnectedLocal &&
                _callStore.ConferenceLeg2 != null)
            {
                // The remaining conference leg is refreshed after a local disconnect so the UI
                // shows it still active.
                CallUpdate?.Invoke(_callStore.ConferenceLeg2);
            }

            // A call never started by any action was never answered here, so it is logged as
            // missed.
            if (callModel.CallStartAction == CallStartAction.None)
            {
                // Lodge a missed call on the History
                _callHistory.LogCall(callModel.ToCallHistory(CallHistoryStates.MissedCall, true));

                CallMissed?.Invoke();
            }

            Log("CallCleared", callModel);
        }
        catch (Exception ex)
        {
            // Only the call id is logged, as the model may not have been found.
            _logService.Error(
                ex,
                "CallManager method=" + nameof(CallCleared) + " ucId=" + callId);
        }
    }

    /// <summary>
    /// Response from accepting a call update msg is 200,
    /// another instance has responded, so clear our call accordingly
    /// </summary>
    /// <param name="sipCallInfo"></param>
    private void OnCallCompletedElsewhere(ISipCallInfo sipCallInfo)
    {
        try
        {
            // Calls not in the store are ignored.
            ICallModel callModel = _callStore.GetCallModelFromCallId(sipCallInfo.CallId);
            if (callModel is null)
            {
                return;
            }

            Log("OnCallCompletedElsewhere", callModel);

            // Call accepted, stop any notification associated with this call
            _soundPlayer.StopNotification(callModel.CallId);

            // The ringing sound is stopped even for an already released call, but nothing else is
            // done for it.
            if ((callModel as ICallModel).CallState == CallUiStates.Released)
            {
                return;
            }

            // Update call state UI whic results in CallStopped
            callModel.CallStopReasons = CallStopReasons.MultiInstanceResponse;
            // The reason must be set before EndCall so the stop handling records the call as
            // answered elsewhere.
            callModel.IsActiveOnUi = false;
            _callStore.RemoveActiveCall(callModel);

            // Log call to the call History
            _callHistory.LogCall(callModel.ToCallHistory(CallHistoryStates.AnsweredElsewhere, true));

            // Nudge the End Ride Along Call
            EndCall?.Invoke(callModel);

            // Raised to refresh missed-call state, although the history entry is answered
            // elsewhere.
            CallMissed?.Invoke();
            Log("OnCallCompletedElsewhere", callModel);
        }
        catch (Exception ex)
        {
            // sipCallInfo may be null here, so the id is read with a null check.
            _logService.Error(
                ex,
                "CallManager method=" + nameof(OnCallCompletedElsewhere) + " ucId=" + sipCallInfo?.CallId);
        }
    }

    /// <summary>
    /// EventCallOutFailed: An outgoing call has failed. This method does not indicate an incoming call failure.
    /// </summary>
    /// <param name="callId"></param>
    /// <param name="status"></param>
    private void OnOutgoingFailed(string callId, int status)
    {
        try
        {
            ICallModel callModel = _callStore.GetCallModelFromCallId(callId);

            if (callModel == null)
            {
                return;
            }

            Log("OnOutgoingFailed", callModel);

            // A failed leg in either conference position cancels the conference hold; the KPI is
            // logged only for leg 2.
            if ((_callStore.ConferenceLeg1 == callModel)
                || (_callStore.ConferenceLeg2 == callModel))
            {
                if (_callStore.ConferenceLeg2 == callModel)
                {
                    _logService.Kpi(LargeConferenceEnabled
                                        ? "Large Conference Leg2 Invalid or Busy"
                                        : "3Way Conference Leg2 Invalid or Busy");
                }

                CancelConferenceHold();
            }

            if ((_callStore.TransferLeg1 == callModel)
                || (_callStore.TransferLeg2 == callModel))
            {
                // A completed transfer also arrives as an outgoing failure; only a real failure
                // cancels the transfer hold.
                if (callModel.CallStopReasons != CallStopReasons.CompleteTransferFarendAction)
                {
                    if (_callStore.TransferLeg2 == callModel)
                    {
                        _logService.Kpi("Transfer Leg2 Invalid or Busy");
                    }

                    CancelTransferHold();
                }
            }

            if (callModel.CallStopReasons == CallStopReasons.CompleteTransferFarendAction)
            {
                _logService.Kpi("Unattended Transfer Completed");
            }

            // Barge failures show their own message by status and then fall through to the common
            // rejection steps, except 481 and -1 which return.
            if (callModel.CallStartAction == CallStartAction.Barge)
            {
                if (status == 486)
                {
                    _logService.Error("Unable to barge." + $"Status : {status}");
                    Error("Unable to barge." + $"Status : {status}");
                }
                else if (status == 500)
                {
                    _logService.Error("Unable to barge." + $"Status : {status}");

                    Error("Unable to barge." + $"Status : {status}");
                }
                else if (status == 481)
                {
                    _logService.Error("Unable to Barge, call has been released.");

                    Error("Unable to Barge, call has been released.");
                    // EndCall is raised before the fields are set.
                    EndCall?.Invoke(callModel);

                    // DONT DO ANYTHING HERE, AS THE SET CALLSTOPPED - CALLED FROM ENDCALL WILL DO IT
                    callModel.CallStartAction = CallStartAction.None;
                    callModel.CallStopReasons = CallStopReasons.CallRejected;
                    callModel.CallFailedStatus = status;
                    // Both transfer legs are cleared, so later events cannot match this call as a
                    // transfer.
                    _callStore.TransferLeg1 = _callStore.TransferLeg2 = null;

                    Log("OnOutgoingFailed", callModel);
                    return;
                }
                else if (status == -2)
                {
                    _logService.Error("Participant of conference cannot add new parties to existing conference.");

                    Error("Participant of conference cannot add new parties to existing conference.");
                }
                else if (status == -3)
                {
                    _logService.Error("Unable to barge.");

                    Error("Unable to barge.");
                }
                else if (status == 47)
                {
                    _logService.Error("Resource unavaliable, check configuration.");

                    Error("Resource unavaliable, check configuration.");
                }
                else if (status == -1 && callModel.CallState == CallUiStates.Released) // Max Party max barging party reached
                {
                    Error("Max participants reached.");

                    // DONT DO ANYTHING HERE, AS THE SET CALLSTOPPED - CALLED FROM ENDCALL WILL DO IT
                    callModel.CallStartAction = CallStartAction.None;
                    callModel.CallStopReasons = CallStopReasons.CallRejected;
                    callModel.CallFailedStatus = status;

                    _sipService.ReleaseOnCallCleared(callModel, false);
                    _soundPlayer.StopNotification(callModel.CallId);
                    return;
                }
                else
                {
                    _logService.Error("Max participants reached.");

                    Error("Max participants reached.");

                    // Execute on main thread!
                    CallFailed?.Invoke(callModel, "Max Party");
                }
            }
            else
            {
                // Barge-whisper failures only show an error and return, leaving the call's state
                // as it is.
                if (callModel.CallStartAction == CallStartAction.BargeWhisper)
                {
                    if (status == 47)
                    {
                        _logService.Error("Resource unavaliable, check configuration.");
                        Error("Resource unavaliable, check configuration.");
                    }
                    else if (status == 581)
                    {
                        _logService.Error("Max participants reached.");
                        Error("Max participants reached.");
                    }
                    else if (status == -2)
                    {
                        _logService.Error("Participant of conference cannot add new parties to existing conference.");
                        Error("Participant of conference cannot add new parties to existing conference.");
                    }
                    else
                    {
                        _logService.Error("Max participants reached.");
                        Error("Max participants reached.");
                    }

                    return;
                }
                else if (status == 500 && callModel.CallStartAction != CallStartAction.Barge)
                {
                    _logService.Debug("Sip service internal 500 error reported");

                    // A 500 on a call already stopped for another reason is ignored; otherwise it
                    // goes on to the generic failure message.
                    if (callModel.CallStopReasons != CallStopReasons.NotCompleted)
                    {
                        // Already Stopped for a good reason
                        return;
                    }
                }
                else if (status == -1 && callModel.CallStartAction != CallStartAction.Barge) // Max Party Reached
                {
                    _logService.Debug("Sip service internal -1 error reported");

                    Error("Max participants reached.");

                    // Execute on main thread!
                    CallFailed?.Invoke(callModel, "Max Party");
                    return;
                }
                else if (status == -2 && callModel.CallStartAction != CallStartAction.Barge) // Bad to add during a confcall
                {
                    _logService.Debug("Sip service internal -2 error reported");

                    Error("Participant of conference cannot add new parties to existing conference.");

                    // Execute on main thread!
                    CallFailed?.Invoke(callModel, "Key not active");
                    return;
                }
                else if (status == -3 && callModel.CallStartAction != CallStartAction.Barge) // Barge Failed
                {
                    _logService.Debug("Sip service internal -3 error reported");

                    Error("Unable to barge.");

                    // Execute on main thread!
                    CallFailed?.Invoke(callModel, "Barge failed");
                    return;
                }
                else if (status == 47 && callModel.CallStartAction != CallStartAction.Barge) // Resource unaalable
                {
                    _logService.Debug("Resource unavaliable, check configuration.");

                    Error("Resource unavaliable, check configuration.");

                    // Execute on main thread!
                    CallFailed?.Invoke(callModel, "Resource Failure");
                    return;
                }
                else if (status == 481 && callModel.CallStartAction == CallStartAction.Intercom)
                {
                    _logService.Debug("Resource unavaliable, check configuration.");

                    Error("Resource unavaliable, check configuration.");
                    return;
                }

                // A call the user hung up is ended here before the failure message is shown.
                if (callModel.CallStopReasons == CallStopReasons.LocalHangup)
                {
                    EndCall?.Invoke(callModel);
                }

                if (status == 480)
                {
                    // 480 gets its own message; every other status uses the general failed-call
                    // text.
                    Error($"Temporarily not available. Error {status}", allowToast: false);
                }
                else
                {
                    Error($"{OutgoingCallFailedMessage} Error {status}", allowToast: false);
                }

                _logService.Error($"{OutgoingCallFailedMessage}, DialedNumber={callModel.DialedNumber}, " +
                    $"DialPlanName={_userPreferenceCacheService?.Pbx?.DialPlanInfo.dialPlanName}, StatusCode={status}");

                // Clear previous call ended or call failed UI notification.
                _callendedDelayTokenSource?.Cancel();
                _callendedDelayTokenSource?.Dispose();

                _callendedDelayTokenSource = new CancellationTokenSource();
            }

            // DONT DO ANYTHING HERE, AS THE SET CALLSTOPPED - CALLED FROM ENDCALL WILL DO IT
            callModel.CallStartAction = CallStartAction.None;
            // These fields are read by the CallStopped handling that EndCall triggers.
            callModel.CallStopReasons = CallStopReasons.CallRejected;
            callModel.CallFailedStatus = status;
            _callStore.TransferLeg1 = _callStore.TransferLeg2 = null;

            Log("OnOutgoingFailed", callModel);

            // NEED TO RELEASE THE CALL SENT ON HOLD
            if (callModel.CallState != CallUiStates.OnCall &&
                callModel.DeviceTarget == AudioDeviceTarget.LeftHandset && (_audioDeviceManager.LeftHandset?.IsUsed ?? false) ||
                (callModel.DeviceTarget == AudioDeviceTarget.RightHandset && (_audioDeviceManager.RightHandset?.IsUsed ?? false) ||
                callModel.DeviceTarget == AudioDeviceTarget.Headset && (_audioDeviceManager.Microphone?.IsUsed ?? false)))
            {
                // The call is released only when its target audio device is in use.
                _sipService.ReleaseOnCallCleared(callModel, true);
                _soundPlayer.StopNotification(callModel.CallId);
            }
        }
        catch (Exception ex)
        {
            _logService.Error(
                ex,
                "CallManager method=" + nameof(OnOutgoingFailed) + " ucId=" + callId);
        }
    }

    #region Transfer Helper methods

    private void OnFailedRefer()
    {
        Error("Unable to add participant, please try again.");
    }

    private void OnFailedDivert(int status, string ext)
    {
        Error($"Invalid number provisioned as divert target, please update. Divert to {ext} failed.");
    }

    #endregion
}
