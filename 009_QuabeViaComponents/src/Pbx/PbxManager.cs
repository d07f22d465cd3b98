using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts;
using DalbeDex.Common;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.CallManager.LineManager;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Components.Services.PbxServices;
using DalbeDex.Common.Components.Services.SipServices;
using DalbeDex.Common.Events;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Contacts.Pbx;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;
using DrameNix.Common.Services;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using DrameNix.Contracts;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Ioc;
using Prism.Mvvm;
using QuabeVia.Components.Pbx;
using Prism.Events;
using Prism.Services.Dialogs;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using PbxConnectType = C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.PbxConnectType;

namespace QuabeVia.Components.Pbx
{
    public class PbxManager : BindableBase, IPbxManager, ISpeedDialExtensionManager<IPbxSpeedDialViewModel, IPbxExtensionViewModel>, IRegistrable
    {
        private readonly ILogService _logService;
        private readonly IList<ICallModel> _calls = new List<ICallModel>();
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
        private bool _isLoggedIn;
        private bool _isRegistered;
        private bool _isCisco;
        private bool _useDivertIcon;
        private int _previousPressedButtonBoardIndex = -1;
        private readonly IDispatcher _dispatcher;
        private RegistrationStatusLevel _registrationStatusLevel;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly IUIClickModeService _uiClickModeService;
        private DateTime _previousPressedButtonBoardTime = DateTime.Now;
        private bool _canTogglePrivacy;
        private bool _isPrivacyOn;
        private IDndService _dndService;

        public PbxManager(ILogService logService, IEventAggregator eventAggregator,
            IUserPreferenceCacheService userPreferenceCacheService, IAudioDeviceManager audioDeviceManager,
            IContainerProvider container, ICallStore callStore, IContactsRepository contactsRepository,
            IDialogService dialogService, IRingtoneService ringtoneService, IButtonBoardService buttonBoardService,
            INotificationService notificationService, ICallProgressService callProgressService,
            IPbxDeviceValidator deviceValidator, ISipConfigSettings sipConfigSettings,
            IProcessorManager processorManager, IDispatcherProvider dispatcherProvider, IExtensionInfoCacheService extensionInfoCacheService, 
            ICloudHubService cloudHubService, IOutlookService outlookService, IPaginationFloatManager paginationFloatManager, IUIClickModeService uiClickModeService)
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
            CallStore = callStore;
            _dispatcher = dispatcherProvider.Dispatcher;
            _buttonBoardService.PbxButtonPressed += ButtonBoardServiceOnPbxButtonPressed;
            eventAggregator.GetEvent<AutoAnswerEvent>().Subscribe(OnEnableAutoAnswer);
            eventAggregator.GetEvent<PbxRegistrationComplete>().Subscribe(OnRegistration, ThreadOption.UIThread);
            eventAggregator.GetEvent<PbxAudioSettingsChanged>().Subscribe(OnPbxSettingsChanged);
            eventAggregator.GetEvent<ToggleC2CPrivacy>().Subscribe(TogglePrivacyFromButtonBoard, ThreadOption.UIThread);
            eventAggregator.GetEvent<ContactConnect>().Subscribe(OnContactConnect);
            SpeedDials = new ObservableCollection<IPbxSpeedDialViewModel>();
            Extensions = new List<IPbxExtensionViewModel>();
            OutlookService = outlookService;
        }

        public IButtonStore ButtonStore { get; private set; }

        public bool IsPrivacyOn
        {
            get => _isPrivacyOn;
            private set
            {
                if (SetProperty(ref _isPrivacyOn, value))
                    _buttonBoardService.OnC2CPrivacyChanged(value);
            }
        }

        public void TogglePrivacy()
        {
            if (CanTogglePrivacy)
            {
                _logService.Kpi("C2C privacy toggled by user");
                var isPrivacyOn = !IsPrivacyOn;
                IsPrivacyOn = isPrivacyOn;
                _callManager?.SetPrivacy(isPrivacyOn);
            }
        }

        public bool CanTogglePrivacy
        {
            get => _canTogglePrivacy;
            private set
            {
                if (SetProperty(ref _canTogglePrivacy, value))
                    CloudHubService.UpdateC2CType(IsCisco, value);
            }
        }

        private void OnExtensionRegistered(List<IExtension> obj)
        {
            UseDivertIcon = _extensionService.UserExtensions.Any(d => d.IsDiverted);
        }

        private void OnRegistration(RegistrationStatusInfo registrationStatusInfo)
        {
            RegistrationStatusLevel = registrationStatusInfo.RegistrationStatusLevel;
            IsRegistered = registrationStatusInfo.RegistrationStatusLevel == RegistrationStatusLevel.registered;
            foreach (var extension in Extensions.OfType<PbxExtensionViewModel>())
            {
                extension.IsRegistered = IsRegistered;
            }

            // Set the initial privacy on when registration was made
            if (IsRegistered)
            {
                // Privacy is set from the backing field so the setter's button-board notification
                // is skipped at registration; only the binding is refreshed.
                _isPrivacyOn = _callManager?.GetDefaultPrivacy() ?? false;
                RaisePropertyChanged(nameof(IsPrivacyOn));
            }
        }

