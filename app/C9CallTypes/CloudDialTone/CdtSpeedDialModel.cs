/*
 * Models one contact's speed-dial button in the cloud dial tone call type. It turns UI, hardware
 * and cloud-hub presses into CdtManager.InvokeSpeedDial calls that carry privacy, box-on and
 * recording-on-demand choices. While no line appearance is linked, the button keeps its own
 * Privacy and RecordingOnDemand values. After Link attaches an appearance, state is read from it
 * and toggles are forwarded to it, until UnLink restores the preference defaults. Linking, request
 * and settings changes are published to the cloud hub and button board through UpdateCloudHub. A
 * small bindable wrapper pairs a group dial pad item with a selection flag.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using C9CallTypes.CloudDialTone.AdvancedSettings;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using DrariRia;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Group.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using C9RemoteContracts;
using C9StateMachine;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Contacts;
using DrameNix.Common.Community;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components;
using QuabeVia.Components.ExtensionAppearances;
using C9ButtonBoard.Contracts.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.CloudDialTone.Utility;

namespace C9CallTypes.CloudDialTone
{
    /// <summary>
    /// Speed-dial button view model built on the dial pad base, whose behaviour switches on whether
    /// LineAppearanceModel is null (idle) or set (linked to a call).
    /// </summary>
    public class CdtSpeedDialModel : CdtDialPadModelBase, ICdtSpeedDialViewModel
    {
        private readonly IGroupStore _groupStore;
        private readonly ICloudHubService _cloudHubService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        /// <summary>
        /// Assigned by Link and cleared by UnLink; null is the idle case used throughout to choose
        /// between local state and the appearance's state.
        /// </summary>
        private ICdtExtensionAppearanceModel _lineAppearanceModel;
        private ICdtExtensionViewModel _selectedExtension;
        private bool _isRequesting;
        private bool _privacy;
        private bool _isBoxedOn;
        private bool _recordingOnDemand;
        private ButtonRecordingOption _buttonRecordingOption;
        private bool _recordingOnDemandEnabled;
        private ICdtRequest _request;
        
        public ICommand TogglePrivacyCommand { get; }

        /// <summary>
        /// The setter discards any value, so TryUpdateActivitiesList always reports eligibility
        /// changes to the pagination float manager.
        /// </summary>
        public override bool AllowFloat { get => true; set { } }

        public DelegateCommand<ToggleRecordingFrom?> ToggleRecordOnDemandCommand { get; set; }

        /// <summary>
        /// Recording options are recomputed only when SetProperty reports a real change, so
        /// reassigning the same appearance does nothing extra.
        /// </summary>
        public ICdtExtensionAppearanceModel LineAppearanceModel
        {
            get => _lineAppearanceModel;
            set
            {
                if (SetProperty(ref _lineAppearanceModel, value))
                {
                    SetButtonRecordingOnDemand();
                }
            }
        }
        
        public ICdtExtensionViewModel SelectedExtension
        {
            get => _selectedExtension;
            set
            {
                if (SetProperty(ref _selectedExtension, value))
                {
                    SetButtonRecordingOnDemand();
                }
            }
        }
        
        public bool Privacy
        {
            get => _privacy;
            set => SetProperty(ref _privacy, value);
        }

        public ICommand ForceStartBoxOnCallCommand { get; }
        
        /// <summary>
        /// A non-empty custom label wins; a null or empty label falls back to the contact's full
        /// name.
        /// </summary>
        public override string ButtonLabel
        {
            get
            {
                if (!string.IsNullOrEmpty(Contact.ButtonLabel))
                {
                    return Contact.ButtonLabel;
                }

                return Contact.FullName;
            }
        }

        public override string ButtonContentString => Contact.PreferredNumber;

        /// <summary>
        /// Fields and Contact are assigned before SetDefaultSelectedExtension, because setting
        /// SelectedExtension runs SetButtonRecordingOnDemand, which reads Contact and may read the
        /// user preference cache.
        /// </summary>
        public CdtSpeedDialModel(
            ILogService logService,
            IGatewayService gatewayService,
            IButtonStore buttonStore,
            IGroupStore groupStore,
            ICdtManager cdtManager,
            IPaginationFloatManager paginationFloatManager,
            ContactInfo contact,
            ICloudHubService cloudHubService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IRecordingOnDemandService recordingOnDemandService,
            DrameNix.Common.DialPadState.UIClickMode.IUIClickModeService uiClickModeService,
            IButtonBoardService buttonBoardService, 
            IUserInfoCacheService userInfoCacheService) :
            base(logService, cdtManager, buttonStore, paginationFloatManager, recordingOnDemandService, uiClickModeService)
        {
            _groupStore = groupStore;
            _cloudHubService = cloudHubService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _buttonBoardService = buttonBoardService;
            _userInfoCacheService = userInfoCacheService;
            GatewayService = gatewayService;
            Contact = contact;

            SetDefaultSelectedExtension();

            Privacy = CdtManager.PrivacyService.IsPrivacyDefaultOn;

            
            ShowAdvancedSettingsCommand =
                       new DelegateCommand(ShowAdvancedSettings);

            // The argument picks the mode: null makes a plain call and anything else starts
            // box-on. For example, passing an AudioDeviceTarget value gives StartBoxOn with that
            // target and no number type. Box-on follows the contact's AlwaysBoxOn flag.
            InvokeAction = o => Invoke(InvokeSource.Ui,
              o is null ? CloudDialToneInvokeMode.MakeCall : CloudDialToneInvokeMode.StartBoxOn,
              o is AudioDeviceTarget ? (AudioDeviceTarget?)o : null,
              o is PhoneNumberType ? (PhoneNumberType?)o : null,
              Contact.AlwaysBoxOn);

            // Same argument handling as InvokeAction, but box-on is forced to true and the start
            // is logged as a KPI with this button's reference number.
            ForceStartBoxOnCallCommand = new DelegateCommand<object>(o => {
              _logService.Kpi($"Box-On Initiated from Speed Dial {C9RefNum} pin");
              Invoke(InvokeSource.Ui,
                o is null ? CloudDialToneInvokeMode.MakeCall : CloudDialToneInvokeMode.StartBoxOn,
                o is AudioDeviceTarget ? (AudioDeviceTarget?)o : null,
                o is PhoneNumberType ? (PhoneNumberType?)o : null,
                true);});
            
            TogglePrivacyCommand = new DelegateCommand(TogglePrivacy);
            ToggleRecordOnDemandCommand = new DelegateCommand<ToggleRecordingFrom?>(source => ToggleRecording(source, false));
            
            // Sets the starting recording flag from the service's per-button default after the
            // commands are built.
            RecordingOnDemand = recordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
        }
        
        /// <summary>
        /// Single entry point for starting this speed dial; the current RecordingOnDemand value is
        /// always sent along, and the sixth argument is passed as null.
        /// </summary>
        protected void Invoke(InvokeSource invokeSource,
          CloudDialToneInvokeMode mode = CloudDialToneInvokeMode.Default,
          AudioDeviceTarget? deviceTarget = null,
          PhoneNumberType? numberType = null,
          bool isBoxOn = false) => CdtManager.InvokeSpeedDial(this, mode, invokeSource, deviceTarget, numberType, null, isBoxOn, RecordingOnDemand);

        /// <summary>
        /// Runs on the cloud hub dispatcher. A conference is completed only on key press, when the
        /// dial pad item is a call-well dial tone item, the linked line's state allows completion
        /// (AllBusy, IHold or AllHold), and one of that item's active calls wraps this line. Any
        /// other case falls through to HardwarePress, which acts only on key-down.
        /// </summary>
        public void CloudHubButtonJoinConference(
          bool pressed,
          HardwareType hardwareType,
          bool isLatching = false,
          AudioDeviceTarget? audioDeviceTarget = null,
          bool fromFavorites = false)
        {
          _cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(
            (Action) (() =>
            {
              if (!(_cloudHubService.TraderDialPadService.DialPadItem is ICallWellDialToneDialPadItem dialPadItem) || !(LineAppearanceModel?.State is CdtState state && state.CanCompleteConference()) || !dialPadItem.ActiveCalls.Any(c => c.Underlying == LineAppearanceModel) || !pressed)
              {
                HardwarePress(pressed, hardwareType, isLatching, audioDeviceTarget, fromFavorites);
              }
              else
              {
                // CdtManager's flag chooses between unsupervised and supervised completion; both
                // are tagged as hardware-initiated.
                if (CdtManager.UseUnsupervisedConference)
                  CdtManager.CompleteUnsupervisedConference(LineAppearanceModel, InvokeSource.Hardware);
                else
                  CdtManager.CompleteConference(LineAppearanceModel, InvokeSource.Hardware);
              }
            }));
        }


        public override string C9RefNum => Contact.Id.ToString();

        public override AudioDeviceTarget AudioDeviceType
        {
            // With no linked line, the getter returns -1 cast to the enum and the setter ignores
            // the value.
            get => LineAppearanceModel?.AudioDeviceType ?? (AudioDeviceTarget)(-1);
            set
            {
                if (LineAppearanceModel != null)
                {
                    LineAppearanceModel.AudioDeviceType = value;
                }
            }
        }
        
        /// <summary>
        /// UpdateCloudHub runs on every assignment, even when the value is unchanged, because the
        /// SetProperty result is not checked.
        /// </summary>
        public bool IsRequesting
        {
            get => _isRequesting;
            set
            {
                SetProperty(ref _isRequesting, value);
                UpdateCloudHub(false);
            }
        }

        public ICdtRequest AppearanceRequest
        {
            get => _request;
            set => SetProperty(ref _request, value);
        }
        
        /// <summary>
        /// Setting IsRequesting already publishes to the cloud hub. Privacy then returns to the
        /// service default, so a toggled privacy does not carry over to the next request.
        /// </summary>
        public void StopRequest()
        {
            IsRequesting = false;

            if (AppearanceRequest != null)
            {
                AppearanceRequest = null;
            }

            Privacy = CdtManager.PrivacyService.IsPrivacyDefaultOn;
        }

        /// <summary>
        /// Uses the contact's default outbound extension when CdtManager finds it; otherwise falls
        /// back to the primary extension.
        /// </summary>
        public void SetDefaultSelectedExtension() =>
          SelectedExtension = CdtManager.GetExtensionByNumber(Contact.DefaultOutboundExtension) ?? CdtManager.GetPrimaryExtension();

        public override int SortPriority => 7;

        /// <summary>
        /// The LineAppearanceModel setter first recomputes recording defaults, then
        /// RecordingOnDemand is overwritten with the appearance's own value, so the live call's
        /// setting wins.
        /// </summary>
        public void Link(ICdtExtensionAppearanceModel lineAppearanceModel)
        {
            LineAppearanceModel = lineAppearanceModel;

            UpdateCloudHub(false);

            RecordingOnDemand = lineAppearanceModel.RecordingOnDemand;
        }

        /// <summary>
        /// Ordering: the button is marked ineligible for activities and unlinked first. After that,
        /// StopRequest and UpdateCloudHub publish the idle state, and the float manager drops the
        /// item.
        /// </summary>
        public void UnLink()
        {
            CanAddIntoActivity = false;
            LineAppearanceModel = null;
            StopRequest();
            UpdateCloudHub(false);
            PaginationFloatManager.SetItem(this, false);
            
            // when we unlink we want to reset the recording on demand button setting to what preference was set to
            RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
        }

        public bool RecordingOnDemandEnabled
        {
          get => _recordingOnDemandEnabled;
          set => SetProperty(ref _recordingOnDemandEnabled, value, nameof(RecordingOnDemandEnabled));
        }

        public bool RecordingOnDemand
        {
            get => _recordingOnDemand;
            set => SetProperty(ref _recordingOnDemand, value, nameof(RecordingOnDemand));
        }

        /// <summary>
        /// When linked, privacy is delegated to the appearance's command. When idle, the local flag
        /// flips and, unless a request is pending, a default-mode UI call starts.
        /// </summary>
        private void TogglePrivacy()
        {
            if (LineAppearanceModel != null)
            { 
                LineAppearanceModel.TogglePrivacyCommand.Execute(null);
                return;
            }

            Privacy = !Privacy;

            if (!IsRequesting)
            {
                Invoke(InvokeSource.Ui);
            }
        }

        /// <summary>
        /// Builds a settings object around this button and shows it through CdtManager's dialog
        /// service.
        /// </summary>
        private void ShowAdvancedSettings()
        {
            var settings = new CdtSpeedDialSettings(_logService, this, 
                _cloudHubService, _groupStore, _userInfoCacheService);

            CdtManager.DialogService.ShowDialog("AdvancedSettings", "settings", settings);
        }

        public IGatewayService GatewayService { get; }
        public IContactInfo Contact { get; }
        public ICommand ShowAdvancedSettingsCommand { get; }

        /// <summary>
        /// The extension changes only when the contact names a non-empty default that differs from
        /// the selected extension's number. Label and content notifications follow, then a cloud
        /// hub update that also refreshes the call well.
        /// </summary>
        public void ApplySettings(IContactInfo contact)
        {
            if (!String.IsNullOrEmpty(contact.DefaultOutboundExtension) && (contact.DefaultOutboundExtension != ((IAppearanceExtension<ICdtExtensionAppearanceModel>)SelectedExtension)?.ExtensionNumber))
            {
                SelectedExtension = CdtManager.GetExtensionByNumber(contact.DefaultOutboundExtension);
            }

            RaisePropertyChanged(nameof(ButtonLabel));
            RaisePropertyChanged(nameof(ButtonContentString));
      
            UpdateCloudHub(true);
        }
        
        public bool IsBoxedOn
        {
            get => _isBoxedOn;
            set => SetProperty(ref _isBoxedOn, value);
        }

        /// <summary>
        /// Reads LineAppearanceModel.State, so it expects a linked line. The float manager is told
        /// only when eligibility flips; for example, a change from false to true calls
        /// SetItem(this, true).
        /// </summary>
        public override void TryUpdateActivitiesList()
        {
            var prevValue = CanAddIntoActivity;
            var canAddToActivities = LineAppearanceModel.State.IsInActivities(AllowRemoteActiveFloat);
            CanAddIntoActivity = canAddToActivities;
            if (AllowFloat && prevValue != canAddToActivities)
            {
              PaginationFloatManager.SetItem(this, canAddToActivities);
            }
        }

        /// <summary>
        /// Only key-down starts a call, as a hardware-sourced speed dial honouring AlwaysBoxOn;
        /// key-up is ignored and the result is always false.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false,
            AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isKeyDown) 
            {
                Invoke(InvokeSource.Hardware, deviceTarget: audioDeviceTarget, isBoxOn: Contact.AlwaysBoxOn);
            }

            return false;
        }
  
        /// <summary>
        /// Requires the service to enable recording for this button, and either no linked line or a
        /// line whose state permits toggling.
        /// </summary>
        public bool CanToggleRecordingOnDemand()
        {
          return RecordingOnDemandService.RecordingOnDemandEnabledForButton(this) && (LineAppearanceModel?.State.CanToggleRecordingOnDemand() == true || LineAppearanceModel == null);
        }

        /// <summary>
        /// When idle, the flag flips, the change is logged, and a speed dial starts with the new
        /// value; a cloud-hub source maps to Hardware. When linked, the toggle goes to the
        /// appearance only if its state allows it, and is otherwise dropped.
        /// </summary>
        public void ToggleRecording(ToggleRecordingFrom? source, bool fromCloudHub)
        {
          if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(this))
          {
            if (this.LineAppearanceModel == null)
            {
              RecordingOnDemand = !RecordingOnDemand;
              _logService.Kpi($"Recording Toggle {(RecordingOnDemand ? "on" : "off")} for CDT used from {(source.HasValue ? Enum.GetName(typeof(ToggleRecordingFrom), source) : "unknown")}");
              CdtManager.InvokeSpeedDial(this, CloudDialToneInvokeMode.Default, fromCloudHub ? InvokeSource.Hardware : InvokeSource.Ui, recordingOnDemand: RecordingOnDemand);
            }
            else if (LineAppearanceModel?.State.CanToggleRecordingOnDemand() == true)
            {
              LineAppearanceModel.ToggleRecording(source, fromCloudHub);
            }
          }
        }

        /// <summary>
        /// Queued on the gateway; only an idle button adopts the global value, so a linked call
        /// keeps its own recording setting.
        /// </summary>
        public void RecordingOnDemandGlobalChanged(bool recordingEnabled)
        {
          GatewayService.RunOnGatewayQueue(gw => 
          { 
            if (this.LineAppearanceModel == null)
            { 
              this.RecordingOnDemand = recordingEnabled; 
            } 
          });
        }
        
        public ButtonRecordingOption ButtonRecordingOption
        {
          get => _buttonRecordingOption;
          set
          {
            SetProperty(ref _buttonRecordingOption, value, nameof(ButtonRecordingOption));
          }
        }

        /// <summary>
        /// Precedence for the option: the linked appearance, then the selected extension (when
        /// either is recording-aware), then the user's VoiceRecording preference. The enabled and
        /// default flags are then re-read from the service.
        /// </summary>
        private void SetButtonRecordingOnDemand()
        {
          // first get the proper value from the model.  It will be null if there is none
          ButtonRecordingOption = _lineAppearanceModel is IRecordingOnDemandAware rodModel ? rodModel.ButtonRecordingOption
            : _selectedExtension is IRecordingOnDemandAware selectedExtensionRodModel ? selectedExtensionRodModel.ButtonRecordingOption
            // if the model is null then default to the preference
            : _userPreferenceCacheService.General.VoiceRecording ? ButtonRecordingOption.On : ButtonRecordingOption.Off;
          RecordingOnDemandEnabled = RecordingOnDemandService.RecordingOnDemandEnabledForButton(this);
          RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
        }

        /// <summary>
        /// Always notifies the cloud hub. The button board then gets either a fixed idle snapshot
        /// (Idle as both current and previous state, contact-based content) or the linked
        /// appearance's state, device, priority, hold-recall, privacy lock and content. The flag
        /// before AlwaysBoxOn is false when idle and true when linked.
        /// </summary>
        public void UpdateCloudHub(bool updateCallWell)
        {
            _cloudHubService.UpdateButton(this, updateCallWell);
            if (LineAppearanceModel == null)
            {
                _buttonBoardService.UpdateCdtSpeedDial(C9RefNum, CdtState.Idle, CdtState.Idle, ButtonLabel, -1, (AudioDeviceTarget)(-1), false,
                  false, false, ButtonContentString, IsRequesting, false, Contact.AlwaysBoxOn);
            }
            else
            {
              _buttonBoardService.UpdateCdtSpeedDial(C9RefNum, LineAppearanceModel.State, LineAppearanceModel.PreviousState,
                ButtonLabel, -1, LineAppearanceModel.AudioDeviceType, LineAppearanceModel.ExtensionViewModel.Priority,
                LineAppearanceModel.IsHoldRecall, LineAppearanceModel.ShowPrivacyLock, LineAppearanceModel.ButtonContentString, IsRequesting, true, Contact.AlwaysBoxOn);
            }
        }
    }

    /// <summary>
    /// Bindable pairing of a group dial pad item with an IsSelected flag that raises change
    /// notifications.
    /// </summary>
    public class GroupBroadCastTemp : BindableBase
    {
        public IGroupDialPadItem GroupDialPadItem { get; }

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public GroupBroadCastTemp(IGroupDialPadItem groupDialPadItem)
        {
            GroupDialPadItem = groupDialPadItem;
        }
    }
}
