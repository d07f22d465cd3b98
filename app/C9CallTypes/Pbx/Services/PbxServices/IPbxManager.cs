using System.Collections.Generic;
using System.Threading.Tasks;
using MineTra.Contracts;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using DrameNix.Common.Components.Core;
using PbxConnectType = C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.PbxConnectType;

namespace C9CallTypes.Pbx.Services.PbxServices
{
    /// <summary>
    /// Central contract for PBX call control: speed dials, extensions, devices and per-call
    /// actions, each taking the call model it acts on.
    /// </summary>
    public interface IPbxManager : IPbxManagerBase
    {
        RegistrationStatusLevel RegistrationStatusLevel { get; }
        bool UseDivertIcon { get; set; }

        /// <summary>
        /// Shared button store for PBX buttons.
        /// </summary>
        IButtonStore ButtonStore { get; }
        bool IsPrivacyOn { get; }
        void TogglePrivacy();
        /// <summary>
        /// Check this before calling TogglePrivacy, which has no return value to report a refused
        /// toggle.
        /// </summary>
        bool CanTogglePrivacy { get; }

        IContactsRepository ContactsRepository { get; }

        bool IsCisco { get; set; }

        IAudioDeviceManager AudioDeviceManager { get; }

        ICloudHubService CloudHubService { get; }

        ICallStore CallStore { get; }

        /// <summary>
        /// Given the device for the underlying call in a call well device, returns
        /// the call model which is rendered in that call well device.
        /// 
        /// If rendering conflict prone behaviour, for instance: hold, release, hook control
        /// use the call model returned from this function.
        /// </summary>
        ICallModel GetCallModelForDevice(AudioDeviceTarget device);

        /// <summary>
        /// Given an ICallWellDialPadButtonPad, returns the call model which is rendered in
        /// that call well.
        /// 
        /// If rendering conflict prone behaviour, for instance: hold, release, hook control,
        /// use the call model returned from this function.
        /// </summary>
        ICallModel GetCallModelForDialPad(ICallWellDialPadButtonPad dialPad);

        /// <summary>
        /// Returns an IExtension, not a view model; compare with GetDefaultRegisteredExtension,
        /// which also takes registration into account by name.
        /// </summary>
        IExtension GetDefaultExtension();

        /// <summary>
        /// Given a contact, returns the extension which will be used to dial a number of that contact.
        /// </summary>
        IExtension GetExtensionOfContact(IContactInfo contact);

        /// <summary>
        /// Used to invoke a phone number exactly 
        ///     exactly meaning that a user requested dialling/calling: "123-456-7890 ext. 2222"
        ///
        /// Called as a result:
        ///     1. to invoke button appearance on direct press
        ///     2. to invoke new call on clicked contact wrapped in ICallTransition
        /// </summary>
        void InvokeSpeedDial(
            IContactInfo contact,
            ICallModel callModel,
            InvokeSource invokeSource,
            AudioDeviceTarget? deviceTarget = null,
            IExtension extensionToUse = null,
            PhoneNumberType? numberType = null,
            ICallWellDialPadButtonPad callWellDialPadButtonPad = null);

        /// <summary>
        /// Used to invoke a button appearance/call back on the extension. It is equivalent
        /// to call ButtonAppearanceOn.
        /// Called as a result:
        ///     1. programmed button press on hook
        /// </summary>
        void InvokeExtensionAppearance(IExtension extension, ICallModel callModel, InvokeSource invokeSource, bool invokedFromCloudHub);

        /// <summary>
        /// Used to release the call.
        /// </summary>
        void ReleasePbx(ICallModel callModel, InvokeSource invokeSource = InvokeSource.User);

        /// <summary>
        /// Used to hold a call.
        /// </summary>
        void HoldPbx(ICallModel callModel, InvokeSource invokeSource = InvokeSource.User);