        /// <summary>
        /// Resolves session services, builds the extension and speed-dial buttons, then subscribes
        /// to call events. Speed dials are created after Extensions is filled because Validate
        /// checks against it.
        /// </summary>
        public void OnLogin()
        {
            _extensionService = _container.Resolve<IExtensionService>();
            ButtonStore = _container.Resolve<IButtonStore>();
            _lineManager = _container.Resolve<ILineManager>();
            _callManager = _container.Resolve<ICallManager>();
            _dndService = _container.Resolve<IDndService>();
            var pbxStartManager = _container.Resolve<IPbxStartManager>();
            _extensionService.RegisteredExtensions += OnExtensionRegistered;

            foreach (var userExtension in _extensionService.UserExtensions.ToList())
            {
                var pbxExtensionViewModel = new PbxExtensionViewModel(_logService, this, ButtonStore,
                    userExtension, _dialogService,
                    _ringtoneService, _userPreferenceCacheService,
                    _notificationService, _extensionInfoCacheService,
                    CloudHubService, _paginationFloatManager, pbxStartManager, _uiClickModeService);
                // Pre-creates the configured number of appearance buttons per extension; calls can
                // add more later.
                for (var i = 0; i < userExtension.NumberOfAppearance; i++)
                {
                    pbxExtensionViewModel.GenerateAppearance();
                }
                Extensions.Add(pbxExtensionViewModel);
            }

            OutboundExtensions = Extensions.Where(p => p.Extension.IsOutboundChannel);
            var contacts = ContactsRepository.Contacts.ToList();
            _logService.Info($"Creating speed dials from {contacts.Count} contacts");

            foreach (var contact in contacts)
            {
                CreateSpeedDial(contact);
            }

            _logService.Info($"{SpeedDials.Count} speed dials created");

            _callManager.CallUpdate += OnCallUpdate;
            _callManager.CallConnected += OnCallConnected;
            _callManager.EndCall += OnEndCall;
            _callManager.CallFailed += CallManagerOnCallFailed;
            _callManager.OnSharedLineUpdated += CallManagerOnSharedLineUpdated;
            _callManager.PrivacyUpdate += OnPrivacyUpdate;
            // Cisco is detected from the configured provider name, case-insensitively.
            IsCisco = !string.IsNullOrEmpty(_userPreferenceCacheService.Pbx.Provider) &&
                      _userPreferenceCacheService.Pbx.Provider.ToLowerInvariant().Contains("cisco");
            CloudHubService.SetupButtons(SpeedDials.OfType<IDialPadItem>()
                .Union(Extensions.SelectMany(e => e.Appearances)));
            // Privacy toggling is only available on Cisco with the privacy setting "1"; it is set
            // after IsCisco so the CloudHub update carries both flags.
            CanTogglePrivacy = IsCisco &&
                               _userPreferenceCacheService.Pbx.IsPrivacyOn == "1";
            _isLoggedIn = true;
        }

        /// <summary>
        /// Button-board cleanup runs before the call is removed from the buttons so LiveCalls and
        /// ended events reflect the call before it is dropped.
        /// </summary>
        private void OnEndCall(CallModel callModel)
        {
            ButtonBoardEndCall(callModel);
            CallManagerOnEndCall(callModel);
        }

        /// <summary>
        /// The buttons are bound to the call before the button-board model is told it connected.
        /// </summary>
        private void OnCallConnected(CallModel callModel)
        {
            CallManagerOnCallConnected(callModel);
            ButtonBoardOnCallConnected(callModel);
        }

        public IAudioDeviceManager AudioDeviceManager { get; }
        public ICloudHubService CloudHubService { get; }

        public void InvokeSpeedDial(ContactInfo contact, ICallModel callModel, InvokeSource invokeSource,
            AudioDeviceTarget? deviceTarget = null, IExtension extensionToUse = null, PhoneNumberType? numberType = null, ICallWellDialPadButtonPad callWellDialPadButtonPad = null)
        {
            // Speed dials do nothing until logged in and registered.
            if (!_isLoggedIn || !_isRegistered) return;
            if (deviceTarget != null)
                SetDeviceForNextCall(deviceTarget.Value);
            if (callModel == null)
            {
                string phoneNumber = null;
                if (numberType != null)
                {
                    phoneNumber = contact.GetPhoneNumber(numberType.GetValueOrDefault());

                    if (contact.PreferredPhoneType != numberType)
                    {
                        _logService.Kpi("Alternative Number used");
                    }
                }

                // A call-well pad that forbids changing extension dials on the outbound extension
                // matching its own number, or none if no match.
                if (callWellDialPadButtonPad?.DisableChangingExtension??false)
                {
                    extensionToUse = OutboundExtensions.FirstOrDefault(e => e.ExtensionNumber.Equals(callWellDialPadButtonPad?.GetExtension()))?.Extension;
                }

                var traderDialPadService = ButtonStore.GetTraderDialPadService();
                var extension = traderDialPadService.GetCallWellDialToneDialPadItem();
                // When the dial-tone pad is open with a PBX appearance selected, its extension
                // overrides extensionToUse.
                if (traderDialPadService.IsDialPadOpen() && extension is not null && extension.DialPadButtonPad.SelectedExtension.Appearances.FirstOrDefault() is PbxExtensionAppearanceViewModel
                             pbxExtensionAppearanceViewModel)
                {
                    _callManager.ConnectToContact(
                        string.IsNullOrEmpty(phoneNumber) ? contact.PreferredNumber : phoneNumber, contact.Name, contact.Id,
                        contact.PreferredPhoneType, PbxConnectType.ClickToCall, invokeSource,
                        pbxExtensionAppearanceViewModel.ExtensionViewModel.Extension);
                }
                else
                {
                    _callManager.ConnectToContact(
                        string.IsNullOrEmpty(phoneNumber) ? contact.PreferredNumber : phoneNumber, contact.Name, contact.Id,
                        contact.PreferredPhoneType, PbxConnectType.ClickToCall, invokeSource,
                        extensionToUse);
                }
                
            }
            else
            {
                AutoInvokePbx(callModel, invokeSource);
            }

            // After each use the speed dial returns to its default extension.
            SpeedDials.FirstOrDefault(x => x.Contact.Id == contact.Id)?.SetDefaultSelectedExtension();
        }

