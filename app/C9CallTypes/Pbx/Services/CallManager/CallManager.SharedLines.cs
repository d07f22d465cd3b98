/*
 * Handles call teardown and the SIP notifications that keep shared-line calls in step with the
 * call store. The update, active, held and ended handlers find the call model by call id, remote
 * tag, or global call id plus local number. The active and held handlers create a model when none
 * matches, then refresh its per-instance records (tags, hold and privacy flags) through
 * AddUpdateInstance and UpdateInstanceHold before raising CallUpdate. OnSharedLineEnded drops the
 * ended instance from each matching call and may pass the call to CallEnded, which clears transfer
 * and conference state, stops sounds, raises EndCall and writes call history. Each notification
 * handler catches and logs its own exceptions, so a failing notice never reaches its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Events;
using Prism.Events;
using Extension = C9CallTypes.Pbx.Services.ExtensionServices.Extension;
using DrameNix.Common.Components.Notifications;

namespace C9CallTypes.Pbx.Services.CallManager
{
    public partial class CallManager : ICallManager
    {
        /// <summary>
        ///     Ends the call and notifies the ViewModel of the end to remove the item from the
        ///     observable
        /// </summary>
        private ICallModel CallEnded(ICallModel callModel, Boolean shouldRemoveFromActiveCall = true)
        {
            Log("CallEnded", callModel);

            // Privacy is reset only for the call the UI shows as active; other calls keep their
            // flag.
            if (callModel.IsActiveOnUi)
            {
                callModel.IsPrivacyOn = false;
            }

            if (callModel.IsTransferLeg1Completing)
            {
                _notificationService.Publish("Transfer Complete.", NotificationLevel.Success);
            }

            // Any stop reason other than TransferSuccess cancels the transfer hold, and that
            // includes FarEnded; the FarEnded branch differs only by its warning log. A successful
            // transfer leaves the hold in place.
            if (_callStore.TransferLeg2 == callModel
                && _callStore.TransferLeg1 != null) //I.e. this is a transfer call.
            {
                if (callModel.CallStopReasons == CallStopReasons.FarEnded)
                {
                    CancelTransferHold();
                    _logService.Warn("Call Ended - Leg2.CallStopReasons == CallStopReasons.FarEnded");
                }
                else if (_callStore.TransferLeg2?.CallStopReasons != CallStopReasons.TransferSuccess)
                {
                    CancelTransferHold();
                }
            }

            // Ending the first leg clears both transfer slots, so no later call is treated as a
            // transfer leg.
            if (_callStore.TransferLeg1 == callModel)
            {
                _callStore.TransferLeg1 = null;
                _callStore.TransferLeg2 = null;
            }

            // When the second leg ends as part of a join, the conference hold is kept; otherwise
            // it is cancelled.
            if (_callStore.ConferenceLeg2 == callModel
                && !callModel.IsInJoinConference
                && _callStore.ConferenceLeg1 != null) //I.e. this is a conference call.
            {
                CancelConferenceHold();
            }

            if (_callStore.ConferenceLeg1 == callModel)
            {
                _callStore.ClearConference();
            }

            StopTone(callModel);

            if (callModel.CallFailedStatus == 486)
            {
                StopTone(callModel);
            }

            // The notification sound is keyed by call id, so only this call's sound stops.
            _soundPlayer.StopNotification(callModel.CallId);

            callModel.IsActiveOnUi = false;

            // Passing false keeps the call in the active set while the rest of the teardown still
            // runs.
            if (shouldRemoveFromActiveCall)
            {
                _callStore.RemoveActiveCall(callModel);
            }

            // IsEnded is set before EndCall fires, so subscribers see the final state, and
            // OnSharedLineEnded skips calls already marked this way.
            callModel.IsEnded = true;

            EndCall?.Invoke(callModel);

            // A Failed stop with status 486 is recorded as MissedCall, a Failed stop with any
            // other status (for example 404) as FailedCall, and every other stop reason, FarEnded
            // included, as Connected.
            var callState = callModel.CallStopReasons == CallStopReasons.Failed
                ? callModel.CallFailedStatus == 486
                    ? CallHistoryStates.MissedCall
                    : CallHistoryStates.FailedCall
                : CallHistoryStates.Connected;
            // The end time comes from the same clock the handlers below use for CallStartTime.
            _callHistory.EndCall(callModel.ToCallHistory(callState, true, _refreshLoginService.GetDateTimeNow()));

            Log("CallEnded", callModel);

            return callModel;
        }

        private void OnTransferFailed(ISipCallInfo sipCallInfo)
        {
            // Only logs and reports the SIP status; no call model or store state changes here.
            _logService.Error($"{TransferFailedMessage} Error {sipCallInfo.Status}");
            Error($"{TransferFailedMessage} Error {sipCallInfo.Status}", false, "");
        }

        internal void OnProcessUpdateCall(ISipCallUpdateInfo updateInfo) //UpdateCall
        {
            try
            {
                // An empty call id or an unknown call makes the update a silent no-op.
                var callModel = !string.IsNullOrEmpty(updateInfo.CallId)
                    ? _callStore.GetCallModelFromCallId(updateInfo.CallId)
                    : null;

                if (callModel == null)
                {
                    return;
                }

                Log("OnProcessUpdateCall", callModel);

                // The remote party id also drives the conference and barged flags before
                // subscribers are told through CallUpdate.
                SetContactInfo(callModel, updateInfo.RemotePartyNumber, updateInfo.RemotePartyId);
                SetConferenceAndBargedState(updateInfo.RemotePartyId, callModel);
                CallUpdate?.Invoke(callModel);

                Log("OnProcessUpdateCall", callModel);
            }
            catch (Exception exception)
            {
                // A null updateInfo throws on first access and lands here, which is why the
                // message reads the id null-conditionally.
                _logService.Error(exception,
                    $"CallManager method=OnProcessUpdateCall ucId={updateInfo?.CallId}");
            }
        }

        internal void OnSharedLineActive(ISipCallNotifyInfo callNotifyInfo) //SharedLineActive
        {
            try
            {
                if (callNotifyInfo == null)
                {
                    return;
                }

                // Looks up by remote tag first, then by global call id joined to the local number;
                // for example, global id "abc" and number "201" give the key "abc201".
                var callModel = _callStore.GetCallModelFromRemoteTag(callNotifyInfo.RemoteTag) ??
                                _callStore.GetCallModelFromGlobalCallId(callNotifyInfo.GlobalCallId +
                                                                        callNotifyInfo.LocalIdentity.Number);

                // Clears the hold flag of the reporting instance before isSingleHeld is read, so
                // that instance no longer counts as held. isSingleHeld is true if any instance is
                // still held, and null when no call was found.
                UpdateInstanceHold(callModel, callNotifyInfo.CallInstanceId);
                var isSingleHeld = callModel?.ExtendedSipInstances.OrderBy(esi => esi.CallInstanceId).Any(esi => esi.IsHeld);

                // A conference-named notice is ignored unless it matches an existing call and
                // carries a blank ConferenceDisplay.
                if (string.Equals(callNotifyInfo.RemoteIdentity.DisplayText, ConferenceText))
                {
                    if (callModel == null || !string.IsNullOrWhiteSpace(callNotifyInfo.ConferenceDisplay))
                    {
                        return;
                    }
                }

                // Prefers a registered line for ToExtension and otherwise builds the extension
                // from the local identity number.
                var extension =
                    _lineManager.GetRegisteredExtensionFromNumber(callNotifyInfo.ToExtension) ??
                    Extension.GetExtension(callNotifyInfo?.LocalIdentity?.Number, _extensionsService,
                        _lineAttributeService);
                // An unknown active call gets a fresh model flagged IsSharedLineGenerated, with
                // CallId reused as UcId, and is added to the store's Calls.
                if (callModel == null)
                {
                    callModel = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this,
                        _audioDeviceManager,
                        _recordingRotationDelay, _extensionInfoCacheService, _logService)
                                {
                                    DialogId = callNotifyInfo.Id,
                                    CallId = callNotifyInfo.CallId,
                                    UcId = callNotifyInfo.CallId,
                                    GlobalCallId = callNotifyInfo.GlobalCallId,
                                    CallStartTime = _refreshLoginService.GetDateTimeNow(),
                                    CallExtension = extension as Extension,
                                    IsSharedLineGenerated = true,
                                    Volume = extension.Volume
                                };
                    _callStore.Calls.Add(callModel);
                }

                Log("OnSharedLineActive", callModel);

                _eventAggregator.GetEvent<DialToneCloseBalloon>().Publish(callModel.CallId);
                // AddUpdateInstance copies IsHeld from the notice; the UpdateInstanceHold call
                // after it forces this instance back to unheld.
                AddUpdateInstance(callModel, callNotifyInfo);
                UpdateInstanceHold(callModel, callNotifyInfo.CallInstanceId);

                // Held or InQueue become Active only when no instance is held; Connecting and None
                // always do. For example, with two instances where one is still held, a Held call
                // stays Held. A newly created call gives a null isSingleHeld, which counts as not
                // held.
                if ((isSingleHeld != true && callModel.CallState == CallUiStates.Held) ||
                    (isSingleHeld != true && callModel.CallState == CallUiStates.InQueue) ||
                    callModel.CallState == CallUiStates.Connecting ||
                    callModel.CallState == CallUiStates.None)
                {
                    if (callModel.CallState == CallUiStates.Held || callModel.CallState == CallUiStates.InQueue)
                    {
                        _logService.Kpi("On Hold C2C call resumed from far end");
                    }

                    callModel.IsActiveOnUi = false;
                    _callStore.RemoveActiveCall(callModel);
                    callModel.CallState = CallUiStates.Active;
                }

                /*
                 *When we update the sip instance data in a shared line scenario, the mute for the call instance
                 *is determined not by the call but if all instances for the call are muted or not.  this is an attempt 
                 *at now updating either then entire call model mute (indicating only 1 instance in the call so the 
                 *call mute is accurate.  Or we take whether or not all lines in a multi-instance call are muted.
                 */
                var callModelSipInstances = callModel.ExtendedSipInstances.ToList();


                // A call shown active on the UI reads privacy from the SIP service. Otherwise the
                // call is private only when every instance is, and the list here holds at least
                // the instance just added or matched.
                callModel.IsPrivacyOn = callModel.IsActiveOnUi                     
                    ? _sipService.GetPrivacy(false)
                    : callModelSipInstances.All(e => e.IsPrivacyOn);

                // Contact and conference details are refreshed only when the notice carries an
                // Orientation.
                if (!string.IsNullOrEmpty(callNotifyInfo.Orientation))
                {
                    SetContactInfo(callModel, callNotifyInfo.RemoteIdentity.Number, callNotifyInfo.RemoteIdentity.DisplayText);
                    SetConferenceAndBargedState(callNotifyInfo.RemoteIdentity.DisplayText, callModel);
                }


                // A private call raises CallUpdate only if one of its instances has this notice's
                // instance id; a private call with no such instance changes silently.
                if (!callModel.IsPrivacyOn || !string.IsNullOrEmpty(callModelSipInstances.FirstOrDefault(
                    x => x.CallInstanceId == callNotifyInfo.CallInstanceId)?.CallInstanceId))
                {
                    CallUpdate?.Invoke(callModel);
                }

                Log("OnSharedLineActive", callModel);
            }
            catch (Exception exception)
            {
                _logService.Error(exception,
                    $"CallManager method=OnSharedLineActive ucId={callNotifyInfo?.CallId}");
            }
        }

        internal void OnSharedLineHeld(ISipCallNotifyInfo callNotifyInfo) //Shared Line Held
        {
            try
            {
                if (callNotifyInfo == null)
                {
                    return;
                }

                var extension = _lineManager.GetRegisteredExtensionFromNumber(callNotifyInfo.ToExtension);
                // The lookup order is the reverse of the active handler: global id plus local
                // number first, then remote tag.
                var callModel = _callStore.GetCallModelFromGlobalCallId(callNotifyInfo.GlobalCallId +
                                                                        callNotifyInfo.LocalIdentity.Number) ??
                                _callStore.GetCallModelFromRemoteTag(callNotifyInfo.RemoteTag);

                if (extension == null)
                {
                    extension = Extension.GetExtension(callNotifyInfo?.LocalIdentity?.Number, _extensionsService,
                        _lineAttributeService);
                }

                // The instance hold is recorded before the early returns, so even an ignored
                // notice marks its instance held.
                UpdateInstanceHold(callModel, callNotifyInfo.CallInstanceId, true);
                if (callModel != null)
                {
                    callModel.RemoteLocked = callNotifyInfo.RemoteLocked;
                }

                // A call the UI shows as active, or one in queue, keeps its state; only the
                // instance hold and RemoteLocked are updated.
                if (callModel != null && (callModel.IsActiveOnUi || callModel.CallState == CallUiStates.InQueue))
                {
                    return;
                }

                // Held notices for an unknown conference are dropped without creating a model.
                if (callModel == null && string.Equals(callNotifyInfo.RemoteIdentity.DisplayText, ConferenceText))
                {
                    return;
                }

                // Unlike the active handler, a model created here is not flagged
                // IsSharedLineGenerated.
                if (callModel == null)
                {
                    callModel = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this,
                        _audioDeviceManager,
                        _recordingRotationDelay, _extensionInfoCacheService, _logService)
                                {
                                    DialogId = callNotifyInfo.Id,
                                    CallId = callNotifyInfo.CallId,
                                    UcId = callNotifyInfo.CallId,
                                    GlobalCallId = callNotifyInfo.GlobalCallId,
                                    CallStartTime = _refreshLoginService.GetDateTimeNow(),
                                    CallExtension = extension as Extension,
                                    Volume = extension.Volume
                                };
                    _callStore.Calls.Add(callModel);
                }

                Log("OnSharedLineHeld", callModel);

                AddUpdateInstance(callModel, callNotifyInfo);
                // Forces the instance to held after AddUpdateInstance has copied the notice's
                // IsHeld.
                UpdateInstanceHold(callModel, callNotifyInfo.CallInstanceId, true);


                // The call is private only when all of its instances are; it then leaves the
                // active set and is shown as Held.
                callModel.IsPrivacyOn = callModel.ExtendedSipInstances.All(e => e.IsPrivacyOn);
                callModel.IsActiveOnUi = false;
                _callStore.RemoveActiveCall(callModel);
                callModel.CallState = CallUiStates.Held;
                SetContactInfo(callModel, callNotifyInfo.RemoteIdentity.Number, callNotifyInfo.RemoteIdentity.DisplayText);
                SetConferenceAndBargedState(callNotifyInfo.RemoteIdentity.DisplayText, callModel);
                CallUpdate?.Invoke(callModel);

                Log("OnSharedLineHeld", callModel);
            }
            catch (Exception exception)
            {
                _logService.Error(exception,
                    $"CallManager method=OnSharedLineHeld ucId={callNotifyInfo?.CallId}");
            }
        }

        private void UpdateInstanceHold(ICallModel callModel, String instanceId, Boolean isHeld = false)
        {
            // Instance hold tracking applies only to the DORBEDEX provider and needs both a call
            // and an instance id; otherwise nothing changes.
            if (_sipConfigSettings.PbxProvider != PbxProviders.C9 || callModel == null || instanceId == null)
            {
                return;
            }
            
            // Label for the log lines below, made of the call's extension and connected number.
            var line = (callModel.Extension + "->" + callModel.ConnectedNumber);
                
            Log("UpdateInstanceHold", callModel);

            // instance already exists in call control
            var extendedCallModelSipInstance =
                callModel.ExtendedSipInstances?.FirstOrDefault(cmi => instanceId.Equals(cmi.CallInstanceId));
            // Only an existing instance is changed, matched by exact, case-sensitive string
            // equality. An unknown id is logged and never added; AddUpdateInstance is what creates
            // instances.
            if (extendedCallModelSipInstance != null)
            {
                extendedCallModelSipInstance.IsHeld = isHeld;

                _logService.Info(
                    $"{line} instanceId {instanceId} of {callModel.ExtendedSipInstances?.Count()} marked {(isHeld ? "held" : "unheld")}");
            }
            else
            {
                _logService.Info(
                    $"{line} instanceId {instanceId} of {callModel.ExtendedSipInstances?.Count()} NOT found to marked {(isHeld ? "held" : "unheld")}");
            }

            Log("UpdateInstanceHold", callModel);
        }

        /// <summary>
        ///     This will determine if we should add a call instance if we are in a shared line scenario.
        /// </summary>
        private void AddUpdateInstance(ICallModel callModel, ISipCallNotifyInfo callNotifyInfo)
        {
            Log("AddUpdateInstance", callModel);
            // instance already exists
            var matchingInstance = callModel.ExtendedSipInstances.FirstOrDefault(esi => esi.RemoteTag.IsSameRemoteTag(callNotifyInfo.RemoteTag));
            if (matchingInstance == null)
            {
                // Privacy is on unless Lock is exactly "unlocked", so a null or any other value
                // marks the instance private.
                var extendedSipInstance = new ExtendedSipInstance
                                          {
                                              RemoteTag = callNotifyInfo.RemoteTag,
                                              LocalTag = callNotifyInfo.LocalTag,
                                              CallInstanceId = callNotifyInfo.CallInstanceId,
                                              IsPrivacyOn = !string.Equals(callNotifyInfo.Lock, "unlocked"),
                                              IsHeld = callNotifyInfo.IsHeld
                                          };
                // Append yields a new sequence, so the result must be assigned back for the
                // instance to be kept.
                callModel.ExtendedSipInstances = callModel.ExtendedSipInstances.Append(extendedSipInstance);
            }
            else
            {
                // An empty instance id in the notice keeps the instance id already stored.
                if (!string.IsNullOrEmpty(callNotifyInfo.CallInstanceId))
                {
                    matchingInstance.CallInstanceId = callNotifyInfo.CallInstanceId;
                }

                matchingInstance.RemoteTag = callNotifyInfo.RemoteTag;
                matchingInstance.LocalTag = callNotifyInfo.LocalTag;
                matchingInstance.IsPrivacyOn = !string.Equals(callNotifyInfo.Lock, "unlocked");
                matchingInstance.IsHeld = callNotifyInfo.IsHeld;
            }

            // RemoteLocked is copied to the call whether the instance was added or updated.
            callModel.RemoteLocked = callNotifyInfo.RemoteLocked;
        }

        internal void OnSharedLineEnded(ISipCallNotifyInfo callNotifyInfo, ISipCallNotifyInfo replacesWithInfo) //Shared Line Ended
        {
            try
            {
                // Every stored call is checked, since the ended remote tag can belong to any of
                // them.
                foreach (var callMode in _callStore.Calls)
                {
                    var extStemp = callMode.ExtendedSipInstances.ToList();
                    // Removes the last matching instance from a copy of the list, then assigns the
                    // copy back to the call.
                    var extendedSipInstance = extStemp.LastOrDefault(esi => esi.RemoteTag.IsSameRemoteTag(callNotifyInfo.RemoteTag));

                    if (callMode.IsEnded || extendedSipInstance == null)
                    {
                        continue;
                    }

                    Log("OnSharedLineEnded", callMode);

                    extStemp.Remove(extendedSipInstance);
                    callMode.ExtendedSipInstances = extStemp;

                    // Remaining instances keep the call alive only when large conferences are
                    // enabled, or when the call is a far-end conference or barged call that is not
                    // a three-way conference. Otherwise, for example a plain call losing one of
                    // two instances, the call falls through to the end check.
                    if (extStemp.Any())
                    {
                        if (LargeConferenceEnabled ||
                            ((callMode.IsFarendConference ||
                              callMode.IsBarged) &&
                             !callMode.Is3WayConference))
                        {
                            CallUpdate?.Invoke(callMode);
                            Log("OnSharedLineEnded", callMode);
                            continue;
                        }
                    }

                    // A call the UI shows as active is left alone here; any other call goes
                    // through the full CallEnded teardown.
                    if (!callMode.IsActiveOnUi)
                    {
                        CallEnded(callMode);
                    }

                    Log("OnSharedLineEnded", callMode);
                }
            }
            catch (Exception exception)
            {
                // The replacing notice's id is logged as ucId and the ended notice's id as
                // oldUcId.
                _logService.Error(exception,
                    $"CallManager method=OnSharedLineEnded ucId={replacesWithInfo?.CallId} oldUcId={callNotifyInfo?.CallId}");
            }
        }
    }
}