        /// <summary>
        /// Used to hold a call in conference
        /// </summary>
        void ConferenceHoldPbx(ICallModel displayedCall, InvokeSource invokeSource = InvokeSource.User, bool fromCloudHub = false);

        /// <summary>
        /// Used to transfer-hold a call.
        /// </summary>
        void TransferHoldPbx(ICallModel displayedCall, InvokeSource invokeSource = InvokeSource.User, bool fromCloudHub = false);

        /// <summary>
        /// Used to resume a call.
        /// </summary>
        void ResumePbx(ICallModel callModel, InvokeSource invokeSource = InvokeSource.User);

        /// <summary>
        /// Used to toggle the device (typically when a call is made / accepted)
        /// </summary>
        void ToggleDevice(ICallModel model, InvokeSource invokeSource);

        /// <summary>
        /// Used to toggle the microphone mute.
        /// </summary>
        void ToggleMute(ICallModel callModel);

        /// <summary>
        /// Used to complete the conference.
        /// </summary>
        void CompleteConference(ICallModel callModel, InvokeSource invokeSource = InvokeSource.User);

        /// <summary>
        /// Use to complete the transfer.
        /// </summary>
        void CompleteTransfer(ICallModel callModel);

        /// <summary>
        /// Using the extension appearance's logic to invoke phone number.
        /// </summary>
        void InvokeNumber(AudioDeviceTarget targetDevice, IExtension extension, string number, PbxConnectType connectType, InvokeSource invokeSource, ICallHistoryEntry redialFrom);

        /// <summary>
        /// Sends a tone, all information are not cleared afterwards.
        /// </summary>
        void SendTone(ICallModel callModel, string tone);

        /// <summary>
        /// Takes the contact's numeric id rather than a ContactInfo.
        /// </summary>
        IPbxSpeedDialViewModel AddSpeedDial(long contactId);

        IExtension GetDefaultRegisteredExtension();

        /// <summary>
        /// Returns a collection of strings which represent the outbound extensions available.
        /// </summary>
        IEnumerable<string> GetOutboundExtensions();

        /// <summary>
        /// Awaitable hop onto the UI thread, for callers that touch bound view state from
        /// background work.
        /// </summary>
        Task RunOnUiThreadAsync(System.Action action);

        /// <summary>
        /// Sets the given PBX extension as the default.
        /// </summary>
        /// <param name="extension">Extension to set as default.</param>
        /// <param name="previousExtension">The previously selected default extension.</param>
        Task<bool> SetDefaultExtension(IExtension extension, IExtension previousExtension);

        /// <summary>
        /// Determines whether the line can place a call to conference originator on hold.
        /// </summary>
        bool CanConferenceHold(ICallModel callModel);

        /// <summary>
        /// Determines whether the line can hang up.
        /// </summary>
        bool CanHangUp(ICallModel callModel);

        /// <summary>
        /// Determines whether the line can hold.
        /// </summary>
        bool CanHold(ICallModel callModel);

        /// <summary>
        /// Determines whether the line can resume.
        /// </summary>
        bool CanResume(ICallModel callModel);

        /// <summary>
        /// Determines whether the line can transfer-hold.
        /// </summary>
        bool CanTransferHold(ICallModel callModel);

        /// <summary>
        /// Determines whether the line can hang-up leg 2.
        /// </summary>
        bool CanHangUpLeg2(ICallModel callModel);

        /// <summary>
        /// Determines whether the line can complete conference.
        /// </summary>
        bool CanCompleteConference(ICallModel callModel);

        /// <summary>
        /// Determines whether the line can complete transfer.
        /// </summary>
        bool CanCompleteTransfer(ICallModel callModel);

        /// <summary>
        /// Returns void despite the Async suffix, so it cannot be awaited and failures are not
        /// reported to the caller.
        /// </summary>
        void AcceptCallAsync(string callId);
        /// <summary>
        /// Calls are identified by id string here, unlike the other actions, which take a call
        /// model.
        /// </summary>
        void SilenceCall(string callId);
    }
}
