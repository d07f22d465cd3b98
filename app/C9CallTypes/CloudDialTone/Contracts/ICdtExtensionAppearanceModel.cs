/*
 * Defines an extension line appearance. It combines dial pad, state holder, volume, recording and
 * activity record roles. It holds call-party data (far end, peers, sessions, participants), mute
 * and privacy flags, and conference legs. It can be linked to a speed dial view model and boxed on
 * into a box-on dial pad item. Invoke drives it with a CloudDialToneInvokeMode, an optional device
 * and an optional hardware type.
 */
namespace C9CallTypes.CloudDialTone.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using MineTra.Contracts.Gateway.Models;

    using DrariRia.Dto;

    using DrameNix.Common.Components.Audio;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Models;

    using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
    using DrameNix.Contracts.ActivityRecord;
    using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
    using C9CallTypes.CloudDialTone.Contracts.Connection;
    using C9CallTypes.CloudDialTone.Contracts.Services;

    using MineTra.Contracts;

    using C9StateMachine;

    public interface ICdtExtensionAppearanceModel : IAppearance<ICdtExtensionViewModel>, ICdtDialPadItem, ICdtStateHolder, IVolumeControl, IRecordingOnDemandAware, IActivityRecordable, IConnectionUnderlying
    {
        ICommand BargeAndBoxOnCommand { get; }
        string ActivePeerSurnames { get; }

        BoxOnInfo BoxOnInfo { get; set; }

        IAudioDeviceManager AudioDeviceManager { get; }

        void RegistrationSetup();

        void Register();

        /// <summary>
        /// The device and hardware type are nullable, so a caller can leave either one unset. boxOn
        /// defaults to false.
        /// </summary>
        void Invoke(CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget, HardwareType? hardwareType, bool boxOn = false);

        ICommand ShowAdvancedSettingsCommand { get; }

        ICommand TogglePrivacyCommand { get; }

        bool Privacy { get; set; }

        bool GetUnsupervisedPrivacy();

        bool ShowPrivacyLock { get; set; }

        ClickHandlerMode ClickHandlerMode { get; set; }

        /// <summary>
        /// ICdtSpeedDialViewModel has a matching Link that takes this model, so the two sides can
        /// refer to each other. UnLink breaks the link again.
        /// </summary>
        void Link(ICdtSpeedDialViewModel connection);
        
        void UnLink();

        ICdtSpeedDialViewModel SpeedDial { get; }

        CdtState PreviousState { get; }

        bool ShouldRememberDevice { get; set; }

        bool IsHoldRecall { get; }

        DateTime CallHoldStartTime { get; }
    
        DateTime CallDurationStartTime { get; set; }
        
        bool CanHold { get; }

        bool CanTransferHold { get; }

        bool CanConferenceHold { get; }

        string FarendNumber { get; }

        CdtFarEndUserInformation FarEndUserInformation { get; }

        string FarendName { get; }

        string CallerId { get; }

        string LegFarendNumber { get; }

        string PreConnectedFarendNumber { get; set; }

        string LegFarendName { get; }

        bool IsGatewayActive { get; }

        bool IsMuted { get; set; }

        bool IsFarendMuted { get; set; }

        bool IsPrimary { get; }

        bool DeviceToggling { get; set; }

        int? CachedVolume { get; set; }

        string RecordingFile { get; set; }

        string PostDial { get; set; }

        bool IsPeerPrivate { get; set; }

        bool HasActivePeersFromSoSession { get; }

        bool HasActivePeersFromMeeting { get; }

        CloudDialToneStateMachine StateMachine { get; }

        IEnumerable<Session> ActivePeersFromSoSession { get; }

        IEnumerable<Session> ActivePeersFromMeeting { get; }

        ObservableCollection<Session> Participants { get; }

        SocketObject LastReceivedSo { get; set; }

        Session GatewaySession { get; }

        Session ConferenceSession { get; }

        Session Me { get; set; }

        /// <summary>
        /// A conference has one leg one and a list of leg twos, so several second legs can hang off
        /// a single first leg.
        /// </summary>
        ICdtExtensionAppearanceModel ConferenceLegOne { get; set; }

        IList<ICdtExtensionAppearanceModel> ConferenceLegTwos { get; }

        string AppearanceInstanceLabel { get; }

        string CallWellAppearanceInstanceLabel { get; }

        long Id { get; }

        ObservableCollection<ButtonUser> ButtonUsers { get; }

        ICommand OpenContextMenuCommand { get; }
        ICommand CallwellDotsOpenContextMenuCommand { get; }

        ICommand SplitLegCommand { get; }

        ICommand ToggleMuteLegCommand { get; }

        ICommand DotsOpenContextMenuCommand { get; }

        ICommand UnsupervisedSplitLegCommand { get; }

        ICommand UnsupervisedToggleMuteLegCommand { get; }

        bool SplitConference { get; set; }

        bool PushToTalk { get; }

        void TogglePrivacy();

        void TogglePrivacyGateway();

        void UpdateActivitiesOnFloat();

        /// <summary>
        /// The hold time span is a plain int with no unit in the signature. StopTransferHoldTimer
        /// takes a flag that chooses whether stopping runs on the gateway thread.
        /// </summary>
        void StartTransferHoldTimer(int transferHoldTimeSpan);

        void StopTransferHoldTimer(bool runOnGatewayThread);

        void UnSubscribe();

        bool RecordingChanged { get; }

        /// <summary>
        /// The wrapper that BoxOn receives is exposed here. UnboxOn takes no argument, so it acts
        /// on the wrapper held at that moment.
        /// </summary>
        ICdtBoxOnDialPadItem BoxedOnWrapper { get; set; }

        void BoxOn(ICdtBoxOnDialPadItem boxOnItem);

        void UnboxOn();

        bool IsRecordingOn { get; set; }

        ObservableCollection<ButtonUser> ActiveParticipants { get; }

        /// <summary>
        /// Takes the active peers, the gateway session and the recording flag, so the warning tone
        /// state can be rebuilt from those inputs.
        /// </summary>
        void UpdateWarningToneSession(IEnumerable<Session> activePeers, Session gatewaySession, bool isRecordingOn);

        bool InitiallyRecorded { get; }

        string LastKnownConferenceId { get; }

        bool JoinedUnsupervisedViaOther { get; }

        IEnumerable<IUnsupervisedOnCallUser> OnUnsupervisedConferenceCallUsersFull { get; }

        IEnumerable<IUnsupervisedOnCallUser> OnUnsupervisedConferenceCallUsers { get; }

        ICommand EndUnsupervisedConferenceCommand { get; }
        
        /// <summary>
        /// forceUpdate lets a caller request the update even when joined has not changed.
        /// </summary>
        void UpdateJoinedUnsupervisedViaOther(bool joined, bool forceUpdate);

        CallStatus GetRemoteStatus();

        bool CanSendRemoteStatus();

        string ArIdentifier { get; }
    }
}