        /// <summary>
        /// Maps one press on a call button to the action for its state: hang up, answer, resume, or
        /// barge.
        /// </summary>
        private void AutoInvokePbx(ICallModel callModel, InvokeSource invokeSource)
        {
            if (callModel.CallState == CallUiStates.Active || callModel.CallState == CallUiStates.Ringing)
            {
                ReleasePbx(callModel, invokeSource);
            }
            else if (callModel.CallState == CallUiStates.IncomingRinging)
            {
                _callManager.AcceptIncomingCall(callModel as CallModel, invokeSource);
            }
            else if (callModel.CallState == CallUiStates.HeldLocally || callModel.CallState == CallUiStates.HeldConference || callModel.CallState == CallUiStates.HeldTransfer)
            {
                ResumePbx(callModel, invokeSource);
            }
            else if (callModel.CallState == CallUiStates.HeldRemote)
            {
                // Remote-held and other-party calls cannot be taken when every instance is
                // private; with no instances All is true, so they are blocked too.
                if (callModel.ExtendedSipInstances.All(i => i.IsPrivacyOn))
                {
                    _notificationService.Publish(
                        "Unable to barge. This call is set to private.",
                        NotificationLevel.Warning);
                    return;
                }

                ResumePbx(callModel, invokeSource);
            }
            else if (callModel.CallState == CallUiStates.UOnline)
            {
                if (callModel.ExtendedSipInstances.All(i => i.IsPrivacyOn))
                {
                    _notificationService.Publish(
                        "Unable to barge. This call is set to private.",
                        NotificationLevel.Warning);
                    return;
                }

                _callManager.BargeLine(callModel as CallModel, invokeSource);
            }
        }

        public void ToggleDevice(ICallModel model, InvokeSource invokeSource)
        {
            _callManager.ToggleCallDevice(model as CallModel, invokeSource);
        }

