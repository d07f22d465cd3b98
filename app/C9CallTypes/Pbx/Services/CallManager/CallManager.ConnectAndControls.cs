/*
 * Handles the call actions a user starts on a PBX call: resuming, muting, sending tones, placing
 * outbound calls, moving a call to another audio device and hanging up. Each public action checks
 * the call's state, updates the shared _callStore (the transfer and conference legs and the Calls
 * list), asks _sipService to act on the line, and then raises CallUpdate so listeners see the new
 * state. Outbound calls flow from ConnectToContact, which checks devices and picks an extension,
 * into ConnectToContactOnLine, which builds or reuses a call model and may attach it as the second
 * leg of a pending transfer or conference. GetAudioDeviceTarget is used on both the dial and
 * resume paths, so a second leg lands on the same device as its first leg.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;
using C9CallTypes.Pbx.ActivityRecord;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.LineManager;
using C9CallTypes.Pbx.Contracts.Services.DialPadService;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.ExtensionServices;
using C9Logging.Contracts;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrariRia.Dto;
using DrameNix.Common.Community;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using DrameNix.Contracts.Contacts;
using Exception = System.Exception;
using Extension = C9CallTypes.Pbx.Services.ExtensionServices.Extension;

namespace C9CallTypes.Pbx.Services.CallManager
{
    public partial class CallManager : ICallManager
    {
        /// <summary>
        /// Routes a resume request by the call's current UI state. States not listed in the switch,
        /// such as Active, are only logged and get the mute re-applied.
        /// </summary>
        public void ResumeCall(ICallModel callModel, InvokeSource invokeSource)
        {
            if (callModel == null)
            {
                return;
            }

            Log(nameof(ResumeCall), callModel);

            // Re-applies the call's stored mute flag and volume to its current device before
            // resuming. SetMute also raises CallUpdate, so listeners are notified even when no
            // switch case matches.
            SetMute(callModel, callModel.IsMuted);

            switch (callModel.CallState)
            {
                case CallUiStates.TransferHeld:
                    ResumeTransferHold(callModel, invokeSource);
                    break;
                case CallUiStates.ConferenceHeld:
                    ResumeConferenceHold(callModel, invokeSource);
                    break;
                case CallUiStates.SharedLine:
                    // The recording file counter is reset only when taking over a shared line, not
                    // on the other resume paths.
                    _pbxRecordingService.ResetFileCounter(callModel);
                    AcceptSharedLine(callModel, invokeSource);
                    break;
                case CallUiStates.Held:
                    ResumeHeldCall(callModel, invokeSource);
                    break;
            }

            Log(nameof(ResumeCall), callModel);
        }

        public void SendTone(ICallModel callModel, string tone)
        {
            // Tones go out only on a live, Active call; a held, ringing or ended call silently
            // ignores the request.
            if (callModel == null || callModel.IsEnded || callModel.CallState != CallUiStates.Active)
            {
                return;
            }

            Log(nameof(SendTone), callModel);
            _sipService.SendTone(callModel.CallExtension.Line, callModel.ConnectionId, tone);
        }

        public void DndToggled(bool on)
        {
            _soundPlayer.SetDialToneDoNotDisturb(on);
        }

        /// <summary>
        /// Returns true only when the flag actually changes. Only the extensions of calls in
        /// _callStore whose number matches are updated; the passed ExtensionInfo itself is left as
        /// it is.
        /// </summary>
        public bool UpdateButtonBoardFloat(ExtensionInfo extension, bool buttonBoardFloatEnabled)
        {

            if (extension.ButtonBoardFloatEnabled == buttonBoardFloatEnabled)
            {
                return false;
            }

            foreach (var callModel in _callStore.Calls.Where(c => c.CallExtension.Number == extension.Extension))
            {
                callModel.CallExtension.ButtonBoardFloatEnabled = buttonBoardFloatEnabled;
            }

            return true;
        }


        public void TryToggleMute(ICallModel callModel)
        {
            // Records a KPI when mute is pressed while an expanded active call and at least one
            // collapsed active call coexist. The KPI is logging only and does not change which
            // call is muted.
            if (_callStore.ExpandedActiveCall != null)
            {
                if (_callStore.CollapsedActiveCall1 != null || _callStore.CollapsedActiveCall2 != null)
                {
                    _logService.Kpi("Mute with Multiple active calls");
                }
            }

            Log(nameof(TryToggleMute), callModel);
            // The toggle is skipped when the call's state does not allow muting, so no CallUpdate
            // is raised in that case.
            if (callModel.CallState.CanMute())
            {
                SetMute(callModel, !callModel.IsMuted);
                CallUpdate?.Invoke(callModel);
            }
        }

        public void SetMute(ICallModel callModel, bool on)
        {
            if (callModel == null)
            {
                return;
            }

            Log(nameof(SetMute), callModel);
            // The mute is applied to the call's audio device, not to the line, and the playback
            // volume for that device is refreshed from the model at the same time.
            _sipService.SetMute(on, callModel.DeviceTarget);
            _sipService.UpdatePlaybackVolumeForDevice(callModel.DeviceTarget, callModel.Volume);
            callModel.IsMuted = on;

            // A three-way conference has two call models sharing one device, so the paired leg's
            // flag is kept in step. Otherwise the UI could show one leg muted and the other
            // unmuted.
            if (callModel.OtherConferenceCall != null)
            {
                callModel.OtherConferenceCall.IsMuted = on;
            }

            CallUpdate?.Invoke(callModel);
        }

        public void ConnectToContact(string connectToNumber, string farEndContactName, long contactId,
            PhoneNumberType phoneNumberType, PbxConnectType connectType, InvokeSource invokeSource, IExtension extensionToUse = null, ICallHistoryEntry redialFrom = null)
        {
            // The device is chosen once, up front, so the VDI availability check and the auto-hold
            // conference check both test the device the call will actually use.
            AudioDeviceTarget audioDeviceTarget = GetAudioDeviceTarget();
            if (_vdiModeService.VdiMode == VdiMode.ServerApp)
            {
                string inputDeviceGuid = null;
                    string outputDeviceGuid = null;
                    IAudioProfile audioProfile = _audioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile;
                    // Matches on the enum's name string. Any target other than Mic and the two
                    // handsets leaves both GUIDs null, so the check below always refuses the call
                    // in server-app VDI mode.
                    switch (audioDeviceTarget.ToString())
                    {
                        case nameof(AudioDeviceTarget.Mic):
                            inputDeviceGuid = audioProfile.SpeakerInputDeviceGuid;
                            outputDeviceGuid = audioProfile.SpeakerOutputDeviceGuid;
                            break;

                        case nameof(AudioDeviceTarget.LeftHandset):
                            inputDeviceGuid = audioProfile.HandsetInputDeviceGuid;
                            outputDeviceGuid = audioProfile.HandsetOutputDeviceGuid;
                            break;

                        case nameof(AudioDeviceTarget.RightHandset):
                            inputDeviceGuid = audioProfile.HandsetRightInputDeviceGuid;
                            outputDeviceGuid = audioProfile.HandsetRightOutputDeviceGuid;
                            break;
                    }
                    // Fails when either GUID is missing from the selected profile or is absent
                    // from the gateway's current input or output device lists. For example, a Mic
                    // call whose speaker output device was unplugged is refused here before any
                    // SIP work starts.
                    if (string.IsNullOrEmpty(inputDeviceGuid) || string.IsNullOrEmpty(outputDeviceGuid) ||
                        _gatewayService.GetInputAudioDevices().All(i => i.Guid != inputDeviceGuid) ||
                        _gatewayService.GetOutputAudioDevices().All(i => i.Guid != outputDeviceGuid))
                    {
                        _logService.Error("Cannot make the call: The selected audio device is not available.");
                        // The second argument is true only for a redial started from call history,
                        // and the button label identifies that history entry.
                        Error("The selected audio device is not available.", redialFrom != null && invokeSource == InvokeSource.CallHistory, redialFrom?.ButtonLabel);
                        return;
                    }
            }

            // Refuses a new call on a device that holds a local three-way conference when
            // auto-hold is on, because that conference cannot be put on hold to free the device.
            if (_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(audioDeviceTarget))
            {
                _logService.Error("Cannot make the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
                Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.", redialFrom != null && invokeSource == InvokeSource.CallHistory, redialFrom?.ButtonLabel);
                return;
            }
            // Splits the raw number with the two extension methods. The PostConnectNumber part is
            // carried through as the call's PostDial, and the PreConnectNumber part is what gets
            // dialed; the split must happen before the whitespace check so that check tests only
            // the dialable part.
            string postDial = connectToNumber.PostConnectNumber();
            connectToNumber = connectToNumber.PreConnectNumber();

            if (string.IsNullOrWhiteSpace(connectToNumber))
            {
                _logService.Error("Cannot make the call: Bad contact number, check configuration.");
                Error("Bad contact number, check configuration.", redialFrom != null && invokeSource == InvokeSource.CallHistory, redialFrom?.ButtonLabel);
                return;
            }

            // A missing contact yields a null default, and the lookup below then falls through to
            // the global default extension.
            string defaultOutboundExtension = _contactsRepository.GetContact(contactId)?.DefaultOutboundExtension;

            // Extension priority is the caller's explicit extension, then the contact's default
            // outbound extension if registered, then the registered global default. If none is
            // found, the else branch reports that no extension is available.
            IExtension outboundExtension = extensionToUse ??
                                           _lineManager.GetRegisteredExtensionFromNumber(defaultOutboundExtension) ??
                                           _lineManager.GetRegisteredDefaultOutboundExtension();


            if (outboundExtension != null)
            {

                ICallModel model = ConnectToContactOnLine(connectToNumber, farEndContactName, contactId, outboundExtension.Number,
                        outboundExtension.DisplayName, phoneNumberType, connectType, invokeSource, postDial);
                // A null model means the call failed or was placed as a Cisco transfer leg, so no
                // CallUpdate is raised from here in either case.
                if (model != null)
                {
                    CallUpdate?.Invoke(model);
                }
                
            }
            else
            {
                _logService.Error(NoAvailableExtMessage);
                Error(NoAvailableExtMessage, redialFrom != null && invokeSource == InvokeSource.CallHistory, redialFrom?.ButtonLabel);
            }
        }

        private ICallModel ConnectToContactOnLine(string connectToNumber, string farEndContactName, long contactId, string extensionNumber,
            string displayName, PhoneNumberType phoneNumberType, PbxConnectType connectType, InvokeSource invokeSource, string postDial = null)
        {
            IContactInfo contactInfo = null;

            // Contact details are looked up only for contact and primary-call dials. Speed-dial
            // and manual dials leave TargetSpeedDial null.
            if (connectType == PbxConnectType.Contact || connectType == PbxConnectType.PrimaryCall)
            {
                contactInfo = _contactsRepository.Contacts.FirstOrDefault(x => x.Id == contactId);
            }

            string preDialNumber = TranslateDialedNumber(connectToNumber);

            // A null translation aborts silently: no error is shown and no history entry is
            // written.
            if (preDialNumber == null)
            {
                return null;
            }


            // A non-null transfer or conference first leg means this dial is the second leg of
            // that operation. The leg's extension then overrides the one chosen by the caller.
            ICallModel callModel = _callStore.TransferLeg1;
            ICallModel conference = _callStore.ConferenceLeg1;

            string connectFromExtension = extensionNumber;

            Extension connectFromExtensionDetails = Extension.GetExtension(extensionNumber, _extensionsService, _lineAttributeService);
            connectFromExtensionDetails.DisplayName = displayName;

            if (!string.IsNullOrEmpty(callModel?.CallExtension?.Number))
            {
                connectFromExtension = callModel.CallExtension.Number;
                displayName = callModel.CallExtension.DisplayName;
            }

            // Checked after the transfer leg, so when both a transfer and a conference first leg
            // exist, the conference leg's extension and display name win.
            if (!string.IsNullOrEmpty(conference?.CallExtension?.Number))
            {
                connectFromExtension = conference.CallExtension.Number;
                displayName = conference.CallExtension.DisplayName;
            }

            // Reloads the extension details only when a leg overrode the number. The reloaded
            // details do not carry the DisplayName assigned above.
            if (connectFromExtension != connectFromExtensionDetails.Number)
            {
                connectFromExtensionDetails = Extension.GetExtension(connectFromExtension, _extensionsService, _lineAttributeService);
            }


            //This code should only be hit for transfer on Cisco endpoints only
            if (callModel != null && _callStore.TransferLeg2 == null &&
                _sipConfigSettings.PbxProvider == PbxProviders.Cisco)
            {
                // On Cisco the second transfer leg reuses the prepared placeholder model instead
                // of a new CallModel. The connect call passes the placeholder's first SIP instance
                // LocalTag, or null if it has none.
                _callStore.TransferLeg2 = _callStore.CiscoTransferLeg2PlaceHolder;

                if (_callStore.TransferLeg2 == null)
                {
                    throw new InvalidOperationException($"Leg2 is null for cisco, which should not be possible");
                }

                AudioDeviceTarget audioDeviceToConnectTo = GetAudioDeviceTarget();

                if (!_sipService.ConnectToCiscoLine(connectFromExtension, preDialNumber, displayName, _callStore.TransferLeg2,
                    _callStore.TransferLeg2.ExtendedSipInstances.FirstOrDefault()?.LocalTag,
                    string.Empty, audioDeviceToConnectTo, invokeSource))
                {
                    _logService.Error($"Unable to connect to cisco line, extension={connectFromExtension}, toNumber={preDialNumber}, leg2ucID={_callStore.TransferLeg2?.CallId}");

                    // On failure the placeholder stays assigned as TransferLeg2, but it is not
                    // added to Calls and no history entry is started.
                    return null;
                }
                switch (connectType)
                {
                    case PbxConnectType.SpeedDial:
                        _logService.Kpi("Transfer Leg2 Speed Dial");
                        break;
                    case PbxConnectType.ManualCall:
                        _logService.Kpi("Transfer Leg2 Dial Pad");
                        break;
                }
                _callStore.TransferLeg2.CallState = CallUiStates.Placing;
                _callStore.TransferLeg2.ConnectedNumber = connectToNumber;
                _callStore.TransferLeg2.FarEndContactName = farEndContactName;
                _callStore.TransferLeg2.DialedNumber = connectToNumber;
                _callStore.TransferLeg2.PhoneNumberType = phoneNumberType;
                _callStore.TransferLeg2.ContactId = contactId;
                _callStore.TransferLeg2.TargetSpeedDial = contactInfo;
                _callStore.TransferLeg2.PostDial = postDial;
                // The Dialing history entry is built from the leg before CallExtension is assigned
                // on the next line.
                _callHistory.StartCall(_callStore.TransferLeg2.ToCallHistory(CallHistoryStates.Dialing));
                _callStore.TransferLeg2.CallExtension = connectFromExtensionDetails;
                _callStore.Calls.Add(_callStore.TransferLeg2);

                Log(nameof(ConnectToContactOnLine), _callStore.TransferLeg2);
                // Returns null even on success, so the caller raises no CallUpdate for a Cisco
                // transfer leg; the leg is only added to Calls.
                return null;
            }

            // The extension's volume seeds the call volume, which SetMute later pushes to the
            // playback device.
            var model = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this, _audioDeviceManager, _recordingRotationDelay, _extensionInfoCacheService, _logService)
            {
                PostDial = postDial,
                CallStartAction = CallStartAction.Placed,
                ConnectedNumber = connectToNumber,
                FarEndContactName = farEndContactName,
                DialedNumber = connectToNumber,
                PhoneNumberType = phoneNumberType,
                ContactId = contactId,
                CallStartTime = _refreshLoginService.GetDateTimeNow(),
                CallExtension = connectFromExtensionDetails,
                TargetSpeedDial = contactInfo as ContactInfo,
                Volume = connectFromExtensionDetails.Volume
            };


            // History is started before the SIP connect, so a call that fails to connect still
            // leaves a Dialing entry.
            _callHistory.StartCall(model.ToCallHistory(CallHistoryStates.Dialing));

            AudioDeviceTarget deviceTargetToConnectTo = GetAudioDeviceTarget();

            // A connect that reports success but leaves ConnectionId at zero or below is treated
            // as failed. The model is then dropped before it is ever added to Calls.
            if (!_sipService.ConnectToLine(model, connectFromExtension, preDialNumber, deviceTargetToConnectTo, invokeSource) ||
                model.ConnectionId <= 0)
            {
                _logService.Error($"Unable to connect to cisco line, extension={connectFromExtension}, toNumber={preDialNumber}");
                return null;
            }

            _callStore.Calls.Add(model);


            // Attaches the new call as the conference's second leg only when a first leg exists
            // and no second leg is set yet. Its start action is marked Conference.
            if (conference != null && _callStore.ConferenceLeg2 == null)
            {
                model.CallStartAction = CallStartAction.Conference;
                _callStore.SetConferenceLeg2(model);

                switch (connectType)
                {
                    case PbxConnectType.SpeedDial:
                        _logService.Kpi(LargeConferenceEnabled ? "Large Conference Leg2 Speed Dial" : "3Way Conference Leg2 Speed Dial");
                        break;
                    case PbxConnectType.ManualCall:
                        _logService.Kpi(LargeConferenceEnabled ? "Large Conference Leg2 Dial Pad" : "3Way Conference Leg2 Dial Pad");
                        break;
                }
            }

            // Both this block and the conference block above can apply to the same model when a
            // transfer and a conference first leg both exist. The transfer KPI here depends on
            // whether the contact id exists in the repository, not on connectType.
            if (callModel != null && _callStore.TransferLeg2 == null)
            {
                _callStore.TransferLeg2 = model;
                if (_contactsRepository.Contacts.Any(x => x.Id == contactId))
                {
                    _logService.Kpi("Transfer Leg2 Speed Dial");
                }
                else
                {
                    _logService.Kpi("Transfer Leg2 Dial Pad");
                }
            }

            Log(nameof(ConnectToContactOnLine), model);

            return model;
        }

        /// <summary>
        /// Resolves the device for a new or resumed call. With a transfer pending and no second
        /// leg, or the second leg in the Attended state, it returns transfer leg 1's device. With a
        /// conference first leg and no second leg, it returns the conference leg 1 device.
        /// Otherwise it uses the audio manager's current voice target.
        /// </summary>
        private AudioDeviceTarget GetAudioDeviceTarget()
        {
            if (_callStore.TransferLeg1 != null)
            {
                if (_callStore.TransferLeg2 == null || _callStore.TransferLeg2.CallState == CallUiStates.Attended)
                {
                    return _callStore.TransferLeg1.DeviceTarget;
                }
            }

            if (_callStore.ConferenceLeg1 != null && _callStore.ConferenceLeg2 == null)
            {
                return _callStore.ConferenceLeg1.DeviceTarget;
            }

            return _audioDeviceManager.GetTargetDevice(CallType.Voice);
        }

        public void ToggleCallDevice(ICallModel callModel, InvokeSource invokeSource)
        {
            // A call that is not Active is resumed instead of moved. The device is captured first
            // so the log shows any device change made by the resume.
            if (callModel.CallState != CallUiStates.Active)
            {
                AudioDeviceTarget preDevice = callModel.DeviceTarget;
                ResumeCall(callModel, invokeSource);
                _logService.Info($"DeviceToggle, {callModel.ToLog()}, preDevice={preDevice}, postDevice={callModel.DeviceTarget}");
                return;
            }

            AudioDeviceTarget audioDeviceTarget = _audioDeviceManager.GetTargetDevice(CallType.Voice);

            // No change is made when the call is already on the target device or no target is
            // selected.
            if (callModel.DeviceTarget == audioDeviceTarget || audioDeviceTarget == AudioDeviceTarget.None)
            {
                return;
            }

            Log(nameof(ToggleCallDevice), callModel);

            // Moving onto the device that holds a pending transfer's first leg, with no second leg
            // yet, cancels that transfer hold. Moving onto the conference first leg's device
            // cancels the conference hold.
            if (_callStore.TransferLeg1 != null && _callStore.TransferLeg2 == null
                                                && _callStore.TransferLeg1.DeviceTarget == audioDeviceTarget)
            {
                CancelTransferHold();
            }

            if (_callStore.ConferenceLeg1 != null && _callStore.ConferenceLeg1.DeviceTarget == audioDeviceTarget)
            {
                CancelConferenceHold();
            }


            ICallModel existingCall = _callStore.GetActiveCallWithDevice(audioDeviceTarget);
            if (existingCall != null)
            {
                // With auto-hold on, an Active call on the target device is held rather than
                // released, unless it is the transfer's second leg. HoldCall may return null, and
                // the original model is then kept for logging and the update.
                if ((_userPreferenceCacheService?.Pbx?.AutoHold ?? false) && existingCall != _callStore.TransferLeg2 && existingCall.CallState == CallUiStates.Active)
                {
                    existingCall = HoldCall(existingCall, true, InvokeSource.AutoHold) ?? existingCall;
                    _logService.Info($"PBX, action=AutoHold, ucID={existingCall.UcId}");
                    CallUpdate?.Invoke(existingCall);
                }
                else
                {
                    // Without auto-hold, a live call on the target device is released by the
                    // system. A call already ended remotely is only cleaned up locally, and calls
                    // in any other state are left as they are.
                    if ((existingCall.CallState == CallUiStates.Active || existingCall.CallState == CallUiStates.Offering ||
                         existingCall.CallState == CallUiStates.Ringing) &&
                        existingCall.CallStopReasons != CallStopReasons.FinishedByRemoteCall)
                    {
                        SystemReleaseCall(existingCall, ReleaseReason.CallHistory);
                    }
                    else if (existingCall.CallStopReasons == CallStopReasons.FinishedByRemoteCall)
                    {
                        CallEnded(existingCall, shouldRemoveFromActiveCall: true);
                    }
                }
            }

            _logService.Info($"DeviceToggle, {callModel.ToLog()}, preDevice={callModel.DeviceTarget}, postDevice={audioDeviceTarget}");

            // The toggle activity record is sent with true before the SIP move and with false
            // after it, bracketing the device change.
            _pbxRecordingService.SendToggleActivityRecord(callModel, true);

            _sipService.ToggleCall(callModel, audioDeviceTarget, invokeSource);

            _dialPadService.OnDeviceToggled(callModel);

            CallUpdate?.Invoke(callModel);

            _pbxRecordingService.SendToggleActivityRecord(callModel, false);

            Log(nameof(ToggleCallDevice), callModel);
        }

        private void ResumeHeldCall(ICallModel callModel, InvokeSource invokeSource)
        {
            // IsPendingInvite blocks a second resume while one is in flight. It is set below
            // before the SIP resume request is sent.
            if (callModel.IsPendingInvite)
            {
                return;
            }

            if (_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(GetAudioDeviceTarget()))
            {
                _logService.Error("Cannot resume the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
                Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.", false, string.Empty);
                return;
            }

            AudioDeviceTarget? preferredDevice = null;

            // The call's last device is preferred only when the user has not pre-selected a device
            // and the call is flagged to remember its device. A null preference is passed to the
            // SIP resume otherwise.
            if (_audioDeviceManager.PreSelectedDevice == AudioDeviceTarget.None)
            {
                if (callModel.ShouldRememberDevice)
                {
                    preferredDevice = callModel.DeviceTarget;
                }
            }

            if (_callStore.ConferenceLeg1 != null)
            {
                // A conference second leg is always resumed on the first leg's device, overriding
                // any remembered device.
                if (callModel == _callStore.ConferenceLeg2)
                {
                    preferredDevice = _callStore.ConferenceLeg1.DeviceTarget;
                }
            }

            Log(nameof(ResumeHeldCall), callModel);
            callModel.IsPendingInvite = true;

            if (!_sipService.ResumeCall(callModel, invokeSource, preferredDevice))
            {
                _logService.Error($"Unable to resume call, " + callModel.ToLog());
                return;
            }

            // Activation runs only after SIP accepted the resume. The call's own SIP instance, if
            // any, then has its hold cleared before the state is set to Active.
            ActivateCall(callModel, ReleaseReason.Hold, forceActivate: true);

            IExtendedSipInstance selfInstance = callModel?.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.IsSelf);
            if (selfInstance != null)
            {
                UpdateInstanceHold(callModel, selfInstance.CallInstanceId);
            }
            callModel.CallState = CallUiStates.Active;
            callModel.CallStartAction = CallStartAction.Resumed;
            callModel.CallStopReasons = CallStopReasons.NotSet;

            // Blocks the calling thread for 50 ms before the start activity record is sent.
            Thread.Sleep(50);

            _pbxRecordingService.SendStartActivityRecord(callModel);

            CallUpdate?.Invoke(callModel);

            Log(nameof(ResumeHeldCall), callModel);
        }

        public void HangUpCall(ICallModel callModel, ReleaseReason releaseReason, InvokeSource invokeSource)
        {
            if (callModel == null)
            {
                return;
            }

            Log(nameof(HangUpCall), callModel);

            StopTone(callModel);

            _pbxRecordingService.ResetFileCounter(callModel);

            // When hanging up this call finishes a pending transfer, the transfer hold timer is
            // stopped and a second-leg placeholder is created from leg 1.
            if (callModel.CanCompleteTransfer(_callStore.TransferLeg1, _callStore.TransferLeg2))
            {
                _callStore.StopTransferHoldTimer();
                CreateLeg2PlaceHolder(_callStore.TransferLeg1);
            }

            // A call already ended by the far end is only released and removed locally; no hang-up
            // request is sent over the line.
            if (callModel.CallStopReasons == CallStopReasons.FinishedByRemoteCall)
            {
                _sipService.ReleaseOnCallCleared(callModel);
                CallEnded(callModel, shouldRemoveFromActiveCall: true);
            }
            else
            {
                // For a three-way conference the line is switched to the conference line first,
                // and the other leg is hung up before this one.
                if (callModel.Is3WayConference)
                {
                    //This stops the background SIP process sending back events for this call id
                    callModel.CallExtension.Line = callModel.ConferenceCallLine;

                    if (callModel.OtherConferenceCall != null)
                    {
                        ICallModel otherCall = callModel.OtherConferenceCall;

                        // An existing stop reason is kept, and only NotSet becomes
                        // FinishedByLocalHungup. For example, a leg already marked with another
                        // reason keeps it.
                        otherCall.CallStopReasons = otherCall.CallStopReasons == CallStopReasons.NotSet ?
                            CallStopReasons.FinishedByLocalHungup : otherCall.CallStopReasons;

                        _sipService.HangUpCall(otherCall.CallExtension.Line, otherCall, otherCall.ConnectionId, invokeSource);
                    }
                }
                
                callModel.CallStopReasons = callModel.CallStopReasons == CallStopReasons.NotSet ?
                        CallStopReasons.FinishedByLocalHungup : callModel.CallStopReasons;

                // Only this final hang-up carries the release reason; the paired conference leg
                // above is hung up without one.
                _sipService.HangUpCall(callModel.CallExtension.Line, callModel, callModel.ConnectionId, invokeSource, releaseReason);
            }

            Log(nameof(HangUpCall), callModel);
        }
    }
}
