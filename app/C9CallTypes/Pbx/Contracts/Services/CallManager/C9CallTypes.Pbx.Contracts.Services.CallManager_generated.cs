namespace C9CallTypes.Pbx.Contracts.Services.CallManager
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using C9CallTypes.Pbx.Contracts.Services.DialPadService;
    using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
    using C9CallTypes.Pbx.Contracts.Services.PbxServices;
    using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
    using MineTra.Contracts;
    using DrameNix.Common;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Extension;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;


    /// <summary>
    /// Defines what a call manager should implement for a given pbx system.
    /// </summary>
    public partial interface ICallManager
    {
        /// <summary>Connects to a contact by number.</summary>
        /// <param name="connectToNumber">Number to connect to or call.</param>
        /// <param name="farEndContactName">Name of the far-end contact to update the actual display name.</param>
        /// <param name="contactId">id for the contact.</param>
        /// <param name="phoneNumberType">Type of the phone number (native, vdn, etc).</param>
        /// <param name="connectType">Type of the connection.</param>
        /// <param name="extensionToUse">The extension to use.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>
        /// <param name="redialFrom">The entry to redial from.</param>
        void ConnectToContact(
            string connectToNumber, 
            string farEndContactName, 
            long contactId, 
            PhoneNumberType phoneNumberType, 
            PbxConnectType connectType,
            InvokeSource invokeSource,
            IExtension extensionToUse = null,
            DrameNix.Common.Components.CallHistory.ICallHistoryEntry redialFrom = null);

        /// <summary>Accepts the incoming call.  This is typically called in response to a
        /// user clicking on an accept button in the UI.</summary>
        /// <param name="callModel">The call model.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>
        void AcceptIncomingCall(ICallModel callModel, InvokeSource invokeSource);

        /// <summary>Places a call on hold.</summary>
        /// <param name="callModel">The call model.</param>
        /// <param name="removeCall">Whether to remove the call.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>
        /// <returns>Affected CallModel</returns>
        ICallModel HoldCall(ICallModel callModel, bool removeCall, InvokeSource invokeSource);

        /// <summary>Puts two calls (call1 and call2) on hold and releases the first call (call1),
        /// leaving the second call (call2) remaining to be connected with some other number</summary>
        /// <param name="callModel">Remaining call linker call model.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>>
        /// <param name="fromCloudHub">if set to <c>true</c> invokes from cloud hub.</param>
        void TransferHold(ICallModel callModel, InvokeSource invokeSource, bool fromCloudHub = false);

        /// <summary>Puts the two actie calls into a conference.</summary>
        /// <param name="callModel">The call model to associate.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>
        /// <param name="fromCloudHub">if set to <c>true</c> invokes from cloud hub.</param>
        /// <returns>The affected ICallModel.</returns>
        ICallModel ConferenceHold(ICallModel callModel, InvokeSource invokeSource, bool fromCloudHub = false);

        /// <summary>Toggles an existing speaker device.</summary>
        /// <param name="callModel">The call model.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>
        void ToggleCallDevice(ICallModel callModel, InvokeSource invokeSource);

        /// <summary>Either resumes a call that is on hold or answers
        /// the incoming call if the call is still in its pre-ring state and
        /// the incoming call is the only call on the system.</summary>
        /// <param name="callModel">The call model to resume.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>
        void ResumeCall(ICallModel callModel, InvokeSource invokeSource);

        /// <summary>Hangs up the specified call.</summary>
        /// <param name="callModel">The call model.</param>
        /// <param name="releaseReason">The isReleasedFromCallWell.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>
        void HangUpCall(ICallModel callModel, ReleaseReason releaseReason, InvokeSource invokeSource);

        /// <summary>
        /// Sends a tone string (DTMF digits) over the given call.
        /// </summary>
        void SendTone(ICallModel callModel, string tone);

        /// <param name="callModel">The call model.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>
        void BargeLine(ICallModel callModel, InvokeSource invokeSource);

        /// <param name="callModel">The call model.</param>
        /// <param name="invokeSource">Indicates the source of the invocation.</param>
        void CompleteConference(ICallModel callModel, InvokeSource invokeSource);

        /// <summary>
        /// Turns privacy on or off for new calls. PrivacyUpdate reports the resulting state.
        /// </summary>
        void SetPrivacy(bool on);

        /// <param name="callModel">The call model.</param>
        void TryToggleMute(ICallModel callModel);

        /// <summary>
        /// Notifies the manager that do-not-disturb has been switched on or off.
        /// </summary>
        void DndToggled(bool on);

        /// <param name="callModel">The call model.</param>
        /// <param name="on">if set to <c>true</c>.</param>
        void SetMute(ICallModel callModel, bool on);

        /// <summary>
        /// Raised whenever any tracked property of a call changes.
        /// </summary>
        event Action<ICallModel> CallUpdate;

        /// <summary>
        /// Raised once a call reaches the connected state.
        /// </summary>
        event Action<ICallModel> CallConnected;

        /// <summary>
        /// Raised when a call ends. Listeners should treat the model as finished from then on.
        /// </summary>
        event Action<ICallModel> EndCall;

        /// <summary>
        /// Raised when the state of a shared line appearance changes.
        /// </summary>
        event Action<ICallModel> OnSharedLineUpdated;

        /// <summary>
        /// Raised when a call fails. The string carries the failure detail.
        /// </summary>
        event Action<ICallModel, string> CallFailed;

        /// <summary>
        /// Raised for a missed incoming call; no call model is passed with it.
        /// </summary>
        event Action CallMissed;

        /// <summary>
        /// Reports the current privacy flag after a change.
        /// </summary>
        event Action<bool> PrivacyUpdate;


        /// <summary>
        /// Updates the button board float setting for the extension DTO and returns whether the
        /// update was applied.
        /// </summary>
        bool UpdateButtonBoardFloat(DrariRia.Dto.ExtensionInfo extension, bool buttonBoardFloatEnabled);

        /// <summary>
        /// Tears down this instance.
        /// </summary>
        void TearDown();

        /// <summary>
        /// Updates the audio settings.
        /// </summary>
        /// <param name="aec">The aec.</param>
        /// <param name="noiseSuppression">The noise suppression.</param>
        /// <param name="agc">The agc.</param>
        void UpdateAudioSettings(int aec, int noiseSuppression, int agc);

        /// <summary>Tests the qos. Should only be used to debug and test.</summary>
        /// <returns>The qos stats as string or null.</returns>
        string CurrentActiveCallQosStats();

        /// <summary>Swaps the current active call on a device.</summary>
        /// <param name="callModel">The call model.</param>
        void Swap(ICallModel callModel);

        /// <summary>Determines whether large conference is enabled in backend.</summary>
        bool LargeConferenceEnabled { get; }

        /// <summary>
        /// Raises CallUpdate for the given call on demand.
        /// </summary>
        void FireCallUpdate(ICallModelBase callModelBase);
        /// <summary>
        /// Starts the hold recall tone for a call that has been left on hold; await it to observe
        /// playback start.
        /// </summary>
        System.Threading.Tasks.Task PlayHoldRecallTone(ICallModelBase callModelBase);
        /// <summary>
        /// Stops a tone started by PlayHoldRecallTone.
        /// </summary>
        void StopHoldRecallTone(ICallModelBase callModelBase);

        /// <summary>
        /// Completes a pending transfer and returns whether it succeeded.
        /// </summary>
        bool CompleteTransfer(ICallModel callModel);

        /// <summary>
        /// Silences ringing for the call with this SIP call id without rejecting the call.
        /// </summary>
        void SilenceCall(string callId);

        /// <summary>
        /// Sets the volume for the call on the specified audio device.
        /// </summary>
        void SetVolume(ICallModel callModel, AudioDeviceTarget device, int volume);
        /// <summary>
        /// Handler for file rotation; the dictionary maps each file to its device.
        /// </summary>
        void OnRecordingFileRotated(object sender, Dictionary<string, string> fileDeviceDict);
        /// <summary>
        /// Restores the privacy flag to its configured default.
        /// </summary>
        void ResetDefaultPrivacyFlag();

        /// <summary>
        /// Returns the configured default privacy flag.
        /// </summary>
        bool GetDefaultPrivacy();
    }

    public partial interface ICallModel : ICallModelBase, DrameNix.Common.DialPadState.IConnectionUnderlying, DrameNix.Common.DialPadState.IIdSpecific, DrameNix.Common.DialPadState.ICallType, IPbxCallItem, IPbxReadWriteProperties
    {
        /// <summary>
        /// Audio device (handset or speaker) that the call is currently routed to.
        /// </summary>
        AudioDeviceTarget DeviceTarget { get; set; }

        /// <summary>
        /// Gets or sets the LineAppearance (type IDialPadItem).
        /// </summary>
        DrameNix.Common.DialPadState.IDialPadItem LineAppearance { get; set; }

        /// <summary>
        /// Gets the ToggleMuteButtonVolumeCommand (type ICommand).
        /// </summary>
        ICommand ToggleMuteButtonVolumeCommand { get; }

        /// <summary>
        /// Gets the IsButtonMuted (type bool).
        /// </summary>
        Boolean IsButtonMuted { get; }

        /// <summary>
        /// Speed dial this call was placed from, if there was one.
        /// </summary>
        IDialPadItem SpeedDial { get; set; }

        /// <summary>
        /// Extension that the call is on.
        /// </summary>
        IExtension CallExtension { get; set; }

        /// <summary>
        /// Key for the call in the connection store.
        /// </summary>
        string ConnectionStoreUniqueId { get; set; }

        /// <summary>
        /// Connection id assigned by the SIP layer (see ISipCallInfo.ConnectionId).
        /// </summary>
        int ConnectionId { get; set; }

        /// <summary>
        /// Universal call id used for recording records.
        /// </summary>
        string UcId { get; set; }

        /// <summary>
        /// Timestamp string used with recording. CallRecFileCounter counts the rotated recording
        /// files and is reset through IPbxRecordingService.ResetFileCounter.
        /// </summary>
        string Ts { get; set; }
        int CallRecFileCounter { get; set; }

        /// <summary>
        /// Number as dialled by the user, which can differ from ConnectedNumber.
        /// </summary>
        string DialedNumber { get; set; }

        /// <summary>
        /// Time the call was created; CallDurationStartTime marks the point from which the
        /// displayed duration is counted.
        /// </summary>
        DateTime CallStartTime { get; set; }

        DateTime CallDurationStartTime { get; set; }

        /// <summary>
        /// Records how the call was started, for activity records.
        /// </summary>
        CallStartAction CallStartAction { get; set; }

        /// <summary>
        /// Records why the call stopped, for activity records.
        /// </summary>
        CallStopReasons CallStopReasons { get; set; }

        /// <summary>
        /// Whether the device used for this call should be reused for later calls.
        /// </summary>
        bool ShouldRememberDevice { get; set; }

        /// <summary>
        /// True when the model was created for a shared line rather than a local call.
        /// </summary>
        bool IsSharedLineGenerated { get; set; }

        /// <summary>
        /// Set while the first leg of a transfer is being completed, so that its teardown is not
        /// treated as an ordinary hangup.
        /// </summary>
        bool IsTransferLeg1Completing { get; set; }

        /// <summary>
        /// Current recording file path; FarendArName is the far-end name written to activity
        /// records.
        /// </summary>
        string RecordingFile { get; set; }
        string FarendArName { get; set; }

        /// <summary>
        /// True when this call was joined via BargeLine.
        /// </summary>
        bool IsBarged { get; set; }

        /// <summary>
        /// GlobalCallId spans every leg of the call, while CallId is the SIP dialog call id (see
        /// GetCallModelFromCallId).
        /// </summary>
        string GlobalCallId { get; set; }

        string CallId { get; set; }
        /// <summary>
        /// IsFavorite and PhoneNumberType describe the dialled contact; ContactName is a read-only
        /// derived name.
        /// </summary>
        bool IsFavorite { get; set; }
        PhoneNumberType PhoneNumberType { get; set; }
        string ContactName { get; }

        /// <summary>
        /// Whether the privacy control is shown for this call. VcName is read-only.
        /// </summary>
        bool ShowPrivacy { get; set; }
        string VcName { get; }
        /// <summary>
        /// CallInstanceId identifies the p2p session (see IExtendedSipInstance).
        /// NonCiscoDisplayInstanceId is the instance id shown when the system is not Cisco.
        /// </summary>
        string CallInstanceId { get; set; }
        string NonCiscoDisplayInstanceId { get; set; }
        /// <summary>
        /// Read-only identifier that is unique per call. DialogId is the SIP dialog id.
        /// </summary>
        string UniqueCallIdentifier { get; }
        string DialogId { get; set; }

        /// <summary>
        /// Other leg of the conference this call belongs to, or null when it is not in one.
        /// </summary>
        ICallModel OtherConferenceCall { get; set; }
        /// <summary>
        /// Is4WayConference marks a 4-way join. PostDial holds digits to send after connecting.
        /// ConferenceCallLine is the line used for the conference.
        /// </summary>
        bool Is4WayConference { get; set; }
        string PostDial { get; set; }
        int ConferenceCallLine { get; set; }
        /// <summary>
        /// Stops the call on the model itself.
        /// </summary>
        void StopCall();
        /// <summary>
        /// True while recording is running for this call.
        /// </summary>
        bool CallRecordingActive { get; set; }
        /// <summary>
        /// Returns the number of the extension the call is on.
        /// </summary>
        string GetExtensionNumber();
        /// <summary>
        /// Returns the far-end contact's number.
        /// </summary>
        string GetContactNumber();
        /// <summary>
        /// CheckStartArExits and CheckStopArExists report whether a start or stop activity record
        /// has already been sent. The Reset methods clear those flags so a record can be sent
        /// again.
        /// </summary>
        bool CheckStartArExits();
        bool CheckStopArExists();
        void ResetStartArFlag();
        void ResetStopArFlag();
        /// <summary>
        /// Set while the call is being joined into a conference.
        /// </summary>
        bool IsInJoinConference { get; set; }
        /// <summary>
        /// Set while an outgoing invite is still awaiting an answer.
        /// </summary>
        bool IsPendingInvite { get; set; }

        /// <summary>
        /// Per-call volume level; SetVolume on the call manager applies it to a device.
        /// </summary>
        int Volume { get; set; }
    }

    /// <summary>
    /// Defines members to add to the base call model.
    /// </summary>
    public partial interface ICallModelBase : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// True when another party has locked the call remotely (see
        /// ISipCallNotifyInfo.RemoteLocked).
        /// </summary>
        bool RemoteLocked { get; set; }

        /// <summary>
        /// Schedules the end-of-call handling to run after delayInSeconds; the callback receives
        /// the call.
        /// </summary>
        System.Threading.Tasks.Task StartCallEnded(int delayInSeconds, Action<ICallModel> executionTask);

        /// <summary>
        /// Marks the model as connected.
        /// </summary>
        void CallConnected();
    }

    /// <summary>
    /// Defines an object for maintaining state information related
    /// to pbx calls.
    /// </summary>
    public partial interface ICallStore
    {
        /// <summary>
        /// Gets the Active Call.
        /// </summary>
        ICallModel ExpandedActiveCall { get; }

        /// <summary>
        /// Gets the CollapsedActiveCall1
        /// </summary>
        ICallModel CollapsedActiveCall1 { get; }

        /// <summary>
        /// Gets the CollapsedActiveCall2
        /// </summary>
        ICallModel CollapsedActiveCall2 { get; }

        /// <summary>
        /// Gets or sets the TransferLeg1 (type ICallModel).
        /// </summary>
        ICallModel TransferLeg1 { get; set; }

        /// <summary>
        /// Gets or sets the TransferLeg2 (type ICallModel).
        /// </summary>
        ICallModel TransferLeg2 { get; set; }

        /// <summary>Gets or sets the ciscoTransferLeg2PlaceHolder (type ICallModel).</summary>
        ICallModel CiscoTransferLeg2PlaceHolder { get; set; }

        /// <summary>
        /// Gets the ConferenceLeg1 (type ICallModel).
        /// </summary>
        ICallModel ConferenceLeg1 { get; }

        /// <summary>
        /// Gets the ConferenceLeg2 (type ICallModel).
        /// </summary>
        ICallModel ConferenceLeg2 { get; }

        /// <summary>
        /// Gets the Calls.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<ICallModel> Calls { get; }

        /// <summary>
        /// Gets the LiveCalls.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<ICallModel> LiveCalls { get; }

        /// <summary>
        /// Sets the Active Call.
        /// </summary>
        /// <param name="callToActivate">The Call to be Active.</param>
        /// <param name="callToDeactivate">The Call to be DeActive (This is for toastActionCenter.)</param>
        /// <returns>Remaining live active call.</returns>
        ICallModel SetActiveCall(ICallModel callToActivate, ICallModel callToDeactivate = null);

        /// <summary>
        ///  Removes active call.
        /// </summary>
        /// <param name="callModel">The call item to remove from active</param>
        void RemoveActiveCall(ICallModel callModel);

        /// <summary>
        /// Look up a call by SIP call id or by global call id. Callers should be prepared for a
        /// null result when there is no match.
        /// </summary>
        ICallModel GetCallModelFromCallId(string callId);
        ICallModel GetCallModelFromGlobalCallId(string globalCallId);

        /// <summary>
        /// Gets the call model associated with the scecified remote tag.
        /// </summary>
        /// <param name="remoteTag">The remote tag.</param>
        /// <returns>The assocated call model or nul.</returns>
        ICallModel GetCallModelFromRemoteTag(string remoteTag);

        /// <summary>
        /// Sets up this instance.
        /// </summary>
        void Setup();

        /// <summary>
        /// Tears down this instance.
        /// </summary>
        void TearDown();

        /// <summary>
        /// Whether a Swap between calls is currently possible.
        /// </summary>
        bool CanSwap { get; }

        /// <summary>
        /// Swaps the given call into the active position and returns the call that is now active.
        /// </summary>
        ICallModel Swap(ICallModel callModel);
        /// <summary>
        /// Returns the active call that shares a device with the call passed in, or the active call
        /// on the given device.
        /// </summary>
        ICallModel GetActiveCallWithDevice(ICallModel callToActivate);
        ICallModel GetActiveCallWithDevice(AudioDeviceTarget deviceTarget);

        /// <summary>
        /// Whether dialling on this device would land on a three-way conference device while
        /// auto-hold is on.
        /// </summary>
        bool IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(AudioDeviceTarget deviceTarget);

        /// <summary>
        /// Puts replacement into the active slot held by toReplace.
        /// </summary>
        void ReplaceActive(ICallModel replacement, ICallModel toReplace);

        /// <summary>
        /// Removes the call from the collapsed area and returns the call that remains there.
        /// </summary>
        ICallModel DeactivateCallFromCollapsedArea(ICallModel callToDeactivate);

        /// <summary>
        /// Set or clear the two conference legs that are read back through ConferenceLeg1 and
        /// ConferenceLeg2.
        /// </summary>
        void SetConferenceLeg1(ICallModel callModel);
        void SetConferenceLeg2(ICallModel callModel);
        void ClearConference();

        /// <summary>
        /// Runs executionTask once holdTimeInSecond has elapsed unless StopTransferHoldTimer is
        /// called first.
        /// </summary>
        void StartTransferHoldTimer(double holdTimeInSecond, Action executionTask);

        /// <summary>
        /// Cancels the timer started by StartTransferHoldTimer.
        /// </summary>
        void StopTransferHoldTimer();

        /// <summary>
        /// Whether the call currently occupies an active UI slot.
        /// </summary>
        bool IsActiveOnUI(ICallModel callModel);

        /// <summary>
        /// Joins the two conference legs into one conference.
        /// </summary>
        void EstablishConference();
        /// <summary>
        /// Returns every active call; GetActiveOnlineCalls limits the result to those in the online
        /// state.
        /// </summary>
        IEnumerable<ICallModel> GetActiveCalls();

        IEnumerable<ICallModel> GetActiveOnlineCalls();
        /// <summary>
        /// Ends the 3-way conference formed by the call and its other conference call.
        /// </summary>
        void End3WayConference(ICallModel callModel, ICallModel callModelOtherConferenceCall);

        /// <summary>
        /// Whether the call can join a 3-way button board conference.
        /// </summary>
        bool CanJoin3WayBBConference(ICallModel callModel);
    }
}
