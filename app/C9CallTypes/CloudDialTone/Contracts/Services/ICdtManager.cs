/*
 * Declares the central Cdt manager on top of the speed-dial and extension manager contract. It
 * starts calls from speed dials, contacts, numbers and appearances, and it can hold, transfer,
 * conference, split, mute and release them. It also loads and saves divert state. It exposes the
 * services it works with, such as the button store, audio devices, dialogs, contacts, ringtones,
 * extensions and privacy, along with an event aggregator. Divert updates come in through three
 * OnReceiveRealTimeUpdate overloads and go out through OnCdtExtDivertStatusChanged.
 */
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Services;
using DrameNix.Contracts.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using Google.Protobuf;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace C9CallTypes.CloudDialTone.Contracts.Services
{
    /// <summary>
    /// Three values: no Sfu, create one, or join one.
    /// </summary>
    public enum SfuMode { None, CreateSfu, JoinSfu }

    /// <summary>
    /// Typed to ICdtSpeedDialViewModel and ICdtExtensionViewModel, and also IRegistrable.
    /// </summary>
    public interface ICdtManager : ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        IButtonStore ButtonStore { get; }

        IRecordingOnDemandService RecordingOnDemandService { get; }

        ICdtExtensionViewModel GetDefaultOutboundRegisteredExtension();

        ICdtExtensionViewModel GetExtensionByNumber(string number);

        ICdtSpeedDialViewModel AddSpeedDial(long contactId);
        /// <summary>
        /// A plain Action, so handlers receive no arguments and must read divert state elsewhere.
        /// </summary>
        event Action OnCdtExtDivertStatusChanged;
        /// <summary>
        /// The overloads differ only by message type, so the compiler picks one by the static type
        /// passed in.
        /// </summary>
        void OnReceiveRealTimeUpdate(DivertNotification remoteEventReceived);
        void OnReceiveRealTimeUpdate(CdtExtensionDivertLists remoteEventReceived);
        void OnReceiveRealTimeUpdate(CdtUserExtensionDiverManagement remoteEventReceived);

        /// <summary>
        /// Every parameter after invokeSource is optional. recordingOnDemand is a nullable bool, so
        /// null is distinct from an explicit true or false.
        /// </summary>
        void InvokeSpeedDial(ICdtSpeedDialViewModel speedDialModel, CloudDialToneInvokeMode mode, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null, PhoneNumberType? numberType = null, ICallWellDialPadButtonPad buttonpad = null, bool boxOn = false, bool? recordingOnDemand = null);
        void InvokeSpeedDial(IContactInfo contact, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null, ICallWellDialPadButtonPad buttonpad = null);

        /// <summary>
        /// privacy and recordingOnDemand are nullable, so they can be left unset. redialFrom and
        /// callRequest tie the call to a history entry or an existing InitiateCall.
        /// </summary>
        void InvokeNumber(ICdtExtensionViewModel extension, string phoneNumber, InvokeSource invokeSource, bool? privacy = null,
            bool? recordingOnDemand = null, AudioDeviceTarget? deviceTarget = null, ICdtSpeedDialViewModel speedDial = null,
            string preferredAppearance = null, bool boxOn = false, ICallHistoryEntry redialFrom = null, InitiateCall callRequest = null);

        /// <summary>
        /// The mode defaults to CloudDialToneInvokeMode.Normal, and fromCloudhub, flipPrivacy and
        /// boxOn all default to false.
        /// </summary>
        void InvokeLineAppearance(ICdtExtensionAppearanceModel lineAppearance, InvokeSource invokeSource, CloudDialToneInvokeMode invokeMode = CloudDialToneInvokeMode.Normal, AudioDeviceTarget? audioDeviceTarget = null, bool fromCloudhub = false, bool flipPrivacy = false, bool boxOn = false, bool? recordingOnDemand = null, IMessage callRequest = null);
        /// <summary>
        /// Unlike InvokeLineAppearance, callRequest has no default here and must be passed.
        /// </summary>
        void RemoteInvoke(ICdtExtensionAppearanceModel appearance, CloudDialToneInvokeMode invokeMode, IMessage callRequest, bool flipPrivacy = false);

        void AutoDropLineAppearance(ICdtExtensionAppearanceModel button);

        void AutoDropConfHoldLineAppearance(ICdtExtensionAppearanceModel button);

        /// <summary>
        /// fromCloudHub defaults to false, as it does for ConferenceHold.
        /// </summary>
        void TransferHold(ICdtExtensionAppearanceModel button, InvokeSource invokeSource, bool fromCloudHub = false);

        void ConferenceHold(ICdtExtensionAppearanceModel button, InvokeSource invokeSource, bool fromCloudHub = false);

        /// <summary>
        /// Both conference completions return a Task, while CompleteTransfer is void, so only the
        /// conferences can be awaited.
        /// </summary>
        Task CompleteConference(ICdtExtensionAppearanceModel leg2ToJoin, InvokeSource invokeSource);
        Task CompleteUnsupervisedConference(ICdtExtensionAppearanceModel leg2ToJoin, InvokeSource invokeSource);

        void CompleteTransfer(ICdtExtensionAppearanceModel leg2ToJoin, InvokeSource invokeSource);

        Task SendTone(ICdtExtensionAppearanceModel cdtAppearance, string digits);

        void UpdateRegistry(bool registered);

        void HoldCall(ICdtExtensionAppearanceModel cdtExtensionAppearanceModel, InvokeSource invokeSource);

        void ToggleMute(ICdtExtensionAppearanceModel appearance);
        /// <summary>
        /// Takes the target mute state, where ToggleMute takes none.
        /// </summary>
        void ToggleMuteForce(ICdtExtensionAppearanceModel appearance, bool mute);

        void DndToggled(bool on);

        /// <summary>
        /// allowToast defaults to false, and the toast text parameters are optional.
        /// </summary>
        void DisplayError(string message, bool allowToast = false, string toastMessage = "", string toastDetail = "");

        void Release(ICallWellItem item, InvokeSource invokeSource);

        void UpdateIconOnIsProvisionedChange();

        ICdtExtensionViewModel GetPrimaryExtension();
        /// <summary>
        /// Takes both the new and the previous primary extension, and returns a Task of bool.
        /// </summary>
        Task<bool> SetPrimaryExtension(ICdtExtensionViewModel extension, ICdtExtensionViewModel previousExtension);

        /// <summary>
        /// Takes the number together with the current and previous names.
        /// </summary>
        string GetContactNameByNumber(string number, string name, string previousName);

        IAudioDeviceManager AudioDeviceManager { get; }

        IDialogService DialogService { get; }

        IContactsRepository ContactsRepository { get; }

        IRingtoneService RingtoneService { get; }

        ICdtExtensionService ExtensionService { get; }

        IPrivacyService PrivacyService { get; }

        void SubscribeToExtensions();

        /// <summary>
        /// Takes the extensions as a sequence, while UnSubscribe below takes an IList.
        /// </summary>
        void SubscribeToExtensionsBatch(IEnumerable<ICdtExtensionViewModel> extensions);

        IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Both calls identify the appearance by its C9Ref string rather than by an appearance
        /// model.
        /// </summary>
        void AcceptCallAsync(string appearanceC9Ref);

        void SilenceCall(string appearanceC9Ref);

        bool UseCdtDivertIcon { get; set; }

        void UnSubscribe(IList<ICdtExtensionViewModel> extensions);

        CdtRegistrationStatus RegistrationStatus { get; }

        /// <summary>
        /// SplitLeg returns a Task, while SplitUnsupervisedLeg is void.
        /// </summary>
        Task SplitLeg(ICdtExtensionAppearanceModel appearance, InvokeSource invokeSource);
        void SplitUnsupervisedLeg(ICdtExtensionAppearanceModel appearance, InvokeSource invokeSource);
        /// <summary>
        /// invokeSource comes before the appearance here, the reverse of the neighbouring methods.
        /// </summary>
        void EndUnsupervisedConference(InvokeSource invokeSource, ICdtExtensionAppearanceModel appearance);
        
        /// <summary>
        /// The supervised and unsupervised variants share the same parameter list.
        /// </summary>
        void ToggleConferenceFarEndMute(ICdtExtensionAppearanceModel appearance, bool mute, InvokeSource invokeSource);
        void ToggleUnsupervisedConferenceFarEndMute(ICdtExtensionAppearanceModel appearance, bool mute, InvokeSource invokeSource);

        /// <summary>
        /// Both lookups take a device target. One looks for an active connection, the other for a
        /// connection with dial tone.
        /// </summary>
        ICdtExtensionAppearanceModel GetActiveConnectionForDevice(AudioDeviceTarget deviceTarget);
        ICdtExtensionAppearanceModel GetConnectionForDialToneOnDevice(AudioDeviceTarget deviceTarget);

        Task LoadExtensionDivertStatus();
        /// <summary>
        /// Divert is set per extension id or for all extensions with one flag, and each returns a
        /// Task of bool.
        /// </summary>
        Task<bool> DivertExtension(long extensionId);
        Task<bool> SaveCdtDivertTarget(ICdtExtensionViewModel extVm);
        Task<bool> DivertAllExtensions(bool allCdtExtensionsDiverting);

        /// <summary>
        /// Volume is a double.
        /// </summary>
        void PlayTone(ICdtExtensionAppearanceModel appearance, string filename, double volume);

        void UpdateRecording(ICdtExtensionAppearanceModel appearance);

        void DisconnectFromSfu(ISfuActionResult result);

        bool UseUnsupervisedConference { get; }

        /// <summary>
        /// Returns a sequence of CallStatus, while each appearance returns its own single status.
        /// </summary>
        IEnumerable<CallStatus> GetRemoteStatus();

    }
}
