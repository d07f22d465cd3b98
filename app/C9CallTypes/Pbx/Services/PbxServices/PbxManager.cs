/*
 * Coordinates PBX calls between the UI, a hardware button board and the call manager, and keeps
 * each call's speed-dial and appearance buttons up to date. User, button-board and
 * event-aggregator requests become ICallManager calls, and call-manager events are copied back
 * onto speed-dial and extension-appearance view models. Most members only work after OnLogin,
 * which resolves the call, line, extension, button and DND services, builds one extension view
 * model per user extension and one speed dial per contact, and subscribes to call events; OnLogoff
 * undoes this. Call updates keep the private _calls list and CallStore.LiveCalls in step. They
 * bind calls to appearances by first free slot, or by SIP instance id when IsCisco is set. Privacy
 * state is shared by the button board, CloudHubService and the call manager, and returns to the
 * call manager's default once no active call remains.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Contracts.Contacts;
using DrameNix.Contracts.Pagination;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.LineManager;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Events;
using C9CallTypes.Pbx.Services.CallManager;
using C9CallTypes.Pbx.Services.SipServices;
using C9CallTypes.Pbx.Utility;
using C9CloudHub.Contracts.Services;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9Logging.Contracts;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using IDialogService = Prism.Services.Dialogs.IDialogService;

namespace C9CallTypes.Pbx.Services.PbxServices
{
    /// <summary>
    /// Derives from Prism BindableBase, so the setters below raise PropertyChanged only when
    /// SetProperty reports a real change. Several setters run their side effects only on that
    /// change, so writing an unchanged value does nothing.
    /// </summary>
    public class PbxManager : BindableBase, IPbxManager
    {
        #region Fields

        /// <summary>
        /// These are compared with the pressed button index in ProcessPreselectKey. An index equal
        /// to one of these three values runs a soft-key action instead of, or as well as, the
        /// per-call handling of that press.
        /// </summary>
        private const int TransferSoftKey = 10002;
        private const int ConferenceSoftKey = 10003;
        private const int DoNotDisturbSoftKey = 10004;
        /// <summary>
        /// Compared as a string with the Pbx preference IsPrivacyOn during OnLogin. Any other
        /// value, including null, leaves CanTogglePrivacy false even when IsCisco is set.
        /// </summary>
        private const string PrivacyEnabledValue = "1";
        /// <summary>
        /// Prefix for the comma-joined, sorted SIP instance ids written to
        /// ICallModel.CallInstanceId in ButtonBoardOnCallUpdate. The prefix is left out when the
        /// call has no instance ids.
        /// </summary>
        private const string CallInstanceText = "Call: ";

        private readonly ILogService _logService;
        /// <summary>
        /// Resolved in OnLogin and set back to null in OnLogoff. Members that use it without a null
        /// check rely on a login having happened first.
        /// </summary>
        private ICallManager _callManager;
        private IExtensionService _extensionService;
        private ILineManager _lineManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IContainerProvider _container;
        private readonly IDialogService _dialogService;
        private readonly IRingtoneService _ringtoneService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly INotificationService _notificationService;
        private readonly ICallProgressService _callProgressService;
        private readonly IPbxDeviceValidator _deviceValidator;
        private readonly ISipConfigSettings _sipConfigSettings;
        private readonly IProcessorManager _processorManager;
        private readonly IUserInfoCacheService _userInfoCacheService;
        /// <summary>
        /// Gates InvokeSpeedDial. It becomes true only on the last line of OnLogin, after all view
        /// models and subscriptions exist, and false at the start of OnLogoff.
        /// </summary>
        private bool _isLoggedIn;
        private bool _isRegistered;
        private bool _isCisco;
        private bool _useDivertIcon;
        private readonly IDispatcher _dispatcher;
        private RegistrationStatusLevel _registrationStatusLevel;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly IUIClickModeService _uiClickModeService;
        private bool _canTogglePrivacy;
        private bool _isPrivacyOn;
        private IDndService _dndService;
        /// <summary>
        /// Calls seen through CallUpdate and not yet removed by EndCall. Membership is tested with
        /// Contains and Remove, so a later update counts as an existing call only when it equals a
        /// stored model. UpdateCall ignores any model that is not in this list.
        /// </summary>
        private readonly IList<ICallModel> _calls = new List<ICallModel>();
        /// <summary>
        /// Last accepted button-board index and press time, used to drop repeat presses of the same
        /// button within 1000 ms. The start value of -1 lets the first press through unless its
        /// index is -1.
        /// </summary>
        private int _previousPressedButtonBoardIndex = -1;
        private DateTime _previousPressedButtonBoardTime = DateTime.Now;

        #endregion

        /// <summary>
        /// Stores the services and subscribes to the button board and event aggregator once per
        /// instance, before any login. The registration and privacy-toggle events use
        /// ThreadOption.UIThread so their property changes are raised on the UI thread. The other
        /// subscriptions run on the publisher's thread.
        /// </summary>
        public PbxManager(
            ILogService logService,
            IEventAggregator eventAggregator,
            IUserPreferenceCacheService userPreferenceCacheService,
            IAudioDeviceManager audioDeviceManager,
            IContainerProvider container,
            ICallStore callStore,
            IContactsRepository contactsRepository,
            IDialogService dialogService,
            IRingtoneService ringtoneService,
            IButtonBoardService buttonBoardService,
            INotificationService notificationService,
            ICallProgressService callProgressService,
            IPbxDeviceValidator deviceValidator,
            ISipConfigSettings sipConfigSettings,
            IProcessorManager processorManager,
            IDispatcherProvider dispatcherProvider,
            IExtensionInfoCacheService extensionInfoCacheService,
            ICloudHubService cloudHubService,
            IPaginationFloatManager paginationFloatManager,
            IUIClickModeService uiClickModeService,
            IUserInfoCacheService userInfoCacheService)
        {
            _logService = logService;
            _eventAggregator = eventAggregator;
            _userPreferenceCacheService = userPreferenceCacheService;
            AudioDeviceManager = audioDeviceManager;
            _container = container;
            ContactsRepository = contactsRepository;
            _dialogService = dialogService;
            _ringtoneService = ringtoneService;
            _buttonBoardService = buttonBoardService;
            _notificationService = notificationService;
            _callProgressService = callProgressService;
            _deviceValidator = deviceValidator;
            _sipConfigSettings = sipConfigSettings;
            _processorManager = processorManager;
            CloudHubService = cloudHubService;
            _extensionInfoCacheService = extensionInfoCacheService;
            _paginationFloatManager = paginationFloatManager;
            _uiClickModeService = uiClickModeService;
            _userInfoCacheService = userInfoCacheService;
            CallStore = callStore;
            // The dispatcher is captured once. Button-board presses and RunOnUiThreadAsync are
            // marshalled through it.
            _dispatcher = dispatcherProvider.Dispatcher;

            // Unlike the call-manager handlers that OnLogin adds and OnLogoff removes, this
            // subscription and the aggregator subscriptions below stay for the object's lifetime.
            _buttonBoardService.PbxButtonPressed += ButtonBoardServiceOnPbxButtonPressed;
            eventAggregator.GetEvent<AutoAnswerEvent>().Subscribe(OnEnableAutoAnswer);
            eventAggregator.GetEvent<PbxRegistrationComplete>().Subscribe(OnRegistration, ThreadOption.UIThread);
            eventAggregator.GetEvent<PbxAudioSettingsChanged>().Subscribe(OnPbxSettingsChanged);
            eventAggregator.GetEvent<ToggleC2CPrivacy>().Subscribe(TogglePrivacyFromButtonBoard, ThreadOption.UIThread);
            // ContactConnect is also published by the private OnContactConnect overload that
            // button-board presses use. A contact press therefore goes through the aggregator and
            // comes back here before anything is dialled.
            eventAggregator.GetEvent<ContactConnect>().Subscribe(OnContactConnect);

            // Both collections are created once and only cleared on logoff, never replaced, so
            // bindings to them stay valid across logins.
            SpeedDials = new ObservableCollection<IPbxSpeedDialViewModel>();
            Extensions = new List<IPbxExtensionViewModel>();
        }

        #region Button Store & Privacy

        /// <summary>
        /// Resolved in OnLogin and set to null on logoff. Speed dials and extension view models
        /// receive the instance that is current when they are created.
        /// </summary>
        public IButtonStore ButtonStore { get; private set; }

        public bool IsPrivacyOn
        {
            get => _isPrivacyOn;
            // The button board hears about a change only when the value really changes.
            // OnRegistration writes the field directly and raises PropertyChanged itself, so the
            // default privacy loaded at registration reaches bindings but not the button board.
            private set
            {
                if (SetProperty(ref _isPrivacyOn, value))
                {
                    _buttonBoardService.OnC2CPrivacyChanged(value);
                }
            }
        }

        /// <summary>
        /// Does nothing unless CanTogglePrivacy was enabled at login. Local and button-board state
        /// are flipped first, then the call manager applies the new value. If _callManager is null,
        /// only the local and button-board state change.
        /// </summary>
        public void TogglePrivacy()
        {
            if (CanTogglePrivacy)
            {
                _logService.Kpi("C2C privacy toggled by user");
                var newValue = !IsPrivacyOn;
                IsPrivacyOn = newValue;
                _callManager?.SetPrivacy(newValue);
            }
        }

        public bool CanTogglePrivacy
        {
            get => _canTogglePrivacy;
            // A real change sends CloudHubService the current IsCisco value together with the new
            // flag. The IsCisco setter sends the same pair when the other value changes.
            private set
            {
                if (SetProperty(ref _canTogglePrivacy, value))
                {
                    CloudHubService.UpdateC2CType(IsCisco, value);
                }
            }
        }

        #endregion

        #region Registration & Login

        /// <summary>
        /// Recomputed from the service's full user-extension list on each registration, not from
        /// the list passed in. For example, one diverted extension out of three makes UseDivertIcon
        /// true.
        /// </summary>
        private void OnExtensionRegistered(List<IExtension> obj)
        {
            UseDivertIcon = _extensionService.UserExtensions.Any(d => d.IsDiverted);
        }

        /// <summary>
        /// Runs on the UI thread. Only the Success level counts as registered, and every
        /// PbxExtensionViewModel is given that same flag. Default privacy is reloaded only on
        /// success, and falls back to false while _callManager is null.
        /// </summary>
        private void OnRegistration(RegistrationStatusInfo registrationStatusInfo)
        {
            RegistrationStatusLevel = registrationStatusInfo.RegistrationStatusLevel;
            IsRegistered = registrationStatusInfo.RegistrationStatusLevel == RegistrationStatusLevel.Success;
            foreach (var extension in Extensions.OfType<PbxExtensionViewModel>())
            {
                extension.IsRegistered = IsRegistered;
            }
            if (IsRegistered)
            {
                _isPrivacyOn = _callManager?.GetDefaultPrivacy() ?? false;
                RaisePropertyChanged(nameof(IsPrivacyOn));
            }
        }

        /// <summary>
        /// The order of steps matters. Services are resolved before view models are built.
        /// Extensions exist before speed dials are validated against them. IsCisco is set before
        /// CloudHubService receives its buttons and before CanTogglePrivacy is derived from it.
        /// </summary>
        public void OnLogin()
        {
            _extensionService = _container.Resolve<IExtensionService>();
            ButtonStore = _container.Resolve<IButtonStore>();
            _lineManager = _container.Resolve<ILineManager>();
            _callManager = _container.Resolve<ICallManager>();
            _dndService = _container.Resolve<IDndService>();
            var pbxStartManager = _container.Resolve<IPbxStartManager>();

            // Subscribed before the view models are built, so any later registration refreshes
            // UseDivertIcon.
            _extensionService.RegisteredExtensions += OnExtensionRegistered;

            // ToList copies the extension sequence, so the loop walks a fixed snapshot.
            foreach (var extension in _extensionService.UserExtensions.ToList())
            {
                var viewModel = new PbxExtensionViewModel(_logService, this, ButtonStore, extension, _dialogService, _ringtoneService, _userPreferenceCacheService, _notificationService, _extensionInfoCacheService, CloudHubService, _paginationFloatManager, pbxStartManager, _uiClickModeService);
                // One appearance button is created up front for each configured appearance; for
                // example, NumberOfAppearance 4 gives four buttons. More buttons are generated
                // later when calls need more slots than exist.
                for (var i = 0; i < extension.NumberOfAppearance; i++)
                {
                    viewModel.GenerateAppearance();
                }
                Extensions.Add(viewModel);
            }
            // This is a deferred LINQ query over Extensions. It is re-evaluated on each use, so it
            // reflects later changes to the list, including the Clear in OnLogoff.
            OutboundExtensions = Extensions.Where(p => p.Extension.IsOutboundChannel);

            var contacts = ContactsRepository.Contacts.ToList();
            _logService.Info($"Creating speed dials from {contacts.Count} contacts");
            foreach (var contact in contacts)
            {
                CreateSpeedDial(contact);
            }

            _logService.Info($"{SpeedDials.Count} speed dials created");

            // These handlers look up Extensions with First, so they are attached only after the
            // extension view models exist.
            _callManager.CallUpdate += OnCallUpdate;
            _callManager.CallConnected += OnCallConnected;
            _callManager.EndCall += OnEndCall;
            _callManager.CallFailed += CallManagerOnCallFailed;
            _callManager.OnSharedLineUpdated += CallManagerOnSharedLineUpdated;
            _callManager.PrivacyUpdate += OnPrivacyUpdate;

            // A case-insensitive substring test on the configured provider string. A null or empty
            // provider gives false.
            IsCisco = !string.IsNullOrEmpty(_userPreferenceCacheService.Pbx.Provider) && _userPreferenceCacheService.Pbx.Provider.ToLowerInvariant().Contains("cisco");
            // Sends every speed dial and every pre-created appearance to CloudHubService as one
            // set. Appearances generated later are added one at a time with AddButton.
            CloudHubService.SetupButtons(SpeedDials.OfType<IDialPadItem>().Union(Extensions.SelectMany(e => e.Appearances)));
            CanTogglePrivacy = IsCisco && _userPreferenceCacheService.Pbx.IsPrivacyOn == PrivacyEnabledValue;
            _isLoggedIn = true;
        }

        /// <summary>
        /// Button-board cleanup runs first, so the call leaves CallStore.LiveCalls and the end
        /// events are published before its speed-dial and appearance links are cleared.
        /// </summary>
        private void OnEndCall(ICallModel callModel)
        {
            ButtonBoardEndCall(callModel);
            CallManagerOnEndCall(callModel);
        }

        /// <summary>
        /// The reverse order of OnEndCall: appearances are refreshed first, then the call model is
        /// told it has connected.
        /// </summary>
        private void OnCallConnected(ICallModel callModel)
        {
            CallManagerOnCallConnected(callModel);
            ButtonBoardOnCallConnected(callModel);
        }

        #endregion

        #region Service Properties

        public IAudioDeviceManager AudioDeviceManager { get; }
        public ICloudHubService CloudHubService { get; }

        #endregion

        #region Invoke Operations

        /// <summary>
        /// Returns without doing anything before login or while unregistered. With no call model it
        /// dials the contact; with a call model it applies the state-based action in AutoInvokePbx.
        /// In both cases the first speed dial for this contact then resets its selected extension.
        /// </summary>
        public void InvokeSpeedDial(IContactInfo contact, ICallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null, IExtension extensionToUse = null, PhoneNumberType? numberType = null, ICallWellDialPadButtonPad callWellDialPadButtonPad = null)
        {
            if (!_isLoggedIn)
            {
                return;
            }

            if (!_isRegistered)
            {
                return;
            }

            if (deviceTarget.HasValue)
            {
                SetDeviceForNextCall(deviceTarget.Value);
            }

            if (callModel == null)
            {
                // number stays null unless a specific number type was requested. Both
                // ConnectToContact calls below fall back to the contact's preferred number when
                // number is null or empty.
                string number = null;
                if (numberType != null)
                {
                    number = contact.GetPhoneNumber(numberType.Value);
                    if (contact.PreferredPhoneType != numberType.Value)
                    {
                        _logService.Kpi("Alternative Number used");
                    }
                }

                // Check if this is a contact card from dial pad. If it is, check if changing extension is disabled
                if (callWellDialPadButtonPad != null && callWellDialPadButtonPad.DisableChangingExtension)
                {
                    //Set the extension to the pad's extension        
                    extensionToUse = OutboundExtensions.FirstOrDefault(e => e.ExtensionNumber.Equals(callWellDialPadButtonPad.GetExtension()))?.Extension;
                }

                // When the dial-tone pad is open and the first appearance of its selected
                // extension is a PbxExtensionAppearanceViewModel, that extension wins. This also
                // overrides an extension taken from a pad that disables changing extension.
                var traderDialPadService = ButtonStore.GetTraderDialPadService();
                var dialPad = traderDialPadService.GetCallWellDialToneDialPadItem();

                if (traderDialPadService.IsDialPadOpen() && dialPad?.DialPadButtonPad.SelectedExtension.Appearances.FirstOrDefault() is PbxExtensionAppearanceViewModel extensionAppearance)
                {
                    _callManager.ConnectToContact(string.IsNullOrEmpty(number)?contact.PreferredNumber:number, contact.Name, contact.Id, contact.PreferredPhoneType, PbxConnectType.Speaker, invokeSource, extensionAppearance.ExtensionViewModel.Extension);
                }
                else
                {
                    _callManager.ConnectToContact(string.IsNullOrEmpty(number)?contact.PreferredNumber:number, contact.Name, contact.Id, contact.PreferredPhoneType, PbxConnectType.Speaker, invokeSource, extensionToUse);
                }
            }
            else
            {
                AutoInvokePbx(callModel, invokeSource);
            }

            SpeedDials.FirstOrDefault(x => x.Contact.Id == contact.Id)?.SetDefaultSelectedExtension();
        }

        /// <summary>
        /// The call state selects the action. Connected or Held hangs up. Ringing answers. Queued,
        /// OnHoldQueued and Dormant resume. ConferenceHeld resumes and On barges, unless every SIP
        /// instance is private, in which case a notice is published instead. All returns true for
        /// an empty instance list, so a call with no instances also gets the notice. Other states
        /// do nothing.
        /// </summary>
        private void AutoInvokePbx(ICallModel callModel, InvokeSource invokeSource)
        {
            if (callModel.CallState == CallUiStates.Connected || callModel.CallState == CallUiStates.Held)
            {
                ReleasePbx(callModel, invokeSource);
            }
            else if (callModel.CallState == CallUiStates.Ringing)
            {
                // The 'as CallModel' casts here and in the wrappers below pass null to the call
                // manager when the model is some other ICallModel implementation.
                _callManager.AcceptIncomingCall(callModel as CallModel, invokeSource);
            }
            else if(callModel.CallState == CallUiStates.Queued || callModel.CallState == CallUiStates.OnHoldQueued || callModel.CallState == CallUiStates.Dormant)
            {
                ResumePbx(callModel, invokeSource);
            }
            else if (callModel.CallState == CallUiStates.ConferenceHeld)
            {
                if (callModel.ExtendedSipInstances.All(i => i.IsPrivacyOn))
                {
                    _notificationService.Publish("Unable to barge. This call is set to private.", NotificationLevel.Attention);
                }
                else
                {
                    ResumePbx(callModel, invokeSource);
                }
            }
            else if (callModel.CallState == CallUiStates.On)
            {
                if (callModel.ExtendedSipInstances.All(i => i.IsPrivacyOn))
                {
                    _notificationService.Publish("Unable to barge. This call is set to private.", NotificationLevel.Attention);
                }
                else
                {
                    _callManager.BargeLine(callModel as CallModel, invokeSource);
                }
            }
        }

        public void ToggleDevice(ICallModel model, InvokeSource invokeSource)
        {
            _callManager.ToggleCallDevice(model as CallModel, invokeSource);
        }

        /// <summary>
        /// With no call, opens the dial-tone pad for this extension's number at the trader pad's
        /// open position. With a call, behaves like pressing a speed dial that has an existing
        /// call.
        /// </summary>
        public void InvokeExtensionAppearance(IExtension extension, ICallModel callModel, InvokeSource invokeSource, bool invokedFromCloudHub)
        {
            if (callModel == null)
            {
                ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.CallWell, ButtonStore.GetTraderDialPadService().OpenPosition, extension.Number, fromCloudHub: invokedFromCloudHub);
            }
            else
            {
                AutoInvokePbx(callModel, invokeSource);
            }
        }

        public void ReleasePbx(ICallModel callModel, InvokeSource invokeSource)
        {
            _callManager.HangUpCall(callModel as CallModel, ReleaseReason.User, invokeSource);
        }

        public void HoldPbx(ICallModel callModel, InvokeSource invokeSource)
        {
            // Unlike OnHoldCall, this passes false as the second HoldCall argument and then tries
            // to restore the default privacy.
            _callManager.HoldCall(callModel as CallModel, false, invokeSource);
            TryResetPrivacy();
        }

        public void ConferenceHoldPbx(ICallModel callModel, InvokeSource invokeSource, bool fromCloudHub = false)
        {
            _callManager.ConferenceHold(callModel as CallModel, invokeSource, fromCloudHub);
        }

        public void TransferHoldPbx(ICallModel callModel, InvokeSource invokeSource, bool fromCloudHub = false)
        {
            _callManager.TransferHold(callModel as CallModel, invokeSource, fromCloudHub);
        }

        public void CompleteConference(ICallModel callModel, InvokeSource invokeSource)
        {
            _callManager.CompleteConference(callModel as CallModel, invokeSource);
        }

        public void CompleteTransfer(ICallModel callModel)
        {
            _callManager.CompleteTransfer(callModel as CallModel);
        }

        public void InvokeNumber(AudioDeviceTarget targetDevice, IExtension extension, string number, PbxConnectType connectType, InvokeSource invokeSource, ICallHistoryEntry redialFrom)
        {
            //Configure a contact (if needed) with the number
            var contact = ContactsRepository.GetContact(number, null, string.Empty);
            
            // Unlike InvokeSpeedDial, this always applies the target device and checks neither
            // login nor registration.
            SetDeviceForNextCall(targetDevice);

            // The contact returned above supplies the name, id and phone type for the connect.
            // Only a Headset request is switched; Speaker and Handset requests keep their type.
            if (connectType == PbxConnectType.Headset && SpeedDials.Any(x => x.Contact.Id == contact.Id))
            {
                //Is a speed dial. Connect so it works with barge
                connectType = PbxConnectType.Speaker;
            }

            _callManager.ConnectToContact(number.GetContactPhoneNumber(), contact.FullName, contact.Id, contact.GetPhoneType(number), connectType, invokeSource, extension, redialFrom);
        }

        public void SendTone(ICallModel callModel, string tone)
        {
            _callManager.SendTone(callModel, tone);
        }

        /// <summary>
        /// For the three handled targets exactly one preselect flag ends up true. Any other target,
        /// such as Unknown, clears all three.
        /// </summary>
        private void SetDeviceForNextCall(AudioDeviceTarget targetDevice)
        {
            AudioDeviceManager.IsLeftHandsetPreselected = targetDevice == AudioDeviceTarget.LeftHandset;
            AudioDeviceManager.IsRightHandsetPreselected = targetDevice == AudioDeviceTarget.RightHandset;
            AudioDeviceManager.IsMicrophonePreselected = targetDevice == AudioDeviceTarget.Microphone;
        }

        public void ResumePbx(ICallModel callModel, InvokeSource invokeSource)
        {
            _callManager.ResumeCall(callModel as CallModel, invokeSource);
        }

        public void ToggleMute(ICallModel callModel)
        {
            _callManager.TryToggleMute(callModel as CallModel);
        }

        #endregion

        #region Call Events

        private void CallManagerOnCallFailed(ICallModel callModel, string text)
        {
            UpdateCall(callModel);
        }

        /// <summary>
        /// Speed-dial and appearance links are cleared only for calls still tracked in _calls. A
        /// privacy reset is attempted for every ended call that is not in ConferenceHeld, tracked
        /// or not.
        /// </summary>
        private void CallManagerOnEndCall(ICallModel callModel)
        {
            if (_calls.Remove(callModel))
            {
                foreach (var speedDial in SpeedDials)
                {
                    if (speedDial.CallModel == callModel)
                    {
                        speedDial.CallModel = null;
                        speedDial.RefreshState();
                    }
                }

                // First throws InvalidOperationException when no loaded extension has the call's
                // Extension number, so every tracked call must belong to a loaded extension.
                foreach (var appearance in Extensions.First(x => x.Extension.Number == callModel.Extension).Appearances)
                {
                    if (appearance.CallModel == callModel)
                    {
                        appearance.CallModel = null;
                        appearance.RefreshState();
                    }
                }
            }

            if (callModel.CallState != CallUiStates.ConferenceHeld)
            {
                TryResetPrivacy();
            }
        }

        /// <summary>
        /// A call not yet tracked is added and linked to its target speed dial and to appearance
        /// buttons. An update for a call already tracked goes to UpdateCall instead.
        /// </summary>
        private void CallManagerOnCallUpdate(ICallModel callModel)
        {
            if (!_calls.Contains(callModel))
            {
                _calls.Add(callModel);

                if (callModel.TargetSpeedDial != null)
                {
                    foreach (var speedDial in SpeedDials)
                    {
                        if (speedDial.Contact == callModel.TargetSpeedDial)
                        {
                            speedDial.CallModel = callModel;
                            speedDial.RefreshState();
                        }
                    }
                }

                var matchedExtension = Extensions.First(x => x.Extension.Number == callModel.Extension);

                // When _isCisco is false, the call takes the first appearance with no call. If
                // every appearance is busy, a new one is generated and registered with
                // CloudHubService; for example, two busy appearances lead to a third.
                if (!_isCisco)
                {
                    var availableAppearance = matchedExtension.Appearances.FirstOrDefault(a => a.CallModel == null);
                    if (availableAppearance != null)
                    {
                        availableAppearance.CallModel = callModel;
                        availableAppearance.RefreshState();
                    }
                    else
                    {
                        var newAppearance = matchedExtension.GenerateAppearance();
                        newAppearance.CallModel = callModel;
                        newAppearance.RefreshState();
                        CloudHubService.AddButton(newAppearance);
                    }

                    return;
                }

                // When _isCisco is true, each instance id greater than zero selects the appearance
                // at that 1-based position. Ids of zero or less, and a null ExtendedSipInstances,
                // bind no appearance.
                if (callModel.ExtendedSipInstances != null)
                {
                    var appearanceIds = callModel.ExtendedSipInstances.Select(x => x.CallInstanceId.GetInstanceId()).Where(i => i > 0).ToList();
                    foreach (var appearanceId in appearanceIds)
                    {
                        UpdateCiscoAppearance(callModel, matchedExtension, appearanceId);
                    }
                }
            }
            else
            {
                //Call already exists. Update the current appearance status rather than creating a new appearance
                UpdateCall(callModel);
            }
        }

        /// <summary>
        /// Refreshes everything bound to a tracked call. Untracked calls are ignored, which
        /// includes CallFailed for a call never seen through CallUpdate.
        /// </summary>
        private void UpdateCall(ICallModel callModel)
        {
            if (!_calls.Contains(callModel))
            {
                return;
            }
            var speedDial = SpeedDials.FirstOrDefault(s => s.CallModel == callModel);
            if (speedDial != null)
            {
                // An unlinked target speed dial releases the call but is still refreshed, so it
                // shows its idle state.
                if (callModel.TargetSpeedDialUnlinked)
                {
                    speedDial.CallModel = null;
                }

                speedDial.RefreshState();
            }

            var matchedExtension = Extensions.First(x => x.Extension.Number == callModel.Extension);
            if (!_isCisco)
            {
                // Same placement rule as a new call, except that an appearance already holding
                // this call is only refreshed, not rebound.
                var availableAppearance = matchedExtension.Appearances.FirstOrDefault(a => a.CallModel == callModel);
                if (availableAppearance == null)
                {
                    var nextAvailableAppearance = matchedExtension.Appearances.FirstOrDefault(a => a.CallModel == null);
                    if (nextAvailableAppearance != null)
                    {
                        nextAvailableAppearance.CallModel = callModel;
                        nextAvailableAppearance.RefreshState();
                    }
                    else
                    {
                        var newAppearance = matchedExtension.GenerateAppearance();
                        newAppearance.CallModel = callModel;
                        newAppearance.RefreshState();
                        CloudHubService.AddButton(newAppearance);
                    }
                }
                else
                {
                    availableAppearance.RefreshState();
                }
            }
            else
            {

                // Matches the call's current instance ids against the appearances already bound to
                // it, in three passes. Ids with no appearance yet are attached, ids already bound
                // are refreshed, and bound appearances whose id has gone are released. For
                // example, bound to 1 and 3 with current ids 3 and 4: 4 is attached, 3 is
                // refreshed and 1 is released.
                var appearanceIds = callModel.ExtendedSipInstances.Select(x =>
                    x.CallInstanceId.GetInstanceId()).Where(i => i > 0).ToList();

                var mappedAppearances =
                    matchedExtension.Appearances.Where(a => a.CallModel == callModel).ToList();
                foreach (var appearanceId in appearanceIds.Where(x =>
                             mappedAppearances.All(ma => ma.InstanceId != x)))
                {
                    UpdateCiscoAppearance(callModel, matchedExtension, appearanceId);
                }

                foreach (var appearanceId in appearanceIds.Where(x =>
                             mappedAppearances.Any(ma => ma.InstanceId == x)))
                {
                    // This relies on an appearance's InstanceId equalling its 1-based position in
                    // Appearances, so id n maps to ElementAt(n - 1).
                    matchedExtension.Appearances.ElementAt(appearanceId - 1).RefreshState();
                }

                foreach (var orphanedAppearance in mappedAppearances.Where(ma =>
                             !appearanceIds.Contains(ma.InstanceId)))
                {
                    orphanedAppearance.CallModel = null;
                    orphanedAppearance.RefreshState();
                }
            }

            RefreshContextMenu(callModel);
        }

        /// <summary>
        /// If the extension already has at least appearanceId buttons, the existing one is rebound.
        /// Otherwise just enough buttons are generated to reach that id, each is added to
        /// CloudHubService, and only the one whose InstanceId matches gets the call. For example, 2
        /// buttons and id 5 generate three buttons.
        /// </summary>
        private void UpdateCiscoAppearance(ICallModel callModel, IPbxExtensionViewModel matchedExtension, int appearanceId)
        {
            var appearanceCount = matchedExtension.Appearances.Count();
            if (appearanceCount >= appearanceId)
            {
                RefreshCiscoAppearanceCallModel(callModel, matchedExtension, appearanceId);
            }
            else
            {
                // create the relevant amount of buttons
                for (var j = 0; j < appearanceId-appearanceCount; j++)
                {
                    var newAppearance = matchedExtension.GenerateAppearance();
                    if(newAppearance.InstanceId == appearanceId)
                    {
                        newAppearance.CallModel = callModel;
                        newAppearance.RefreshState();
                    }
                    CloudHubService.AddButton(newAppearance);
                }
            }
        }

        private void RefreshCiscoAppearanceCallModel(ICallModel callModel, IPbxExtensionViewModel matchedExtension, int appearanceId)
        {
            // Overwrites any call the appearance held before.
            var appearance = matchedExtension.Appearances.ElementAt(appearanceId - 1);
            appearance.CallModel = callModel;
            appearance.RefreshState();
        }


        private void CallManagerOnCallConnected(ICallModel callModel)
        {
            UpdateCall(callModel);
        }

        /// <summary>
        /// Undoes OnLogin. Call-manager and extension handlers are removed and tracked calls, speed
        /// dials and extensions are cleared. The privacy flags are reset through their setters, so
        /// the button board and CloudHubService hear the change. Service references are nulled
        /// last, after the handlers that use them have been removed.
        /// </summary>
        public void OnLogoff()
        {
            _isLoggedIn = false;

            if (_callManager != null)
            {
                _callManager.CallUpdate -= OnCallUpdate;
                _callManager.CallConnected -= OnCallConnected;
                _callManager.EndCall -= OnEndCall;
                _callManager.CallFailed -= CallManagerOnCallFailed;
                _callManager.OnSharedLineUpdated -= CallManagerOnSharedLineUpdated;
                _callManager.PrivacyUpdate -= OnPrivacyUpdate;
                _callManager?.ResetDefaultPrivacyFlag();
            }

            if (_extensionService != null)
            {
                _extensionService.RegisteredExtensions -= OnExtensionRegistered;
            }

            _calls.Clear();
            SpeedDials.Clear();
            Extensions.Clear();
            // Going through the properties rather than the fields pushes false to CloudHubService
            // and the button board when either flag was true.
            CanTogglePrivacy = false;
            IsPrivacyOn = false;

            _callManager = null;
            _extensionService = null;
            _lineManager = null;
            ButtonStore = null;
        }

        /// <summary>
        /// A shared-line update only triggers a privacy reset attempt; appearances are not
        /// refreshed here.
        /// </summary>
        private void CallManagerOnSharedLineUpdated(ICallModel callModel)
        {
            TryResetPrivacy();
        }
        #endregion

        #region Propertes

        /// <summary>
        /// The setter is public. A real change updates CloudHubService and publishes
        /// AnyRegistrationComplete with the new value; setting the same value again publishes
        /// nothing.
        /// </summary>
        public bool IsRegistered
        {
            get => _isRegistered;
            set
            {
                if (SetProperty(ref _isRegistered, value))
                {
                    CloudHubService.UpdateC2CRegistration(value);
                    _eventAggregator.GetEvent<AnyRegistrationComplete>().Publish(IsRegistered);
                }
            }
        }

        public RegistrationStatusLevel RegistrationStatusLevel
        {
            get => _registrationStatusLevel;
            private set => SetProperty(ref _registrationStatusLevel, value);
        }

        public ObservableCollection<IPbxSpeedDialViewModel> SpeedDials { get; }

        public IList<IPbxExtensionViewModel> Extensions { get; }

        /// <summary>
        /// Null until OnLogin assigns the query.
        /// </summary>
        public IEnumerable<IPbxExtensionViewModel> OutboundExtensions { get; private set; }

        public IContactsRepository ContactsRepository { get; }

        public bool IsCisco
        {
            get => _isCisco;
            set
            {
                // A real change sends CloudHubService the new type together with the current
                // CanTogglePrivacy value.
                if (SetProperty(ref _isCisco, value))
                {
                    CloudHubService.UpdateC2CType(value, CanTogglePrivacy);
                }
            }
        }

        public bool UseDivertIcon
        {
            get => _useDivertIcon;
            set => SetProperty(ref _useDivertIcon, value);
        }

        /// <summary>
        /// Returns null for an unknown contact id. Otherwise the speed dial is built, validated and
        /// appended. Ids are not checked for duplicates, so adding the same contact twice gives two
        /// speed dials.
        /// </summary>
        public IPbxSpeedDialViewModel AddSpeedDial(long contactId)
        {
            var contact = ContactsRepository.GetContact(contactId);
            if (contact == null)
            {
                return null;
            }

            return CreateSpeedDial(contact);
        }

        private IPbxSpeedDialViewModel CreateSpeedDial(IContactInfo contact)
        {
            // The contact is passed with 'as ContactInfo', so any other IContactInfo
            // implementation reaches the view model as null.
            var speedDial = new PbxSpeedDialViewModel(_logService, this, ButtonStore, contact as ContactInfo, ContactsRepository, _dialogService, _notificationService, _paginationFloatManager, CloudHubService, _uiClickModeService, _userInfoCacheService);

            Validate(speedDial);

            SpeedDials.Add(speedDial);
            return speedDial;
        }

        /// <summary>
        /// Resets the selection when the contact's default outbound extension matches no loaded
        /// extension. With no extensions loaded, All is true, so every new speed dial is reset.
        /// </summary>
        private void Validate(PbxSpeedDialViewModel speedDial)
        {
            if (Extensions.All(x => x.ExtensionNumber != speedDial.Contact.DefaultOutboundExtension))
            {
                speedDial.SetDefaultSelectedExtension();
            }
        }

        /// <summary>
        /// Matches on the string form of the contact id, and an unknown id is ignored. A bound call
        /// is detached and refreshed before removal, while _calls keeps tracking it.
        /// </summary>
        public void RemoveSpeedDial(string id)
        {
            var speedDial = SpeedDials.FirstOrDefault(b => b.Contact.Id.ToString().Equals(id));
            if (speedDial != null)
            {
                if (speedDial.CallModel != null)
                {
                    speedDial.CallModel = null;
                    speedDial.RefreshState();
                }

                SpeedDials.Remove(speedDial);
            }
        }

        public ICallStore CallStore { get; }

        /// <summary>
        /// Only a Connected call on that device counts. A held or ringing call on the same device
        /// gives null.
        /// </summary>
        public ICallModel GetCallModelForDevice(AudioDeviceTarget device)
        {
            return _calls.FirstOrDefault(c =>c.DeviceTarget == device && c.CallState == CallUiStates.Connected);
        }

        /// <summary>
        /// Returns the first tracked call on the pad's open position in any state except Dormant
        /// and OnHoldQueued, in the order the calls were first seen.
        /// </summary>
        public ICallModel GetCallModelForDialPad(ICallWellDialPadButtonPad dialPad)
        {
            return _calls.FirstOrDefault(c => c.DeviceTarget == dialPad.DialPadService.OpenPosition && c.CallState != CallUiStates.Dormant && !(c.CallState == CallUiStates.OnHoldQueued));
        }

        public IExtension GetDefaultExtension()
        {
            return _lineManager.GetDefaultOutboundExtension();
        }
        
        public IEnumerable<string> GetOutboundExtensions()
        {
            return Extensions.Where(e => e.Extension.IsOutboundChannel).Select(x => x.Extension.Number);
            
        }

        public IExtension GetDefaultRegisteredExtension()
        {
            return _lineManager.GetRegisteredDefaultOutboundExtension();
        }
        
        /// <summary>
        /// On success, every speed dial reruns SetDefaultSelectedExtension. On failure no speed
        /// dial is touched and false is returned.
        /// </summary>
        public async Task<bool> SetDefaultExtension(C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtension extension, C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtension previousExtension)
        {
            var success = await _lineManager.SetDefaultOutboundExtension(extension, previousExtension);
            if (success)
            {
                //Refresh speed dial selected extension
                foreach (var speedDial in SpeedDials)
                {
                    speedDial.SetDefaultSelectedExtension();
                }
            }
            return success;
        }

        public C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtension GetExtensionOfContact(DrameNix.Contracts.Contacts.IContactInfo contact)
        {
            return _lineManager.GetExtensionFromNumber(contact.DefaultOutboundExtension);
        }

        /// <summary>
        /// Queues the action on the dispatcher captured in the constructor and awaits what
        /// BeginInvoke returns.
        /// </summary>
        public async Task RunOnUiThreadAsync(Action action)
        {
            await _dispatcher.BeginInvoke(action);
        }
        
        /// <summary>
        /// These checks pass the current conference and transfer legs from CallStore to the call
        /// model's own rules, so their results change as legs are set or cleared.
        /// </summary>
        public bool CanConferenceHold(ICallModel callModel)
        {
            return callModel.CanConferenceHold(CallStore.ConferenceLeg1, CallStore.TransferLeg1);
        }

        public bool CanHangUp(ICallModel callModel)
        {
            return callModel.CanHangUp(CallStore.TransferLeg2);
        }

        public bool CanHold(ICallModel callModel)
        {
            return callModel.CanHold(CallStore.ConferenceLeg2, CallStore.TransferLeg2);
        }

        public bool CanResume(ICallModel callModel)
        {
            // The same three states that AutoInvokePbx and the button board resume.
            return callModel.CallState == CallUiStates.Queued || callModel.CallState == CallUiStates.OnHoldQueued || callModel.CallState == CallUiStates.Dormant;
        }

        public bool CanTransferHold(ICallModel callModel)
        {
            return callModel.CanTransferHold(CallStore.ConferenceLeg1, CallStore.TransferLeg1);
        }

        public bool CanHangUpLeg2(ICallModel callModel)
        {
            // Allowed in every state except Offline and Barging.
            return callModel.CallState != CallUiStates.Offline && callModel.CallState != CallUiStates.Barging;
        }
        
        public bool CanCompleteConference(ICallModel callModel)
        {
            return callModel.CallState.CanCompleteConference();
        }

        public bool CanCompleteTransfer(ICallModel callModel)
        {
            return callModel.CanCompleteTransfer(CallStore.TransferLeg1, CallStore.TransferLeg2);
        }
        
        #endregion

        #region ButtonBoard Commands

        /// <summary>
        /// A press of the same index within 1000 ms is dropped without updating the stored time, so
        /// the window runs from the last accepted press. For example, presses at 0, 600 and 1100
        /// ms: 600 is dropped and 1100 is accepted. A different index always passes.
        /// </summary>
        private void ButtonBoardServiceOnPbxButtonPressed(PbxButtonPressedParameter parameter)
        {
            if (_previousPressedButtonBoardIndex == parameter.Index)
            {
                if ((DateTime.Now - _previousPressedButtonBoardTime).TotalMilliseconds <= 1000)
                {
                    // Drop button click if it is within 1000 ms of a previous click
                    return;
                }
            }

            _previousPressedButtonBoardTime = DateTime.Now;
            _previousPressedButtonBoardIndex = parameter.Index;

            // All work runs on the dispatcher. In order: select an extension when there is no
            // call, run the soft-key logic for the index, act on the call, then connect to the
            // contact whose id text equals ContactId. One press can do several of these.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                var callModel = parameter.CallModel as CallModel;
                if (callModel == null)
                {
                    ProcessSelectExtension(parameter.Extension);
                }
                
                ProcessPreselectKey(parameter.Index);

                if(callModel != null)
                {
                    ProcessSelectCallModel(callModel, parameter.InstanceId, parameter.Mute);
                }

                // This contact connect is published through the aggregator and handled by the
                // ConnectInfo overload, which applies the device and in-progress checks.
                var contact = ContactsRepository.Contacts.FirstOrDefault(c => c.Id.ToString().Equals(parameter.ContactId));
                if (contact is ContactInfo contactInfo)
                {
                    OnContactConnect(contact.Id, contact.PreferredNumber, contactInfo.Name, contact.PreferredPhoneType, PbxConnectType.Handset);
                }
                
            }));
        }

        /// <summary>
        /// The transfer key completes the transfer when both transfer legs exist and otherwise
        /// flips the Transfer preselect. The conference key does the same for conference legs. The
        /// next call press reads the preselect in ProcessSelectCallModel and clears it.
        /// </summary>
        private void ProcessPreselectKey(int index)
        {
            if (index == TransferSoftKey)
            {
                if (CallStore.ConferenceLeg1 != null)
                {
                    _notificationService.Publish("Please complete the Conference before continuing", NotificationLevel.Attention);
                }

                if (CallStore.TransferLeg1 != null && CallStore.TransferLeg2 != null)
                {
                    CompleteTransfer(CallStore.TransferLeg2);
                }
                else
                {
                    AudioDeviceManager.Transfer = !AudioDeviceManager.Transfer;
                }
            }

            if (index == ConferenceSoftKey)
            {
                if (CallStore.TransferLeg1 != null)
                {
                    _notificationService.Publish("Please complete the Transfer before continuing", NotificationLevel.Attention);
                }

                if (CallStore.ConferenceLeg1 != null && CallStore.ConferenceLeg2 != null)
                {
                    CompleteConference(CallStore.ConferenceLeg2, InvokeSource.ButtonBoardSoftKey);
                }
                else
                {
                    AudioDeviceManager.Conference = !AudioDeviceManager.Conference;
                }
            }

            if (index == DoNotDisturbSoftKey)
            {
                // Uses the DND service resolved in OnLogin.
                _dndService.TogglePbxDnd();
            }
        }

        private void SelectPbxDeviceTarget(object deviceTarget)
        {
            switch ((AudioDeviceTarget)deviceTarget)
            {
                case AudioDeviceTarget.Microphone:
                    AudioDeviceManager.IsMicrophonePreselected = true;
                    break;
                case AudioDeviceTarget.LeftHandset:
                    AudioDeviceManager.IsLeftHandsetPreselected = true;
                    break;
                case AudioDeviceTarget.RightHandset:
                    AudioDeviceManager.IsRightHandsetPreselected = true;
                    break;
            }
        }

        /// <summary>
        /// Internal (non-outbound) extension numbers are ignored. Any other non-empty number,
        /// including an unknown one, opens the dial-tone pad for it with no device target.
        /// </summary>
        private void ProcessSelectExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return;
            }

            var matchedExtension = Extensions.Any(e => !e.Extension.IsOutboundChannel && e.Extension.Number == extension);
            if (matchedExtension)
            {
                return;
            }

            ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.CallWell, AudioDeviceTarget.Unknown, extension);
        }

        private void ProcessSelectCallModel(CallModel callModel, int instance, bool mute)
        {
            if (callModel == null)
            {
                return;
            }

            // The press is blocked only when the pressed instance itself is private. The instance
            // is matched by comparing its CallInstanceId text with the number's string form.
            if (callModel.ExtendedSipInstances.Any(i => i.CallInstanceId == instance.ToString() && i.IsPrivacyOn))
            {
                return;
            }

            // A mute press toggles mute only on Connected or Held calls and never falls through to
            // the other actions.
            if (mute)
            {
                if (callModel.CallState == CallUiStates.Connected || callModel.CallState == CallUiStates.Held)
                {
                    _logService.Kpi("Mute from BB used");
                    _callManager.TryToggleMute(callModel);
                }
                return;
            }

            // Preselects are checked in the order HoldRingDown, Transfer, Conference. The first
            // one set is cleared even when its condition fails. For example, a Transfer press
            // followed by a press on a Ringing call clears Transfer without answering.
            if (AudioDeviceManager.HoldRingDown)
            {
                AudioDeviceManager.HoldRingDown = false;
                if (callModel.CanHold(CallStore.ConferenceLeg2, CallStore.TransferLeg2))
                {
                    _logService.Kpi("C2C Hold from BB used");
                    OnHoldCall(callModel, InvokeSource.ButtonBoardSoftKey);
                }
            }
            else if (AudioDeviceManager.Transfer)
            {
                AudioDeviceManager.Transfer = false;
                if (callModel.CallState == CallUiStates.Dormant)
                {
                    _logService.Kpi("C2C Resume from BB used");
                    OnResumeCall(callModel, InvokeSource.ButtonBoardSoftKey);
                }
                else if (CallStore.IsActiveOnUI(callModel) && CallStore.TransferLeg2 == null && CallStore.ConferenceLeg1 == null && CallStore.TransferLeg1 != callModel && callModel.CallState == CallUiStates.Connected && !callModel.IsConference && _sipConfigSettings.PbxProvider != PbxProviders.Avaya)
                {
                    // Reached only for a call that is active on the UI, Connected, not a
                    // conference and not already transfer leg 1, with no second transfer leg, no
                    // conference in progress, and a provider other than the excluded PbxProviders
                    // value.
                    _logService.Kpi("Transfer from BB used");
                    _callManager.TransferHold(callModel, InvokeSource.ButtonBoardSoftKey);
                }
            }
            else if (AudioDeviceManager.Conference)
            {
                AudioDeviceManager.Conference = false;
                // With the Conference preselect, an OnHoldQueued call is resumed instead of
                // joined.
                if (callModel.CallState == CallUiStates.OnHoldQueued)
                {
                    _logService.Kpi("C2C Resume from BB used");
                    OnResumeCall(callModel, InvokeSource.ButtonBoardSoftKey);
                }
                else if (CallStore.IsActiveOnUI(callModel) && CallStore.TransferLeg1 == null && CallStore.ConferenceLeg1 == null && callModel.CallState == CallUiStates.Connected && _sipConfigSettings.PbxProvider == PbxProviders.Cisco && !callModel.Is3WayConference)
                {
                    
                    // Starts a conference from a connected call, but only when no transfer or
                    // conference is under way, the provider check passes and the call is not
                    // already a three-way conference.
                    _logService.Kpi(_callManager.LargeConferenceEnabled ? "Large Conference from BB used" : "3Way Conference from BB used");
                    _callManager.ConferenceHold(callModel, InvokeSource.ButtonBoardSoftKey);
                }
                else if (CallStore.ConferenceLeg1 != null && CallStore.ConferenceLeg2 == null && _sipConfigSettings.PbxProvider == PbxProviders.Cisco)
                {
                    // With leg 1 set and leg 2 missing, the pressed call completes the conference.
                    // With large conferences any state that passes CanCompleteConference
                    // qualifies. Otherwise only Queued, Ringing, or Connected when CallStore
                    // allows a three-way join.
                    if (_callManager.LargeConferenceEnabled && callModel.CallState.CanCompleteConference())
                    {
                        CompleteConference(callModel, InvokeSource.ButtonBoardSoftKey);
                    }
                    else if (!_callManager.LargeConferenceEnabled && 
                             (callModel.CallState == CallUiStates.Queued ||
                             callModel.CallState == CallUiStates.Ringing ||
                             (callModel.CallState == CallUiStates.Connected && CallStore.CanJoin3WayBBConference(callModel))))
                    {
                        CompleteConference(callModel, InvokeSource.ButtonBoardSoftKey);
                    }
                }
            }
            else
            {
                // With no preselect, the action depends on state. Barging and Held hang up.
                // Connected moves to the preselected device, except for a second transfer or
                // conference leg, and hangs up when no device is preselected. Ringing answers, On
                // barges, ConferenceHeld resumes, and the queued states resume.
                switch (callModel.CallState)
                {
                    case CallUiStates.Barging:
                    case CallUiStates.Held:
                        OnHangUp(callModel, true);
                        break;
                    case CallUiStates.Connected:
                        if (AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.Unknown)
                        {
                            if (callModel != CallStore.TransferLeg2 && callModel != CallStore.ConferenceLeg2)
                            {
                                _callManager.ToggleCallDevice(callModel, InvokeSource.ButtonBoardSoftKey);
                            }
                        }
                        else
                        {
                            OnHangUp(callModel, true);
                        }

                        break;
                    case CallUiStates.Ringing:
                        OnAcceptCall(callModel);
                        break;
                    case CallUiStates.On:
                        OnAcceptUOnlineCall(callModel, InvokeSource.ButtonBoardSoftKey);
                        break;
                    case CallUiStates.ConferenceHeld:
                        OnAcceptUHeldCall(callModel, InvokeSource.ButtonBoardSoftKey);
                        break;
                    case CallUiStates.Queued:
                    case CallUiStates.Dormant:
                    case CallUiStates.OnHoldQueued:
                        _logService.Kpi("C2C Resume from BB used");
                        OnResumeCall(callModel, InvokeSource.ButtonBoardSoftKey);
                        break;
                }
            }
        }
        
        private void OnCallUpdate(ICallModel callModel)
        {
            // Appearance bookkeeping runs before the button-board update, so both see the same
            // model in turn.
            CallManagerOnCallUpdate(callModel);
            ButtonBoardOnCallUpdate(callModel);
        }
        
        private void ButtonBoardOnCallUpdate(ICallModel callModel)
        {
            if (callModel == null)
            {
                return;
            }
            // Copies the manager-level privacy onto the call. ShowPrivacy is true when all
            // instances are private, which includes a call with no instances.
            callModel.IsPrivacyOn = IsPrivacyOn;
            callModel.ShowPrivacy = callModel.ExtendedSipInstances.All(i => i.IsPrivacyOn);

            var ids = callModel.ExtendedSipInstances.Select(esi => esi.CallInstanceId).ToList();
            // Ids are sorted as strings, so "10" sorts before "9": ids 9 and 10 give "Call: 10,9".
            // No ids give an empty string.
            ids.Sort();
            var instanceFormat = string.Join(",", ids);
            callModel.CallInstanceId = string.IsNullOrEmpty(instanceFormat) ? string.Empty : CallInstanceText + instanceFormat;

            // Start Call is logged and the call added to LiveCalls only on first sight. Every
            // update ends any click action in progress.
            if (!CallStore.LiveCalls.Contains(callModel))
            {
                LogCallInfo(callModel, "Start Call");
                CallStore.LiveCalls.Add(callModel);
            }
                
            _callProgressService.StopExecutingClickAction();
        }

        private void TogglePrivacyFromButtonBoard(object a)
        {
            TogglePrivacy();
        }

        private void OnPrivacyUpdate(bool on)
        {
            // Updates local state and the button board but does not call SetPrivacy back to the
            // call manager.
            _logService.Kpi("C2C privacy toggled " + (on ? "on" : "off") + " from CUCM");
            IsPrivacyOn = on;
        }

        private void TryResetPrivacy()
        {
            // Resets privacy only when toggling is allowed, the current value differs from the
            // default, and no tracked call is Barging, Ringing, Held, Connected, Dormant or
            // OnHoldQueued. For example, a private call put on hold keeps privacy on, because the
            // held call is still tracked.
            if (_callManager == null || !CanTogglePrivacy || IsPrivacyOn == _callManager.GetDefaultPrivacy() || _calls.Any(c => c.CallState == CallUiStates.Barging || c.CallState == CallUiStates.Ringing || c.CallState == CallUiStates.Held || c.CallState == CallUiStates.Connected || c.CallState == CallUiStates.Dormant || c.CallState == CallUiStates.OnHoldQueued))
            {
                return;
            }
            var defaultPrivacy = _callManager.GetDefaultPrivacy();
            _callManager.SetPrivacy(defaultPrivacy);
            IsPrivacyOn = defaultPrivacy;
        }

        private void ButtonBoardOnCallConnected(ICallModel callModel)
        {
            // The explicit cast throws InvalidCastException if the model does not implement
            // ICallModelBase.
            if (callModel != null)
            {
                ((ICallModelBase) callModel).CallConnected();
            }
        }

        private void ButtonBoardEndCall(ICallModel callModel)
        {
            // The click action is cleared first, even for a null call, so a press that ended a
            // call is not left blocking later presses.
            _callProgressService.StopExecutingClickAction();
            
            if (callModel == null)
            {
                return;
            }
            
            LogCallInfo(callModel, "Stop Call");

            // Whether the call was active on the UI is checked before it leaves LiveCalls.
            // PbxCallEnded and the balloon close below are published for every non-null ended
            // call.
            if (CallStore.IsActiveOnUI(callModel))
            {
                _eventAggregator.GetEvent<ActiveCallEnded>().Publish(callModel.UniqueCallIdentifier);
            }
            CallStore.LiveCalls.Remove(callModel);

            callModel.StopCall();
            
            _eventAggregator.GetEvent<PbxCallEnded>().Publish(callModel.UniqueCallIdentifier);

            //Close Call Alert
            _eventAggregator.GetEvent<DialToneCloseBalloon>().Publish(callModel.CallId);
        }
        
        private void OnEnableAutoAnswer(int enable)
        {
            try
            {
                // The phone config is written and applied only when the value differs. Any
                // exception is caught and written to the console.
                if (_processorManager.CAbtoPhoneClass.Config.AutoAnswerEnabled != enable)
                {
                    _processorManager.CAbtoPhoneClass.Config.AutoAnswerEnabled = enable;
                    _processorManager.CAbtoPhoneClass.ApplyConfig();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private void OnPbxSettingsChanged(PbxAudioSettings pbxSettings)
        {
            if (pbxSettings == null)
            {
                return;
            }

            // Settings can arrive before login, while _callManager is null; they are skipped then.
            _callManager?.UpdateAudioSettings(pbxSettings.Aec, pbxSettings.NoiseSuppression, pbxSettings.Agc);
        }

        private void OnContactConnect(long contactId, string preferredNumber, string farEndContactName, PhoneNumberType phoneNumberType, PbxConnectType connectType)
        {
            // Packs the arguments into a ConnectInfo and publishes it for the subscriber added in
            // the constructor.
            _eventAggregator.GetEvent<ContactConnect>().Publish(new ConnectInfo
            {
                PreferredNumber = preferredNumber, 
                ContactId = contactId,
                FarEndContactName = farEndContactName,
                PhoneNumberType = phoneNumberType,
                ConnectType = connectType
            });
        }

        private void OnContactConnect(ConnectInfo connectInfo)
        {
            var number = connectInfo?.PreferredNumber?.GetContactPhoneNumber();
       
            // Nothing is dialled when the number is missing, the device validator refuses, or a
            // click action is already running.
            if (number == null || !_deviceValidator.CanMakeCall() || _callProgressService.IsExecutingClickAction)
            {
                return;
            }

            // Marked before dialling, so repeat presses are ignored until ButtonBoardOnCallUpdate
            // or ButtonBoardEndCall stops the click action.
            _callProgressService.StartExecutingClickAction();
            
            _callManager.ConnectToContact(number, connectInfo.FarEndContactName, connectInfo.ContactId, connectInfo.PhoneNumberType, connectInfo.ConnectType, InvokeSource.ButtonBoardSoftKey);
        }
        
        #endregion

        #region Invoke Operations

        private void OnHangUp(CallModel callModel, bool fromBB = false)
        {
            // The click-action flag guards against repeat presses. fromBB selects UserButton with
            // ButtonBoardSoftKey; otherwise User with PbxMenuItem.
            if (_callProgressService.IsExecutingClickAction)
            {
                return;
            }
            LogCallInfo(callModel, "Hangup");
            _callProgressService.StartExecutingClickAction();
            _callManager.HangUpCall(callModel, fromBB?ReleaseReason.UserButton : ReleaseReason.User, fromBB?InvokeSource.ButtonBoardSoftKey:InvokeSource.PbxMenuItem);
            TryResetPrivacy();
        }

        private void OnHoldCall(CallModel callModel, InvokeSource invokeSource)
        {
            LogCallInfo(callModel, "Hold Call");
            // Passes true as the second HoldCall argument, and no privacy reset follows, unlike
            // HoldPbx.
            _callManager.HoldCall(callModel, true, invokeSource);
        }
       
        private void OnResumeCall(CallModel callModel, InvokeSource invokeSource)
        {
            LogCallInfo(callModel, "Resume Call");
            _callManager.ResumeCall(callModel, invokeSource);
        }

        private void OnAcceptCall(CallModel callModel)
        {
            // The three accept helpers share this guard and start the click action before calling
            // the call manager, so they are ignored while another click action runs.
            if (!_deviceValidator.CanMakeCall() || _callProgressService.IsExecutingClickAction)
            {
                return;
            }
            _callProgressService.StartExecutingClickAction();
            LogCallInfo(callModel, "Accept Incoming Call");
            _callManager.AcceptIncomingCall(callModel, InvokeSource.ButtonBoardSoftKey);
        }

        private void OnAcceptUOnlineCall(CallModel callModel, InvokeSource invokeSource)
        {
            if (!_deviceValidator.CanMakeCall() || _callProgressService.IsExecutingClickAction)
            {
                return;
            }
            _callProgressService.StartExecutingClickAction();
            LogCallInfo(callModel, "Accept UOnline");
            _callManager.BargeLine(callModel, invokeSource);
       }

        private void OnAcceptUHeldCall(CallModel callModel, InvokeSource invokeSource)
        {
            if (!_deviceValidator.CanMakeCall() || _callProgressService.IsExecutingClickAction)
            {
                return;
            }
            _callProgressService.StartExecutingClickAction();
            LogCallInfo(callModel, "Accept UHeld Call");
            _callManager.ResumeCall(callModel, invokeSource);
         }

        private void LogCallInfo(ICallModel callModel, string action)
        {
            if (callModel == null)
            {
                return;
            }
            const char SEP = '-';
            // One info line with call id, action, connected number and contact name, separated by
            // '-'. A null call logs nothing.
            var logInfo =
                $"CallId:{callModel.UniqueCallIdentifier} " +
                $"{SEP} Action:{action} " +
                $"{SEP} ExtensionNumber:{callModel.ConnectedNumber}"+ 
                $" {SEP} ContactName:{callModel.ContactName}";
            _logService.Info(logInfo);
        }

        public void RefreshContextMenu(ICallModel callModel)
        {
            if (callModel == null)
            {
                return;
            }

            // A call with a linked target speed dial gets that speed dial if it is present, and
            // otherwise keeps its current SpeedDial. Any other call gets the first appearance
            // bound to it, and LineAppearance becomes null when none is bound.
            if (callModel.TargetSpeedDial != null && !callModel.TargetSpeedDialUnlinked)
            {
                var speedDial = SpeedDials.FirstOrDefault(p => p.Contact == callModel.TargetSpeedDial);
                if (speedDial != null)
                {
                    callModel.SpeedDial = speedDial;
                }
            }
            else
            {
                var lineAppearance =
                    Extensions.SelectMany(a => a.Appearances)
                        .FirstOrDefault(p => p.CallModel == callModel);
                {
                    callModel.LineAppearance = lineAppearance;
                }
            }
        }


        public void AcceptCallAsync(string callId)
        {
            // Looks up the call by id in CallStore and answers it without the device or
            // click-action checks that OnAcceptCall applies.
            _callManager.AcceptIncomingCall(CallStore.GetCallModelFromCallId(callId), InvokeSource.PbxMenuItem);
        }

        public void SilenceCall(string callId)
        {
            _callManager.SilenceCall(callId);
        }

        #endregion
    }
}
