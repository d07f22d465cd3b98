/*
 * Routes dial-pad, speed-dial, conference and call-control requests to one of two backends, a PBX
 * manager or a cloud dial tone manager, chosen by the DialToneProduct in the cached user
 * preferences. Most methods read that preference again on each call, and they do nothing or return
 * null when it matches neither product. The three collection properties instead switch on
 * ExtensionMode, which OnLogin sets and OnLogoff resets to None, so they work only between those
 * two calls and throw otherwise. GetDialPadConnections filters the open connections down to the
 * calls that can become a second leg, with IsValidActiveCallForLeg2 handling the cloud case. Most
 * user-triggered actions first put the UI click mode back to Normal.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.PbxServices;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrameNix.Common.DialPadState.UIClickMode;
using C9CallTypes.Pbx.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.CallWell;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx;
using C9CallTypes.CloudDialTone;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Services.CallManager;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.ExtensionAppearances
{
    /// <summary>
    /// Derives from BindableBase so that changes to ExtensionMode, and the explicit
    /// OutboundExtensions notification raised at login, reach bound UI controls.
    /// </summary>
    public class SpeedDialExtensionManagerFactory : BindableBase, ISpeedDialExtensionManagerFactory
    {
        private readonly IPbxManager _pbxManager;
        private readonly ICdtManager _cdtManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUIClickModeService _uiClickModeService;
        /// <summary>
        /// The only mutable state in the class; it is written through the ExtensionMode property so
        /// that each change raises PropertyChanged.
        /// </summary>
        private ExtensionMode _extensionMode;

        public SpeedDialExtensionManagerFactory(IPbxManager pbxManager,
            ICdtManager cdtManager,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUIClickModeService uiClickModeService)
        {
            _pbxManager = pbxManager;
            _cdtManager = cdtManager;
            _userPreferenceCacheService = userPreferenceCacheService;
            _uiClickModeService = uiClickModeService;
        }

        /// <summary>
        /// Returns the manager that matches the current preference, or null for any other product,
        /// so callers must handle a null service.
        /// </summary>
        public IRegistrable RegistrableService
        {
            get
            {
                var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;
                switch (dialToneProduct)
                {
                    case DialPlanProduct.ClickToCall:
                        return _pbxManager;
                    case DialPlanProduct.CloudDialTone:
                        return _cdtManager;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Logs in the matching backend and then switches ExtensionMode, so the collection getters
        /// point at a manager that has already run OnLogin.
        /// </summary>
        public void OnLogin()
        {
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                _pbxManager.OnLogin();
                ExtensionMode = ExtensionMode.ClickToCall;
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                _cdtManager.OnLogin();
                ExtensionMode = ExtensionMode.CloudDialTone;
            }

            // Setting ExtensionMode only notifies that property, so OutboundExtensions is raised
            // by hand because its getter depends on the mode. It is raised even when the product
            // matches neither branch and the mode is left unchanged.
            RaisePropertyChanged(nameof(OutboundExtensions));
        }

        /// <summary>
        /// Returns the product that was read, so the caller can tell which backend was logged off.
        /// After this call the mode is None and the collection getters throw.
        /// </summary>
        public DialPlanProduct OnLogoff()
        {
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                _pbxManager.OnLogoff();
                ExtensionMode = ExtensionMode.None;
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                _cdtManager.OnLogoff();
                ExtensionMode = ExtensionMode.None;
            }

            return dialToneProduct;
        }

        /// <summary>
        /// Gets observable collection of SpeedDial for the current extension type making it useful for
        /// bound UI controls
        /// </summary>
        public IEnumerable<ISpeedDialViewModel> SpeedDials
        {
            // Uses the mode captured at login rather than the live preference, so a preference
            // change takes effect only after the next OnLogin. In None or any other mode the
            // getter throws NotSupportedException.
            get
            {
                switch (_extensionMode)
                {
                    case ExtensionMode.ClickToCall:
                        return _pbxManager.SpeedDials;
                    case ExtensionMode.CloudDialTone:
                        return _cdtManager.SpeedDials;
                }

                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets observable collection of extensions for the current extension type
        /// </summary>
        public IEnumerable<IAppearanceExtension<IAppearance>> Extensions
        {
            // Follows the same mode switch as SpeedDials and throws outside ClickToCall and
            // CloudDialTone.
            get
            {
                switch (_extensionMode)
                {
                    case ExtensionMode.ClickToCall:
                        return _pbxManager.Extensions;
                    case ExtensionMode.CloudDialTone:
                        return _cdtManager.Extensions;
                }

                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets observable collection extension that are outbound only and should be available to dial from
        /// </summary>
        public IEnumerable<IAppearanceExtension<IAppearance>> OutboundExtensions
        {
            // Follows the same mode switch and throws when no product is logged in. OnLogin raises
            // this property's change notification.
            get
            {
                switch (_extensionMode)
                {
                    case ExtensionMode.ClickToCall:
                        return _pbxManager.OutboundExtensions;
                    case ExtensionMode.CloudDialTone:
                        return _cdtManager.OutboundExtensions;
                }

                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// When the product matches neither backend, the request is dropped without any error.
        /// </summary>
        public void RemoveSpeedDial(string c9RefNum)
        {
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                _pbxManager.RemoveSpeedDial(c9RefNum);
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                _cdtManager.RemoveSpeedDial(c9RefNum);
            }
        }

        /// <summary>
        /// The PBX returns extension numbers directly. The cloud branch projects its appearance
        /// objects to ExtensionNumber with a deferred Select, so the projection runs each time the
        /// result is enumerated. Any other product yields null, not an empty sequence.
        /// </summary>
        public IEnumerable<string> GetOutBoundExtensions()
        {
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                return _pbxManager.GetOutboundExtensions();
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                return _cdtManager.OutboundExtensions.Select(x => x.ExtensionNumber);
            }

            return null;
        }

        /// <summary>
        /// Completes a conference on the active extension
        /// </summary>
        public void CompleteConference(IConnectionUnderlying underlying)
        {
            // The click mode is reset before the product is checked, so it returns to Normal even
            // when no conference is completed.
            _uiClickModeService.ChangeMode(UIClickMode.Normal);
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                // On PBX the request is ignored unless the connection is a call model in the
                // Active or DialToneConference state.
                if (underlying is ICallModel model &&
                    (model.CallState == CallUiStates.Active || model.CallState == CallUiStates.DialToneConference))
                {
                    _pbxManager.CompleteConference(model);
                }
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                // The cloud manager's flag picks unsupervised or supervised completion. The
                // underlying connection is cast with as, so a connection of any other type reaches
                // the manager as null.
                if (_cdtManager.UseUnsupervisedConference)
                {
                    _cdtManager.CompleteUnsupervisedConference(underlying as ICdtExtensionAppearanceModel, InvokeSource.User);
                }
                else
                {
                    _cdtManager.CompleteConference(underlying as ICdtExtensionAppearanceModel, InvokeSource.User);
                }
            }
        }

        /// <summary>
        /// Invokes a speed dial on the active extension, optionally to a specific device target
        /// used by soft buttons
        /// </summary>
        /// <param name="speedDial"></param>
        /// <param name="deviceTarget"></param>
        public void InvokeSpeedDial(ISpeedDialViewModel speedDial, AudioDeviceTarget deviceTarget, ICallWellDialPadButtonPad buttonpad)
        {
            // Each backend accepts only its own speed dial view model type; a mismatched type is
            // ignored after the click mode reset.
            _uiClickModeService.ChangeMode(UIClickMode.Normal);
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                if (speedDial is IPbxSpeedDialViewModel vm)
                {
                    // The PBX call passes the contact together with the extension chosen on the
                    // view model.
                    _pbxManager.InvokeSpeedDial(vm.Contact, null, InvokeSource.User, deviceTarget: deviceTarget, extensionToUse: vm.SelectedExtension,
                        callWellDialPadButtonPad: buttonpad);
                }
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                if (speedDial is ICdtSpeedDialViewModel vm)
                {
                    // The cloud call always uses Dial9 mode and takes box-on from the contact.
                    // recordingOnDemand comes from the button pad and is null when there is no
                    // button pad.
                    _cdtManager.InvokeSpeedDial(vm, CloudDialToneInvokeMode.Dial9, InvokeSource.User, deviceTarget: deviceTarget, buttonpad: buttonpad, boxOn: vm.Contact.AlwaysBoxOn, recordingOnDemand: buttonpad?.RecordingOnDemand);
 }
}
        }

        /// <summary>
        /// Contact-based overload. The PBX path casts to the concrete ContactInfo with as, so any
        /// other IContactInfo implementation arrives as null, and it does not forward the button
        /// pad. deviceTarget stays null unless the caller supplies one.
        /// </summary>
        public void InvokeSpeedDial(DrameNix.Contracts.Contacts.IContactInfo contact, AudioDeviceTarget? deviceTarget = null, ICallWellDialPadButtonPad buttonpad = null)
        {
            _uiClickModeService.ChangeMode(UIClickMode.Normal);
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                var pbxContact = contact as DrameNix.Common.Community.ContactInfo;

                _pbxManager.InvokeSpeedDial(pbxContact, null, InvokeSource.User, deviceTarget: deviceTarget);
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                _cdtManager.InvokeSpeedDial(contact, InvokeSource.User, deviceTarget: deviceTarget, buttonpad: buttonpad);
            }
        }

        /// <summary>
        /// Gets the default outbound extension to place a call, this is auto selected
        /// based on the current services and user preferences
        /// </summary>
        /// <returns></returns>
        public IAppearanceExtension<IAppearance> GetDefaultRegisteredExtension()
        {
            // Resolves the extension object that a call should start from, or null when the
            // product matches neither backend.
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                var extensions = _pbxManager.Extensions;

                // The PBX manager's default is compared against each entry's Extension with static
                // Equals, which also tolerates nulls. The default is fetched again for every
                // element checked, and the result is null when nothing matches.
                return extensions.FirstOrDefault(e => Equals(e.Extension, _pbxManager.GetDefaultRegisteredExtension()));
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                // When the cloud manager has no default it falls back to the first registered
                // outbound extension, in collection order. If none is registered the result is
                // null.
                var ext = _cdtManager.GetDefaultOutboundRegisteredExtension();
                return ext ??
                       _cdtManager.OutboundExtensions.FirstOrDefault(x => x.IsRegistered);
            }

            return null;
        }

        /// <summary>
        /// Invokes a number on the active extension
        /// </summary>
        public void InvokeNumber(AudioDeviceTarget deviceTarget,
            IAppearanceExtension<IAppearance> extension, string phoneNumber, string preferredAppearance, bool? privacy, bool? recordingOnDemand, bool boxOn = false)
        {
            // PBX requires the concrete PbxExtensionViewModel while the cloud path accepts any
            // ICdtExtensionViewModel. In either case an extension of the wrong type means no call
            // is placed.
            _uiClickModeService.ChangeMode(UIClickMode.Normal);
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                if (extension is PbxExtensionViewModel ext)
                {
                    // The PBX path forwards only the device, extension and number, and marks the
                    // call as an invoke from the dial pad.
                    _pbxManager.InvokeNumber(targetDevice: deviceTarget,
                        extension: ext.Extension,
                        number: phoneNumber,
                        connectType: PbxConnectType.Invoke,
                        invokeSource: InvokeSource.DialPad,
                        redialFrom: null);
                }
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                if (extension is ICdtExtensionViewModel ext)
                {
                    // The cloud path also carries privacy, recording, preferred appearance and
                    // box-on settings along with the dial-pad source.
                    _cdtManager.InvokeNumber(extension: ext, phoneNumber,
                        invokeSource: InvokeSource.DialPad,
                        privacy: privacy,
                        recordingOnDemand: recordingOnDemand,
                        deviceTarget: deviceTarget,
                        preferredAppearance: preferredAppearance,
                        boxOn: boxOn);
                }
            }
        }

        /// <summary>
        /// Sends DTMF tones to the connection
        /// </summary>
        /// <param name="underlying"></param>
        /// <param name="toneString"></param>
        public void SendTone(IConnectionUnderlying underlying, string toneString)
        {
            // The tone string is converted once up front. A null result stops sending on both
            // products, and unlike the dialing methods the click mode is left unchanged.
            var phoneNumber = toneString.GetPhoneNumber();

            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;
            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                if (phoneNumber != null)
                {
                    // PBX tones go only to a concrete CallModel in the Active state. The cloud
                    // branch below sends to any cloud appearance model whatever its state.
                    if (underlying is CallModel model && model.CallState == CallUiStates.Active)
                    {
                        _pbxManager.SendTone(model, phoneNumber);
                    }
                }
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                if (phoneNumber != null)
                {
                    if (underlying is ICdtExtensionAppearanceModel model)
                    {
                        _cdtManager?.SendTone(model, phoneNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the connection active for headset/monitors
        /// </summary>
        /// <param name="deviceTarget"></param>
        /// <returns></returns>
        public IConnectionUnderlying GetConnectionForDialToneOnDevice(AudioDeviceTarget deviceTarget)
        {
            // Returns the connection that dial tone is using on the given device from the matching
            // backend, or null when the product matches neither.
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;
            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                return _pbxManager.GetCallModelForDevice(deviceTarget);
            }

            if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                return _cdtManager.GetConnectionForDialToneOnDevice(deviceTarget);
            }

            return null;
        }

        /// <summary>
        /// Adds a speed dial
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ISpeedDialViewModel AddSpeedDial(long id)
        {
            // Creates the speed dial through the backend that matches the current product. Any
            // other product returns null and nothing is created.
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;
            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                return _pbxManager.AddSpeedDial(id);
            }

            if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                return _cdtManager.AddSpeedDial(id);
            }

            return null;
        }

        /// <summary>
        /// Gets or sets the ExtensionMode
        /// </summary>
        public ExtensionMode ExtensionMode
        {
            get => _extensionMode;
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current mode.
            set => SetProperty(ref _extensionMode, value);
        }



        /// <summary>
        /// Lists the calls that could join the active call on a device. It returns an empty
        /// collection when a cloud conference-in is already running there, and null for an unknown
        /// product.
        /// </summary>
        public ObservableCollection<IConnection> GetDialPadConnections(IList<IConnection> connections, AudioDeviceTarget target)
        {
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;

            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                // Finds the active PBX call on the target device so it can be left out of the
                // candidates.
                var activeCallModel = connections.FirstOrDefault(c => c.Underlying is CallModel m &&
                                                                      m.DeviceTarget == target &&
                                                                      c.IsActive)?.Underlying as CallModel;

                // Example: A is the active call on the headset and B is an Active call on another
                // device; the result is [B]. Candidates must be PbxConnections in the Active or
                // DialToneConference state.
                return new ObservableCollection<IConnection>(
                    connections.OfType<PbxConnection>()
                    .Where(c => c.Underlying is CallModel model &&
                                model != activeCallModel &&
                                (model.CallState == CallUiStates.Active || model.CallState == CallUiStates.DialToneConference))
                    );
            }

            if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                // Stays null when nothing is active on the target, and IsValidActiveCallForLeg2
                // then rejects GroupListen and PrivateHold candidates.
                var activeExtension = connections.FirstOrDefault(c => c.Underlying is CdtExtensionAppearanceModel a &&
                                                                      a.AudioDeviceType == target &&
                                                                      c.IsActive)?.Underlying as CdtExtensionAppearanceModel;

                //If there is a conference call in process we ignore any attempt to invoke a dial tone
                if (connections.OfType<CloudDialToneConnection>().Any(p => p.InvokeMode == CloudDialToneInvokeMode.ConferenceIn && p.Device == target))
                {
                    // Returns an empty collection rather than null, so bound controls simply show
                    // no choices.
                    return new ObservableCollection<IConnection>();
                }

                // A candidate must not be the active connection on the target, must pass the
                // leg-two check, must have Standard box state on both sides and must be all-busy,
                // I-hold or all-hold. Example: if X is active and Normal on the headset and Y is
                // on the handset in GroupListen and I-hold, Y qualifies. Without X, Y is dropped.
                return new ObservableCollection<IConnection>(
                    connections.OfType<CloudDialToneConnection>().Where(
                        c => c.Underlying is CdtExtensionAppearanceModel model
                             && (c.Device != target || !c.IsActive)
                             && IsValidActiveCallForLeg2(model, activeExtension)
                             && model.SelfBoxOnState == CdtBoxState.Standard
                             && model.PeerBoxOnState == CdtBoxState.Standard
                             && (model.State.IsAllBusy || model.State.IsIHold || model.State.IsAllHold)));
            }

            // Any product other than ClickToCall or CloudDialTone yields null rather than an empty
            // collection.
            return null;
        }

        /// <summary>
        /// Decides whether target may be the second leg. A target on the normal (not conferenced)
        /// state machine always qualifies. GroupListen or PrivateHold qualifies only when a normal
        /// appearance is already live on the device. Every other state is rejected, including when
        /// current is null.
        /// </summary>
        private bool IsValidActiveCallForLeg2(CdtExtensionAppearanceModel target, CdtExtensionAppearanceModel current)
        {
            // target is never null here because the caller only passes it after a successful type
            // pattern match.
            if (target.StateMachine == CloudDialToneStateMachine.Normal)
            {
                return true;
            }
            else if (target.StateMachine == CloudDialToneStateMachine.GroupListen || target.StateMachine == CloudDialToneStateMachine.PrivateHold)
            {
                // GroupListen and PrivateHold - must be active regardless
                return current != null && current.StateMachine == CloudDialToneStateMachine.Normal;
            }

            return false;
        }

        /// <summary>
        /// Hands the call id to the matching backend without resetting the click mode; the request
        /// is ignored for any other product.
        /// </summary>
        public void AcceptCallAsync(string callId)
        {
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;
            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                _pbxManager.AcceptCallAsync(callId);
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                _cdtManager.AcceptCallAsync(callId);
            }
        }

        /// <summary>
        /// Like AcceptCallAsync, this forwards the call id to the current backend and does nothing
        /// for an unknown product.
        /// </summary>
        public void SilenceCall(string callId)
        {
            var dialToneProduct = _userPreferenceCacheService.General.DialToneProduct;
            if (dialToneProduct == DialPlanProduct.ClickToCall)
            {
                _pbxManager.SilenceCall(callId);
            }
            else if (dialToneProduct == DialPlanProduct.CloudDialTone)
            {
                _cdtManager.SilenceCall(callId);
            }
        }
    }

}
