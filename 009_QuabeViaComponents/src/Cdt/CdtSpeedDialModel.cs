/*
 * A speed-dial button model for one contact that works in two modes: unlinked, where it keeps its
 * own privacy, request and recording-on-demand state, and linked through Link to a line appearance
 * model, whose state it then mirrors and to which it hands privacy and recording toggles. Presses
 * from the GUI, the cloud hub or hardware all go through Invoke to CdtManager.InvokeSpeedDial,
 * passing the current RecordingOnDemand flag. Changes are pushed out by UpdateCloudHub, which
 * updates both the cloud hub service and the button board service. The advanced settings dialog
 * edits the contact, and ApplySettings then refreshes the extension, the label and the published
 * state.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Contracts;
using DalbeDex.Common.Models;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Linq;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;

namespace QuabeVia.Components.Cdt
{
    public class CdtSpeedDialModel : CdtDialPadModelBase, ICdtSpeedDialViewModel
    {
        private readonly ICloudHubService _cloudHubService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IButtonBoardService _buttonBoardService;
        /// <summary>
        /// The linked call line. Null means the button is idle, and most members then fall back to
        /// local state or to idle constants.
        /// </summary>
        private ICdtExtensionAppearanceModel _lineAppearanceModel;
        private ICdtExtensionViewModel _selectedExtension;
        private bool _isRequesting;
        private bool _privacy;
        private CdtExtensionAppearanceRequest _request;
        private bool _isBoxedOn;
        private bool _recordingOnDemand;
        private ButtonRecordingOption _buttonRecordingOption;
        private bool _recordingOnDemandEnabled;

        /// <summary>
        /// Order matters here: the services must be stored before SetDefaultSelectedExtension,
        /// because a changed SelectedExtension runs SetButtonRecordingOnDemand, which reads
        /// _userPreferenceCacheService. Contact must also be set before that call, since the
        /// default extension comes from it.
        /// </summary>
        public CdtSpeedDialModel(ILogService logService, IGatewayService gatewayService, IButtonStore buttonStore, ICdtManager cdtManager, IPaginationFloatManager paginationFloatManager, ContactInfo contact, ICloudHubService cloudHubService, IUserPreferenceCacheService userPreferenceCacheService, IRecordingOnDemandService recordingOnDemandService, IUIClickModeService uiClickModeService, IButtonBoardService buttonBoardService)
            : base(logService, cdtManager, buttonStore, paginationFloatManager, recordingOnDemandService, uiClickModeService)
        {
            _cloudHubService = cloudHubService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _buttonBoardService = buttonBoardService;

            GatewayService = gatewayService;
            Contact = contact;

            SetDefaultSelectedExtension();
            Privacy = CdtManager.PrivacyService.IsPrivacyDefaultOn;

            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            // Any non-null argument selects Numbers mode and null selects Line. An
            // AudioDeviceTarget fills in the device and a PhoneNumberType fills in the number
            // type; any other object still selects Numbers, with both left null. Box-on follows
            // the contact's AlwaysBoxOn setting.
            InvokeAction = o =>
            {
                PhoneNumberType? phoneNumberType = null;
                AudioDeviceTarget? audioDeviceTarget = null;
                if (o is AudioDeviceTarget)
                {
                    var target = (AudioDeviceTarget) o;
                    audioDeviceTarget = target;
                }
                else if (o is PhoneNumberType)
                {
                    var type = (PhoneNumberType) o;
                    phoneNumberType = type;
                }

                Invoke(InvokeSource.GUI, o != null ? CloudDialToneInvokeMode.Numbers : CloudDialToneInvokeMode.Line, audioDeviceTarget, phoneNumberType, Contact.AlwaysBoxOn);
            };
            // Parses its argument the same way as InvokeAction, but always forces box-on and logs
            // a KPI entry that names this button's reference number.
            ForceStartBoxOnCallCommand = new DelegateCommand<object>(o =>
            {
                PhoneNumberType? phoneNumberType = null;
                AudioDeviceTarget? audioDeviceTarget = null;
                if (o is AudioDeviceTarget)
                {
                    var target = (AudioDeviceTarget) o;
                    audioDeviceTarget = target;
                }
                else if (o is PhoneNumberType)
                {
                    var type = (PhoneNumberType) o;
                    phoneNumberType = type;
                }

                _logService.Kpi($"Box-On Initiated from Speed Dial {C9RefNum} pin");

                Invoke(InvokeSource.GUI, o != null ? CloudDialToneInvokeMode.Numbers : CloudDialToneInvokeMode.Line, audioDeviceTarget, phoneNumberType, true);
            });
            TogglePrivacyCommand = new DelegateCommand(TogglePrivacy);
            // Commands from the view pass fromCloudHub as false, so an unlinked toggle is sent
            // with InvokeSource.GUI.
            ToggleRecordOnDemandCommand = new DelegateCommand<ToggleRecordingFrom?>(source => ToggleRecording(source, false));
            // Needed when SelectedExtension stayed null: SetProperty then reported no change, so
            // SetButtonRecordingOnDemand never ran.
            RecordingOnDemand = recordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
        }

        /// <summary>
        /// Always true; the setter discards assigned values, so TryUpdateActivitiesList depends
        /// only on whether activity membership changed.
        /// </summary>
        public override bool AllowFloat
        {
            get => true;
            set
            {
            }
        }

        public DelegateCommand<ToggleRecordingFrom?> ToggleRecordOnDemandCommand { get; set; }

        public ICdtExtensionAppearanceModel LineAppearanceModel
        {
            get => _lineAppearanceModel;
            set
            {
                // SetProperty returns true only on a real change, so the recording option is
                // recomputed only then.
                if (SetProperty(ref _lineAppearanceModel, value))
                    SetButtonRecordingOnDemand();
            }
        }

        public ICdtExtensionViewModel SelectedExtension
        {
            get => _selectedExtension;
            set
            {
                if (SetProperty(ref _selectedExtension, value))
                    SetButtonRecordingOnDemand();
            }
        }

        public ICommand TogglePrivacyCommand { get; }

        public bool Privacy { get => _privacy; set => SetProperty(ref _privacy, value); }

        public ICommand ForceStartBoxOnCallCommand { get; }

        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            var cache = new CloudDialToneSpeedDialCloudHubButtonCache(this);
            cache.Sync(cloudHubService);
            return cache;
        }

        public override string ButtonLabel
        {
            get
            {
                // A null or empty custom label falls back to the contact's full name.
                if (!string.IsNullOrEmpty(Contact.ButtonLabel))
                    return Contact.ButtonLabel;
                return Contact.FullName;
            }
        }

        public override string ButtonContentString => Contact.PreferredNumber;

        protected void Invoke(InvokeSource invokeSource, CloudDialToneInvokeMode mode = CloudDialToneInvokeMode.Line, AudioDeviceTarget? deviceTarget = null, PhoneNumberType? numberType = null, bool isBoxOn = false)
        {
            CdtManager.InvokeSpeedDial(this, mode, invokeSource, deviceTarget, numberType, null, isBoxOn, RecordingOnDemand);
        }

        public void CloudHubButtonJoinConference(bool pressed, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            // Marshalled onto the cloud hub dispatcher. This is treated as an ordinary press
            // unless the dial pad is a call well, the linked line can complete a conference, and
            // one of the call well's active calls wraps this exact line. When all three hold, only
            // key-down completes the conference, unsupervised or supervised according to
            // CdtManager's flag; key-up does nothing.
            _cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!(_cloudHubService.TraderDialPadService.DialPadItem is CallWellDialToneDialPadItem callWell) || LineAppearanceModel?.State.CanCompleteConference() != true || !callWell.ActiveCalls.Any(c => c.Underlying == LineAppearanceModel))
                {
                    // Not on a Call or joining a different one
                    HardwarePress(pressed, hardwareType, isLatching, audioDeviceTarget, fromFavorites);
                }
                else if (pressed)
                {
                    if (CdtManager.UseUnsupervisedConference)
                    {
                        CdtManager.CompleteUnsupervisedConference(LineAppearanceModel, InvokeSource.CloudDTMF);
                    }
                    else
                    {
                        CdtManager.CompleteConference(LineAppearanceModel, InvokeSource.CloudDTMF);
                    }
                }
            }));
        }

        public override string C9RefNum => Contact.Id.ToString();

        public override AudioDeviceTarget AudioDeviceType
        {
            // Reads None and ignores writes while unlinked.
            get => LineAppearanceModel?.AudioDeviceType ?? AudioDeviceTarget.None;
            set
            {
                if (LineAppearanceModel != null)
                    LineAppearanceModel.AudioDeviceType = value;
            }
        }

        public bool IsRequesting
        {
            get => _isRequesting;
            set
            {
                SetProperty(ref _isRequesting, value);
                // Runs on every assignment, even when the value is unchanged, so each request
                // start or stop republishes the button.
                UpdateCloudHub(false);
            }
        }

        public CdtExtensionAppearanceRequest AppearanceRequest { get => _request; set => SetProperty(ref _request, value); }

        public void StopRequest()
        {
            IsRequesting = false;
            if (AppearanceRequest != null)
            {
                AppearanceRequest = null;
            }

            // Ending a request also resets privacy to its default, so a toggle made before the
            // call does not carry over to the next one.
            Privacy = CdtManager.PrivacyService.IsPrivacyDefaultOn;
        }

        public void SetDefaultSelectedExtension()
        {
            // If the contact's default outbound extension is not found, the primary extension is
            // used.
            SelectedExtension = CdtManager.GetExtensionByNumber(Contact.DefaultOutboundExtension) ?? CdtManager.GetPrimaryExtension();
        }

        public override int SortPriority => 7;

        public void Link(ICdtExtensionAppearanceModel lineAppearanceModel)
        {
            // Assigning the line runs SetButtonRecordingOnDemand, which sets RecordingOnDemand to
            // the service default; the assignment below then overrides it with the line's own
            // value, so the line wins.
            LineAppearanceModel = lineAppearanceModel;
            UpdateCloudHub(false);
            RecordingOnDemand = lineAppearanceModel.RecordingOnDemand;
        }

        public void UnLink()
        {
            // Clears activity membership and the float item, resets the request and privacy, then
            // restores the default recording flag once the line is gone.
            CanAddIntoActivity = false;
            LineAppearanceModel = null;
            StopRequest();
            UpdateCloudHub(false);
            PaginationFloatManager.SetItem(this, false);
            RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
        }

        public bool RecordingOnDemandEnabled { get => _recordingOnDemandEnabled; set => SetProperty(ref _recordingOnDemandEnabled, value); }

        public bool RecordingOnDemand { get => _recordingOnDemand; set => SetProperty(ref _recordingOnDemand, value); }

        /// <summary>
        /// A linked button hands the toggle to its line. An unlinked button flips its local flag
        /// and starts a call, unless a request is already pending.
        /// </summary>
        private void TogglePrivacy()
        {
            if (LineAppearanceModel != null)
            {
                LineAppearanceModel.TogglePrivacyCommand.Execute(null);
            }
            else
            {
                Privacy = !Privacy;
                if (!IsRequesting)
                    Invoke(InvokeSource.GUI);
            }
        }

        private void ShowAdvancedSettings()
        {
            var viewModel = new CdtSpeedDialSettings(_logService, this, _cloudHubService, ButtonStore);
            // The dialog receives the settings view model under the key "settings".
            var parameters = new DialogParameters { { "settings", viewModel } };

            CdtManager.DialogService.ShowDialog("AdvancedSettings", parameters, null);
        }

        public IGatewayService GatewayService { get; }
        public ContactInfo Contact { get; }
        public ICommand ShowAdvancedSettingsCommand { get; }

        public void ApplySettings(ContactInfo contact)
        {
            // The extension changes only when the contact names a non-empty number that differs
            // from the current one. Unlike SetDefaultSelectedExtension, there is no fallback to
            // the primary extension here.
            if (!string.IsNullOrEmpty(contact.DefaultOutboundExtension))
            {
                if (contact.DefaultOutboundExtension != SelectedExtension?.ExtensionNumber)
                {
                    SelectedExtension = CdtManager.GetExtensionByNumber(contact.DefaultOutboundExtension);
                }
            }
            // ButtonLabel is computed from Contact, so it needs a manual change notification.
            // UpdateCloudHub(true) also refreshes the call well.
            RaisePropertyChanged(nameof(ButtonLabel));
            UpdateCloudHub(true);
        }

        public bool IsBoxedOn
        {
            get => _isBoxedOn;
            set => SetProperty(ref _isBoxedOn, value);
        }

        public override void TryUpdateActivitiesList()
        {
            var currentActive = CanAddIntoActivity;
            // Requires a linked line, because its state is read directly.
            var isActive = LineAppearanceModel.State.IsInActivities(AllowRemoteActiveFloat);
            CanAddIntoActivity = isActive;
            // The float manager is called only when membership flips, for example false to true
            // calls SetItem(this, true).
            if (AllowFloat && currentActive != isActive)
            {
                PaginationFloatManager.SetItem(this, isActive);
            }
        }

        public override ITraderButtonStateCache GenerateStateCache()
        {
            var lineAppearance = LineAppearanceModel;
            if (lineAppearance == null)
            {
                // The idle snapshot uses the same constants as the unlinked branch of
                // UpdateCloudHub, with the content string taken from the contact.
                return new CloudDialToneSpeedDialTraderButtonStateCache(
                    CdtState.Idle,
                    CdtState.Idle,
                    ButtonLabel,
                    -1,
                    AudioDeviceTarget.None,
                    false,
                    false,
                    this,
                    false,
                    0,
                    ButtonContentString,
                    IsRequesting,
                    false,
                    Contact.AlwaysBoxOn);
            }

            return new CloudDialToneSpeedDialTraderButtonStateCache(
                lineAppearance.PreviousState,
                lineAppearance.State,
                ButtonLabel,
                -1,
                lineAppearance.AudioDeviceType,
                lineAppearance.ShowPrivacyLock,
                lineAppearance.ExtensionViewModel.Priority,
                this,
                lineAppearance.IsHoldRecall,
                lineAppearance.InstanceId,
                lineAppearance.ButtonContentString,
                IsRequesting,
                true,
                Contact.AlwaysBoxOn);
        }

        /// <summary>
        /// Only key-down places a call, through the CloudDTMF source, and the method always returns
        /// false.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isKeyDown)
            {
                Invoke(InvokeSource.CloudDTMF, CloudDialToneInvokeMode.Line, audioDeviceTarget, isBoxOn: Contact.AlwaysBoxOn);
            }
            return false;
        }

        public bool CanToggleRecordingOnDemand()
        {
            // Recording must be enabled for this button, and the button must either be unlinked or
            // be linked to a line whose state allows toggling.
            return RecordingOnDemandService.RecordingOnDemandEnabledForButton(this) && (LineAppearanceModel?.State.CanToggleRecordingOnDemand() == true || LineAppearanceModel == null);
        }

        public void ToggleRecording(ToggleRecordingFrom? source, bool fromCloudHub)
        {
            if (!RecordingOnDemandService.RecordingOnDemandEnabledForButton(this))
                return;

            // While unlinked, the toggle flips the local flag and immediately invokes the speed
            // dial with the new value and box-on off. While linked, the line handles the toggle
            // only if its state allows it; otherwise nothing happens.
            if (LineAppearanceModel == null)
            {
                RecordingOnDemand = !RecordingOnDemand;
                _logService.Kpi($"Recording Toggle {(RecordingOnDemand ? "on" : "off")} for CDT used from {(source.HasValue ? Enum.GetName(typeof(ToggleRecordingFrom), source) : "unknown")}");
                CdtManager.InvokeSpeedDial(this, CloudDialToneInvokeMode.Line, fromCloudHub ? InvokeSource.CloudDTMF : InvokeSource.GUI, null, null, null, false, RecordingOnDemand);
            }
            else if (LineAppearanceModel.State.CanToggleRecordingOnDemand())
            {
                LineAppearanceModel.ToggleRecording(source, fromCloudHub);
            }
        }

        public void RecordingOnDemandGlobalChanged(bool recordingEnabled)
        {
            // Runs on the gateway queue. Only unlinked buttons follow the global setting; a linked
            // button keeps its line's value.
            GatewayService.RunOnGatewayQueue(gw =>
            {
                if (LineAppearanceModel == null)
                    RecordingOnDemand = recordingEnabled;
            });
        }

        public ButtonRecordingOption ButtonRecordingOption { get => _buttonRecordingOption; set => SetProperty(ref _buttonRecordingOption, value); }

        private void SetButtonRecordingOnDemand()
        {
            // Uses the first value available: the linked line's option, then the selected
            // extension's option, then the user's general VoiceRecording preference, where true
            // gives Enabled and false gives Disabled.
            ButtonRecordingOption = _lineAppearanceModel?.ButtonRecordingOption ?? _selectedExtension?.ButtonRecordingOption ?? (_userPreferenceCacheService.General.VoiceRecording ? ButtonRecordingOption.Enabled : ButtonRecordingOption.Disabled);
            RecordingOnDemandEnabled = RecordingOnDemandService.RecordingOnDemandEnabledForButton(this);
            RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
        }

        public void UpdateCloudHub(bool updateCallWell)
        {
            // The cloud hub is updated first, then the button board. An unlinked button publishes
            // idle states, while a linked one copies the line's state, previous state, device,
            // priority, hold recall, privacy lock and content.
            _cloudHubService.UpdateButton(this, updateCallWell);

            var lineAppearance = LineAppearanceModel;
            if (lineAppearance == null)
            {
                _buttonBoardService.UpdateCdtSpeedDial(
                    C9RefNum,
                    CdtState.Idle,
                    CdtState.Idle,
                    ButtonLabel,
                    -1,
                    AudioDeviceTarget.None,
                    false,
                    false,
                    false,
                    ButtonContentString,
                    IsRequesting,
                    false,
                    Contact.AlwaysBoxOn);
            }
            else
            {
                _buttonBoardService.UpdateCdtSpeedDial(
                    C9RefNum,
                    lineAppearance.State,
                    lineAppearance.PreviousState,
                    ButtonLabel,
                    -1,
                    lineAppearance.AudioDeviceType,
                    lineAppearance.ExtensionViewModel.Priority,
                    lineAppearance.IsHoldRecall,
                    lineAppearance.ShowPrivacyLock,
                    lineAppearance.ButtonContentString,
                    IsRequesting,
                    true,
                    Contact.AlwaysBoxOn);
            }
        }
    }
}