        public void InvokeExtensionAppearance(IExtension extension, ICallModel callModel, InvokeSource invokeSource, bool invokedFromCloudHub)
        {
            if (callModel == null)
            {
                ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.HotLineButton, ButtonStore.GetTraderDialPadService().OpenPosition, extension.Number, null, invokedFromCloudHub);
            }
            else
            {
                AutoInvokePbx(callModel, invokeSource);
            }
        }

        public void ReleasePbx(ICallModel callModel, InvokeSource invokeSource)
        {
            _callManager.HangUpCall(callModel as CallModel, ReleaseReason.LocalHangUp, invokeSource);
        }

        public void HoldPbx(ICallModel callModel, InvokeSource invokeSource)
        {
            _callManager.HoldCall(callModel as CallModel, false, invokeSource);
            // Holding may leave no live call, which lets privacy return to the default.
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

        public void InvokeNumber(AudioDeviceTarget targetDevice, IExtension extension, string number,
            PbxConnectType connectType, InvokeSource invokeSource, ICallHistoryEntry redialFrom)
        {
            // The contact's name, id and phone type are used, so GetContact must return a contact
            // even for unknown numbers.
            var contact = ContactsRepository.GetContact(number);
            SetDeviceForNextCall(targetDevice);
            _callManager.ConnectToContact(number.GetContactPhoneNumber(), contact.FullName, contact.Id,
                contact.GetPhoneType(number), connectType, invokeSource, extension, redialFrom);
        }

        public void SendTone(CallModel callModel, string tone)
        {
            _callManager.SendTone(callModel, tone);
        }

        /// <summary>
        /// Exactly one preselect flag is set; the others are cleared, so None clears all three.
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

        private void CallManagerOnCallFailed(CallModel callModel, string text)
        {
            UpdateCall(callModel);
        }

        /// <summary>
        /// Releases the call's buttons only if it was tracked; privacy is reset afterwards except
        /// when the call was held remotely.
        /// </summary>
        private void CallManagerOnEndCall(CallModel callModel)
        {
            // When a call is ending - remove this call from button boards
            if (_calls.Remove(callModel))
            {
                foreach (var button in SpeedDials)
                {
                    if (button.CallModel == callModel)
                    {
                        button.CallModel = null;
                        button.RefreshState();
                    }
                }

                // First throws if the call's extension number is not one of the user's extensions.
                foreach (var button in Extensions.First(a=> a.Extension.Number == callModel.Extension).Appearances)
                {
                    if (button.CallModel == callModel)
                    {
                        button.CallModel = null;
                        button.RefreshState();
                    }
                }
            }

            // Runs even for untracked calls, so an end event always gets a chance to restore
            // default privacy.
            if (callModel.CallState != CallUiStates.HeldRemote)
            {
                TryResetPrivacy();
            }
        }

        /// <summary>
        /// First update for a call adds it to _calls and binds it to its speed-dial and line
        /// buttons; later updates go through UpdateCall.
        /// </summary>
        private void CallManagerOnCallUpdate(CallModel callModel)
        {
            if (!_calls.Contains(callModel))
            {
                _calls.Add(callModel);
                if (callModel.TargetSpeedDial != null)
                {
                    foreach (var button in SpeedDials)
                    {
                        if (button.Contact == callModel.TargetSpeedDial)
                        {
                            button.CallModel = callModel;
                            button.RefreshState();
                        }
                    }
                }

                // First throws if no extension has the call's number, so every call is expected to
                // belong to a known user extension.
                var matchedExtension = Extensions.First(x => x.Extension.Number == callModel.Extension);

                // Non-Cisco lines take the first free appearance, growing the extension by one
                // button when all are busy.
                if (!_isCisco)
                {
                    var appearance = matchedExtension.Appearances.FirstOrDefault(a => a.CallModel == null);
                    if (appearance != null)
                    {
                        appearance.CallModel = callModel;
                        appearance.RefreshState();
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
                    // Cisco lines map the call to appearances by SIP instance number; ids of 0 or
                    // below are skipped.
                    if (callModel.ExtendedSipInstances != null)
                        foreach (var appearanceId in callModel.ExtendedSipInstances
                                     .Select(x => x.CallInstanceId.GetInstanceId()).Where(i => i > 0).ToList())
                        {
                            UpdateCiscoAppearance(callModel, matchedExtension, appearanceId);
                        }
                }
            }
            else
            {
                UpdateCall(callModel);
            }
        }

        /// <summary>
        /// Ignores calls not yet in _calls, so a failed or connected event for an unknown call
        /// changes nothing.
        /// </summary>
        private void UpdateCall(CallModel callModel)
        {
            if (!_calls.Contains(callModel))
            {
                return;
            }

            var speedDial = SpeedDials.FirstOrDefault(s => s.CallModel == callModel);
            if (speedDial != null)
            {
                // An unlinked target speed dial releases the button but still refreshes it so it
                // redraws idle.
                if (callModel.TargetSpeedDialUnlinked)
                    speedDial.CallModel = null;
                speedDial.RefreshState();
            }

            var matchedExtension = Extensions.First(x => x.Extension.Number == callModel.Extension);

            if (!_isCisco)
            {
                var appearance = matchedExtension.Appearances.FirstOrDefault(a => a.CallModel == callModel);
                if (appearance == null)
                {
                    var freeAppearance = matchedExtension.Appearances.FirstOrDefault(a => a.CallModel == null);
                    if (freeAppearance != null)
                    {
                        freeAppearance.CallModel = callModel;
                        freeAppearance.RefreshState();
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
                    appearance.RefreshState();
                }
            }
            else
            {
                // Cisco reconciliation in three passes: bind new instance ids, refresh ids already
                // bound, and release appearances whose instance is gone.
                var appearanceIds = callModel.ExtendedSipInstances
                    .Select(x => x.CallInstanceId.GetInstanceId()).Where(i => i > 0).ToList();

                var mappedAppearances =
                    matchedExtension.Appearances.Where(a => a.CallModel == callModel).ToList();

                foreach (var appearanceId in appearanceIds.Where(x =>
                             mappedAppearances.All(ma => ma.InstanceId != x)))
                {
                    UpdateCiscoAppearance(callModel, matchedExtension, appearanceId);
                }

                foreach (var appearanceId in appearanceIds.Where(x => mappedAppearances.Any(ma => ma.InstanceId == x)))
                {
                    // Instance ids are 1-based positions, so id 3 is Appearances.ElementAt(2).
                    matchedExtension.Appearances.ElementAt(appearanceId - 1).RefreshState();
                }

                foreach (var mappedAppearance in mappedAppearances.Where(ma =>
                             !appearanceIds.Contains(ma.InstanceId)))
                {
                    mappedAppearance.CallModel = null;
                    mappedAppearance.RefreshState();
                }
            }

            RefreshContextMenu(callModel);
        }

        /// <summary>
        /// Binds the call to the appearance at position appearanceId, generating buttons until that
        /// many exist when the extension is too short.
        /// </summary>
        private void UpdateCiscoAppearance(CallModel callModel, IPbxExtensionViewModel matchedExtension,
            int appearanceId)
        {
            var count = matchedExtension.Appearances.Count();
            if (count >= appearanceId)
            {
                RefreshCiscoAppearanceCallModel(callModel, matchedExtension, appearanceId);
            }
            else
            {
                // Example: 2 appearances and id 5 generates three; only the one whose InstanceId
                // is 5 gets the call, and all three are added to CloudHub.
                for (var i = 0; i < appearanceId - count; i++)
                {
                    var newAppearance = matchedExtension.GenerateAppearance();
                    CloudHubService.AddButton(newAppearance);
                    if (newAppearance.InstanceId != appearanceId) continue;
                    newAppearance.CallModel = callModel;
                    newAppearance.RefreshState();
                }
            }
        }

        private static void RefreshCiscoAppearanceCallModel(CallModel callModel, IPbxExtensionViewModel matchedExtension,
            int appearanceId)
        {
            var appearance =
                matchedExtension.Appearances.ElementAt(appearanceId - 1);
            appearance.CallModel = callModel;
            appearance.RefreshState();
        }

        private void CallManagerOnCallConnected(CallModel callModel)
        {
            UpdateCall(callModel);
        }

        /// <summary>
        /// Unsubscribes before clearing state so late call events cannot rebuild buttons on emptied
        /// lists.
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
            // CanTogglePrivacy is cleared before IsPrivacyOn so CloudHub is told privacy is no
            // longer available.
            CanTogglePrivacy = false;
            IsPrivacyOn = false;
            _callManager = null;
            _extensionService = null;
            _lineManager = null;
            ButtonStore = null;
        }

        private void CallManagerOnSharedLineUpdated(CallModel callModel)
        {
            TryResetPrivacy();
        }

        public bool IsRegistered
        {
            get { return _isRegistered; }
            set
            {
                if (SetProperty(ref _isRegistered, value))
                {
                    CloudHubService.UpdateC2CRegistration(value);
                    OutlookService.SetupOutlookSearch(value);
                }
            }
        }

        public RegistrationStatusLevel RegistrationStatusLevel
        {
            get { return _registrationStatusLevel; }
            private set { SetProperty(ref _registrationStatusLevel, value); }
        }

        public ObservableCollection<IPbxSpeedDialViewModel> SpeedDials { get; }
        public IList<IPbxExtensionViewModel> Extensions { get; }
        public IEnumerable<IPbxExtensionViewModel> OutboundExtensions { get; private set; }
        public IContactsRepository ContactsRepository { get; }
        public IOutlookService OutlookService { get; }

        public bool IsCisco
        {
            get { return _isCisco; }
            set
            {
                if (SetProperty(ref _isCisco, value))
                    CloudHubService.UpdateC2CType(value, CanTogglePrivacy);
            }
        }

        public bool UseDivertIcon
        {
            get { return _useDivertIcon; }
            set { SetProperty(ref _useDivertIcon, value); }
        }

        public IPbxSpeedDialViewModel AddSpeedDial(long contactId)
        {
            var contact = ContactsRepository.GetContact(contactId);
            if (contact == null)
            {
                return null;
            }

            return CreateSpeedDial(contact);
        }

        private IPbxSpeedDialViewModel CreateSpeedDial(ContactInfo contact)
        {
            var pbxSpeedDialViewModel = new PbxSpeedDialViewModel(_logService, this, ButtonStore, contact,
                ContactsRepository, _dialogService, _notificationService, _paginationFloatManager, _uiClickModeService);
            Validate(pbxSpeedDialViewModel);
            SpeedDials.Add(pbxSpeedDialViewModel);
            return pbxSpeedDialViewModel;
        }

        private void Validate(PbxSpeedDialViewModel speedDial)
        {
            // A contact whose default outbound extension is not one of the user's extensions falls
            // back to the default.
            if (Extensions.All(x => x.ExtensionNumber != speedDial.Contact.DefaultOutboundExtension))
            {
                speedDial.SetDefaultSelectedExtension();
            }
        }

        public void RemoveSpeedDial(string id)
        {
            var speedDial = SpeedDials.FirstOrDefault(b => b.Contact.Key.Equals(id));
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

        public ICallModel GetCallModelForDevice(AudioDeviceTarget device)
        {
            // Only an active call counts for a device; held calls on it are ignored.
            return _calls.FirstOrDefault(c => c.DeviceTarget == device && c.CallState == CallUiStates.Active );
        }

        public ICallModel GetCallModelForDialPad(ICallWellDialPadButtonPad dialPad)
        {
            // Transfer and conference held legs are skipped so the pad targets the call still in
            // use.
            return _calls.FirstOrDefault(c => c.DeviceTarget == dialPad.DialPadService.OpenPosition  && c.CallState != CallUiStates.HeldTransfer &&
                                               c.CallState != CallUiStates.HeldConference);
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

        public async Task<bool> SetDefaultExtension(IExtension extension, IExtension previousExtension)
        {
            var result = await _lineManager.SetDefaultOutboundExtension(extension, previousExtension);
            // Speed dials are only reset when the line manager accepted the change.
            if (result)
            {
                foreach (var speedDial in SpeedDials)
                {
                    speedDial.SetDefaultSelectedExtension();
                }
            }

            return result;
        }

        public IExtension GetExtensionOfContact(ContactInfo contact)
        {
            return _lineManager.GetExtensionFromNumber(contact.DefaultOutboundExtension);
        }

        public async Task RunOnUiThreadAsync(Action action)
        {
            await _dispatcher.BeginInvoke(action);
        }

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
            return callModel.CallState == CallUiStates.HeldLocally || callModel.CallState == CallUiStates.HeldTransfer ||
                   callModel.CallState == CallUiStates.HeldConference;
        }

        public bool CanTransferHold(ICallModel callModel)
        {
            return callModel.CanTransferHold(CallStore.ConferenceLeg1, CallStore.TransferLeg1);
        }

        public bool CanHangUpLeg2(ICallModel callModel)
        {
            return callModel.CallState != CallUiStates.Dialing && callModel.CallState != CallUiStates.Deaf;
        }

        public bool CanCompleteConference(ICallModel callModel)
        {
            return CallModelExtension.CanCompleteConference(callModel.CallState);
        }

        public bool CanCompleteTransfer(ICallModel callModel)
        {
            return callModel.CanCompleteTransfer(CallStore.TransferLeg1, CallStore.TransferLeg2);
        }

        private void ButtonBoardServiceOnPbxButtonPressed(PbxButtonPressedParameter parameter)
        {
            // A second press of the same button-board index within 1000 ms is dropped as a bounce
            // or double press; a different index is always handled. The timestamp is only updated
            // for presses that get through.
            if (_previousPressedButtonBoardIndex == parameter.Index)
            {
                if ((DateTime.Now - _previousPressedButtonBoardTime).TotalMilliseconds <= 1000)
                {
                    return;
                }
            }

            _previousPressedButtonBoardTime = DateTime.Now;
            _previousPressedButtonBoardIndex = parameter.Index;
            // Button-board presses arrive off the UI thread; the work is marshalled to the
            // dispatcher because it touches bound view models and UI collections.
            _dispatcher.BeginInvoke((Action)(() =>
            {
                var callModel = parameter.CallModel as CallModel;
                // A press with no call attached is treated as a line button: it may open the
                // dial-tone pad for that extension.
                if (callModel == null)
                {
                    ProcessSelectExtension(parameter.Extension);
                }

                // Preselect keys (transfer, conference, DND) are processed before the call press,
                // so a transfer or conference flag toggled here is seen by ProcessSelectCallModel
                // in the same press.
                ProcessPreselectKey(parameter.Index);
                if (callModel != null)
                {
                    ProcessSelectCallModel(callModel, parameter.InstanceId, parameter.Mute);
                }

                // Contact ids are compared as strings because the button-board parameter carries
                // the id as text; a match publishes ContactConnect, which
                // OnContactConnect(ConnectInfo) then dials.
                var contact = ContactsRepository.Contacts.FirstOrDefault(c => c.Id.ToString().Equals(parameter.ContactId));
                if (contact != null)
                {
                    OnContactConnect(contact.Id, contact.PreferredNumber, contact.Name, contact.PreferredPhoneType, PbxConnectType.BoardConnect);   
                }
            }));
        }

        private void ProcessPreselectKey(int index)
        {
            // Index 10002 is the transfer key. With both transfer legs present it completes the
            // transfer; otherwise it only flips the pending Transfer flag consumed by the next
            // call press.
            if (index == 10002)
            {
                // The warning is shown, but execution still continues to the transfer handling
                // below.
                if (CallStore.ConferenceLeg1 != null)
                {
                    _notificationService.Publish(
                        "Please complete the Conference before continuing",
                        NotificationLevel.Warning);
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

            // Index 10003 is the conference key, mirroring the transfer key: it completes when
            // both conference legs exist, otherwise it flips the pending Conference flag.
            if (index == 10003)
            {
                if (CallStore.TransferLeg1 != null)
                {
                    _notificationService.Publish(
                        "Please complete the Transfer before continuing",
                        NotificationLevel.Warning);
                }

                if (CallStore.ConferenceLeg1 != null && CallStore.ConferenceLeg2 != null)
                {
                    CompleteConference(CallStore.ConferenceLeg2, InvokeSource.ButtonBoard);
                }
                else
                {
                    AudioDeviceManager.Conference = !AudioDeviceManager.Conference;
                }
            }

            // Index 10004 toggles PBX do-not-disturb.
            if (index == 10004)
            {
                _dndService.TogglePbxDnd();
            }
        }

        private void SelectPbxDeviceTarget(object deviceTarget)
        {
            switch ((AudioDeviceTarget) deviceTarget)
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

        private void ProcessSelectExtension(string extension)
        {
            // Non-outbound extensions with that number are not opened from the board; an unknown
            // number still opens the pad.
            if (string.IsNullOrEmpty(extension)|| Extensions.Any(e => !e.Extension.IsOutboundChannel && e.Extension.Number == extension))
            {
                return;
            }
            ButtonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.HotLineButton, AudioDeviceTarget.None, extension);

        }

        private void ProcessSelectCallModel(CallModel callModel, int instance, bool mute)
        {
            if (callModel == null)
            {
                return;
            }

            // A press on a specific call instance that is marked private is ignored entirely,
            // including mute, hold and resume.
            if (callModel.ExtendedSipInstances.Any(i => i.CallInstanceId == instance.ToString() && i.IsPrivacyOn))
            {
                return;
            }

            // Modifier order matters: mute wins over a pending hold, then transfer, then
            // conference; each modifier flag is cleared as soon as it is consumed, even when the
            // action itself is not allowed.
            if (mute)
            {
                if (callModel.CallState == CallUiStates.Active || callModel.CallState == CallUiStates.Ringing)
                {
                    _logService.Kpi("Mute from BB used");
                    _callManager.TryToggleMute(callModel);
                }
            }
            else if (AudioDeviceManager.HoldRingDown)
            {
                AudioDeviceManager.HoldRingDown = false;
                if (callModel.CanHold(CallStore.ConferenceLeg2, CallStore.TransferLeg2))
                {
                    _logService.Kpi("C2C Hold from BB used");
                    OnHoldCall(callModel, InvokeSource.ButtonBoard);
                }
            }
            else if (AudioDeviceManager.Transfer)
            {
                AudioDeviceManager.Transfer = false;
                if (callModel.CallState == CallUiStates.HeldTransfer)
                {
                    _logService.Kpi("C2C Resume from BB used");
                    OnResumeCall(callModel, InvokeSource.ButtonBoard);
                }
                else if (CallStore.IsActiveOnUI(callModel) && CallStore.TransferLeg2 == null &&
                         CallStore.ConferenceLeg1 == null && CallStore.TransferLeg1 != callModel &&
                         callModel.CallState == CallUiStates.Active && !callModel.IsConference &&
                         _sipConfigSettings.PbxProvider != PbxProviders.CiscoCUCM)
                {
                    _logService.Kpi("Transfer from BB used");
                    _callManager.TransferHold(callModel, InvokeSource.ButtonBoard);
                }
            }
            else if (AudioDeviceManager.Conference)
            {
                AudioDeviceManager.Conference = false;
                if (callModel.CallState == CallUiStates.HeldConference)
                {
                    _logService.Kpi("C2C Resume from BB used");
                    OnResumeCall(callModel, InvokeSource.ButtonBoard);
                }
                else if (CallStore.IsActiveOnUI(callModel) && CallStore.TransferLeg1 == null &&
                         CallStore.ConferenceLeg1 == null && callModel.CallState == CallUiStates.Active &&
                         _sipConfigSettings.PbxProvider == PbxProviders.AvayaIPO && !callModel.Is3WayConference)
                {
                    _logService.Kpi(_callManager.LargeConferenceEnabled
                        ? "Large Conference from BB used"
                        : "3Way Conference from BB used");
                    _callManager.ConferenceHold(callModel, InvokeSource.ButtonBoard);
                }
                else if (CallStore.ConferenceLeg1 != null && CallStore.ConferenceLeg2 == null &&
                         _sipConfigSettings.PbxProvider == PbxProviders.AvayaIPO)
                {
                    if (_callManager.LargeConferenceEnabled)
                    {
                        if (CallModelExtension.CanCompleteConference(callModel.CallState))
                        {
                            CompleteConference(callModel, InvokeSource.ButtonBoard);
                        }
                    }
                    else if (callModel.CallState == CallUiStates.HeldLocally ||
                             callModel.CallState == CallUiStates.IncomingRinging ||
                             callModel.CallState == CallUiStates.Active && CallStore.CanJoin3WayBBConference(callModel))
                    {
                        CompleteConference(callModel, InvokeSource.ButtonBoard);
                    }
                }
            }
            else
            {
                // With no modifier pending, the press acts on the call state: ringing or deaf
                // hangs up, incoming answers, shared-line states barge or pick up, held states
                // resume.
                switch (callModel.CallState)
                {
                    case CallUiStates.Deaf:
                    case CallUiStates.Ringing:
                        OnHangUp(callModel, true);
                        break;
                    case CallUiStates.Active:
                        // On an active call a preselected device moves the audio to that device
                        // instead of hanging up; transfer and conference second legs are never
                        // moved.
                        if (AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None)
                        {
                            if (callModel != CallStore.TransferLeg2 && callModel != CallStore.ConferenceLeg2)
                            {
                                _callManager.ToggleCallDevice(callModel, InvokeSource.ButtonBoard);
                            }
                        }
                        else
                        {
                            OnHangUp(callModel, true);
                        }

                        break;
                    case CallUiStates.IncomingRinging:
                        OnAcceptCall(callModel);
                        break;
                    case CallUiStates.UOnline:
                        OnAcceptUOnlineCall(callModel, InvokeSource.ButtonBoard);
                        break;
                    case CallUiStates.HeldRemote:
                        OnAcceptUHeldCall(callModel, InvokeSource.ButtonBoard);
                        break;
                    case CallUiStates.HeldLocally:
                    case CallUiStates.HeldTransfer:
                    case CallUiStates.HeldConference:
                        _logService.Kpi("C2C Resume from BB used");
                        OnResumeCall(callModel, InvokeSource.ButtonBoard);
                        break;
                    // Other states (for example dialing) ignore the press.
                    default:
                        return;
                }
            }
        }

        #region CallManager
        private void OnCallUpdate(CallModel callModel)
        {
            CallManagerOnCallUpdate(callModel);
            ButtonBoardOnCallUpdate(callModel);
        }

        /// <summary>
        /// Copies privacy and instance info onto the call for the button board and adds it to
        /// LiveCalls once, on its first update.
        /// </summary>
        private void ButtonBoardOnCallUpdate(CallModel callModel)
        {
            if (callModel == null) return;
            callModel.IsPrivacyOn = IsPrivacyOn;
            // ShowPrivacy is true only if every SIP instance is private; with no instances All
            // returns true.
            callModel.ShowPrivacy = callModel.ExtendedSipInstances.All(i => i.IsPrivacyOn);
            var instanceIds = callModel.ExtendedSipInstances.Select(esi => esi.CallInstanceId).ToList();
            // Instance ids are sorted so the label is stable regardless of SIP order, e.g.
            // instances "2" and "1" give "Call: 1,2".
            instanceIds.Sort();
            var instanceId = string.Join(",", instanceIds);
            callModel.CallInstanceId = string.IsNullOrEmpty(instanceId) ? string.Empty : "Call: " + instanceId;
            if (!CallStore.LiveCalls.Contains(callModel))
            {
                LogCallInfo(callModel, "Start Call");
                CallStore.LiveCalls.Add(callModel);
            }

            // Any call update ends the current click action, re-enabling the guarded board
            // actions.
            _callProgressService.StopExecutingClickAction();
        }
        #endregion
        private void TogglePrivacyFromButtonBoard(object a)
        {
            TogglePrivacy();
        }

        private void OnPrivacyUpdate(bool on)
        {
            _logService.Kpi("C2C privacy toggled " + (on ? "on" : "off") + " from CUCM");
            IsPrivacyOn = on;
        }

        /// <summary>
        /// Restores the user's default privacy once no call remains live (deaf, ringing, active or
        /// held for transfer/conference). Calls held locally or remotely do not block the reset. It
        /// does nothing when privacy cannot be toggled or already matches the default.
        /// </summary>
        private void TryResetPrivacy()
        {
            if (_callManager == null || !CanTogglePrivacy || IsPrivacyOn == _callManager.GetDefaultPrivacy()
                || _calls.Any(c => c.CallState == CallUiStates.Deaf
                                   || c.CallState == CallUiStates.IncomingRinging
                                   || c.CallState == CallUiStates.Ringing
                                   || c.CallState == CallUiStates.Active
                                   || c.CallState == CallUiStates.HeldTransfer
                                   || c.CallState == CallUiStates.HeldConference))
            {
                return;
            }

            var defaultPrivacy = _callManager.GetDefaultPrivacy();
            _callManager.SetPrivacy(defaultPrivacy);
            IsPrivacyOn = defaultPrivacy;
        }

        private void ButtonBoardOnCallConnected(CallModel callModel)
        {
            callModel?.CallConnected();
        }

        private void ButtonBoardEndCall(CallModel callModel)
        {
            _callProgressService.StopExecutingClickAction();
            if (callModel == null)
            {
                return;
            }

            LogCallInfo(callModel, "Stop Call");
            if (CallStore.IsActiveOnUI(callModel))
            {
                _eventAggregator.GetEvent<ActiveCallEnded>().Publish(callModel.UniqueCallIdentifier);
            }

            CallStore.LiveCalls.Remove(callModel);
            callModel.StopCall();
            _eventAggregator.GetEvent<PbxCallEnded>().Publish(callModel.UniqueCallIdentifier);

            _eventAggregator.GetEvent<DialToneCloseBalloon>().Publish(callModel.CallId);
        }

        #region AppSettings

        /// <summary>
        /// Writes the auto-answer setting and reapplies config only when it changes; errors are
        /// written to the console and swallowed.
        /// </summary>
        private void OnEnableAutoAnswer(int enable)
        {
            try
            {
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

            _callManager?.UpdateAudioSettings(pbxSettings.Aec, pbxSettings.NoiseSuppression, pbxSettings.Agc);
        }

        #endregion

        private void OnContactConnect(long contactId, string preferredNumber, string farEndContactName, PhoneNumberType phoneNumberType,
            PbxConnectType connectType)
        {
            _eventAggregator.GetEvent<ContactConnect>().Publish(new ConnectInfo
            {
                PreferredNumber = preferredNumber,
                ContactId = contactId,
                FarEndContactName = farEndContactName,
                PhoneNumberType = phoneNumberType,
                ConnectType = connectType
            });
        }

        /// <summary>
        /// Dialing is skipped without a number, when the device cannot call, or while another click
        /// action runs; the action flag is set before dialing so repeated presses are dropped.
        /// </summary>
        private void OnContactConnect(ConnectInfo connectInfo)
        {
            var number = connectInfo?.PreferredNumber?.GetContactPhoneNumber();
            if (number == null || !_deviceValidator.CanMakeCall() || _callProgressService.IsExecutingClickAction)
                return;
            _callProgressService.StartExecutingClickAction();
            _callManager.ConnectToContact(number, connectInfo.FarEndContactName, connectInfo.ContactId,
                connectInfo.PhoneNumberType, connectInfo.ConnectType, InvokeSource.ButtonBoard);
        }

        #region PbxActions
        
        /// <summary>
        /// Hang-up is guarded by the click-action flag; the flag is cleared again by the next call
        /// update or end.
        /// </summary>
        private void OnHangUp(CallModel callModel, bool fromBB = false)
        {
            if (_callProgressService.IsExecutingClickAction)
                return;

            LogCallInfo(callModel, "Hangup");
            _callProgressService.StartExecutingClickAction();
            _callManager.HangUpCall(callModel, fromBB ? ReleaseReason.ButtonBoardHangUp : ReleaseReason.LocalHangUp,
                fromBB ? InvokeSource.ButtonBoard : InvokeSource.Pbx);
            TryResetPrivacy();
        }

        private void OnHoldCall(CallModel callModel, InvokeSource invokeSource)
        {
            LogCallInfo(callModel, "Hold Call");
            _callManager.HoldCall(callModel, true, invokeSource);
        }

        private void OnResumeCall(CallModel callModel, InvokeSource invokeSource)
        {
            LogCallInfo(callModel, "Resume Call");
            _callManager.ResumeCall(callModel, invokeSource);
        }

        private void OnAcceptCall(CallModel callModel)
        {
            if (!_deviceValidator.CanMakeCall() || _callProgressService.IsExecutingClickAction)
                return;
            _callProgressService.StartExecutingClickAction();
            LogCallInfo(callModel, "Accept Incoming Call");
            _callManager.AcceptIncomingCall(callModel, InvokeSource.ButtonBoard);
        }

        private void OnAcceptUOnlineCall(CallModel callModel, InvokeSource invokeSource)
        {
            if (!_deviceValidator.CanMakeCall() || _callProgressService.IsExecutingClickAction)
                return;
            _callProgressService.StartExecutingClickAction();
            LogCallInfo(callModel, "Accept UOnline");
            _callManager.BargeLine(callModel, invokeSource);
        }

        private void OnAcceptUHeldCall(CallModel callModel, InvokeSource invokeSource)
        {
            if (!_deviceValidator.CanMakeCall() || _callProgressService.IsExecutingClickAction)
                return;
            _callProgressService.StartExecutingClickAction();
            LogCallInfo(callModel, "Accept UHeld Call");
            _callManager.ResumeCall(callModel, invokeSource);
        }
        #endregion

        private void LogCallInfo(CallModel callModel, string action)
        {
            if (callModel == null)
            {
                return;
            }

            var message = "CallId:" + callModel.UniqueCallIdentifier + " - Action:" + action + " - ExtensionNumber:" +
                          callModel.ConnectedNumber + " - ContactName:" + callModel.ContactName;
            _logService.Info(message);
        }

        /// <summary>
        /// A linked speed dial wins; an unlinked or absent one falls back to the line appearance
        /// holding the call. If the linked button is gone, neither is set.
        /// </summary>
        public void RefreshContextMenu(ICallModel callModel)
        {
            if (callModel != null)
            {
                if (callModel.TargetSpeedDial != null && !callModel.TargetSpeedDialUnlinked)
                {
                    var button = SpeedDials.FirstOrDefault(p => p.Contact == callModel.TargetSpeedDial);
                    if (button != null)
                    {
                        callModel.SpeedDial = button;
                        return;
                    }
                }
                else
                {
                    var appearance = Extensions.SelectMany(a => a.Appearances)
                        .FirstOrDefault(p => p.CallModel == callModel);
                    callModel.LineAppearance = appearance;
                }
            }
        }

        public void AcceptCallAsync(string callId)
        {
            _callManager.AcceptIncomingCall(CallStore.GetCallModelFromCallId(callId), InvokeSource.Pbx);
        }

        public void SilenceCall(string callId)
        {
            _callManager.SilenceCall(callId);
        }
    }
}
