/*
 * Models one appearance of a cloud dial tone extension as a bindable view model. It holds the call
 * state, volume, privacy and recording-on-demand flags, far-end details, and the links to
 * conference legs, a speed dial or a boxed-on wrapper. Parsed socket objects arrive through
 * TransitionState, TransitionBoxOnState or TransitionUnsupervisedState, which copy capability
 * flags from a CdtStateChange, assign State and then act on ring, drop, recording and conference
 * actions. The State setter drives the duration, hold, hold-recall and transfer-hold timers, the
 * activity list and the far-end display text, and most visible changes end in UpdateCloudHub.
 * Register loads the saved volume and subscribes the gateway channel; UnSubscribe reports offline,
 * stops tones and timers and resets the state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.RemoteControl;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using C9CallTypes.CloudDialTone.AdvancedSettings;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using DrameNix.Contracts.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services;
using C9CallTypes.CloudDialTone.SoParsing;
using C9CallTypes.CloudDialTone.Utility;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using C9ButtonBoard.Contracts.Services;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using C9StateMachine;
using Newtonsoft.Json;
using Prism.Commands;

namespace C9CallTypes.CloudDialTone
{
    /// <summary>
    /// One instance exists per appearance number passed to the constructor, and only instance 1 is
    /// marked primary. Most fields below are backing stores for properties that raise change
    /// notifications through SetProperty, and several setters push the appearance to cloud hub when
    /// SetProperty reports a change.
    /// </summary>
    public class CdtExtensionAppearanceModel : CdtDialPadModelBase, ICdtExtensionAppearanceModel, IVolumeControl,
        IRecordingOnDemandAware, IActivityRecordable, IConferencable, IHardwareButtonPressAware
    {
        /// <summary>
        /// Tone name handed to the RingBackTone object built in PlayRingbackTone.
        /// </summary>
        private const string RingBackTone = "RingBackTone";
        /// <summary>
        /// Seconds before the first hold-recall tone after an I-hold or all-hold. It is also the
        /// repeat interval for every later tone, whatever kind of hold started the recall.
        /// </summary>
        private const int HoldRecallToneDelay = 30;
        /// <summary>
        /// Seconds before the first hold-recall tone when the call enters the all-held state; later
        /// repeats use HoldRecallToneDelay instead.
        /// </summary>
        private const int HoldRecallAllHeldToneDelay = 60;
        /// <summary>
        /// Upper bound on attached leg twos: once this many are attached, TransitionState sets
        /// CanConferenceHold to false.
        /// </summary>
        private const int MaxConferenceLegs = 8;

        /// <summary>
        /// Level that ToggleSilence restores when the remembered level is below 4.
        /// </summary>
        private int _defaultVolume = 15;
        
        private bool _privacy;

        private bool _showPrivacyLock;

        private ClickHandlerMode _clickHandlerMode;

        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ITaskFactory _taskFactory;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly ICdtManager _cdtManager;
        private readonly ISoundPlayer _soundPlayer;
        private readonly ICloudHubService _cloudHubService;
        private readonly IProtobufService _protobufService;
        private readonly ICallHistoryService _callHistoryService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IWarningToneService _warningToneService;
        private readonly ICdtUnsupervisedConferenceManager _unsupervisedConferenceManager;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IRemoteControllerManager _remoteControllerManager;
        private readonly ICdtRemoteStatusUploader<C9StateMachine.CdtState, ICdtExtensionAppearanceModel> _cdtRemoteStatusUploader;
        /// <summary>
        /// Cancels the repeating hold-recall loop. A new source replaces it each time a hold
        /// starts, so the running loop checks the source it captured and not this field.
        /// </summary>
        private CancellationTokenSource _holdRecallTokenSource;
        /// <summary>
        /// Cancels the pending transfer-hold timeout. StartTransferHoldTimer recreates it and
        /// StopTransferHoldTimer cancels, disposes and nulls it.
        /// </summary>
        private CancellationTokenSource _holdCancelTokenSource;
        /// <summary>
        /// Backing list exposed as ConferenceLegTwos. TransitionState removes this appearance from
        /// a head's list on a split and clears the list when the whole supervised conference
        /// dissolves.
        /// </summary>
        private readonly List<ICdtExtensionAppearanceModel> _conferenceLegTwos;
        /// <summary>
        /// Transfer-hold timeout in seconds, read once at construction and used each time transfer
        /// hold is entered.
        /// </summary>
        private readonly int _transferHoldTimeSpan;
        /// <summary>
        /// True between Link and UnLink. It gates speed dial updates in UpdateCloudHub and
        /// TryUpdateActivitiesList, and the State setter unlinks once call activity ends.
        /// </summary>
        private bool _linked;
        private bool _deviceInUse;
        private bool _canHold;
        private bool _canTransferHold;
        private bool _canConferenceHold;
        private bool _displayError;
        private int _instanceId;
        private int _volume;
        /// <summary>
        /// Level before the last real volume change, kept for the mute and silence toggles; the
        /// toggles also overwrite it directly.
        /// </summary>
        private int _previousVolume;
        private CdtState _state;
        private ICdtSpeedDialViewModel _speedDial;
        private AudioDeviceTarget _audioDeviceType;
        private readonly IAudioPlayer _ringbackTonePlayer;
        private bool _rememberDevice;
        private DateTime _callHoldStartTime;
        private DateTime _callDurationStartTime;
        private bool _isHoldRecall;
        private string _farendNumber;
        private string _preConnectedFarendNumber;
        private bool _isMuted;
        /// <summary>
        /// Set by RegistrationSetup and cleared by UnSubscribe. While false, volume changes are not
        /// written to the cached button volume settings.
        /// </summary>
        private bool _gatewayInitialized;
        private bool _isPrimary;
        private bool _isRecordingOn;
        private bool _isButtonMuted;
        private ObservableCollection<ButtonUser> _buttonUsers;
        private bool _canCompleteTransfer;
        private string _farendName;
        private string _callerId;
        private string _buttonContentString;
        private Session _gatewaySession;
        /// <summary>
        /// Session replaced by the last GatewaySession assignment. Its Cname is the fallback for
        /// caller id and contact lookup when the current session has none.
        /// </summary>
        private Session _previousGatewaySession;
        private string _callWellAppearanceInstanceLabel;
        private bool _isFarendMuted;
        private string _legFarendNumber;
        private string _legFarendName;
        private bool _isGatewayActive;
        private bool _pushToTalk;
        private IList<Session> _peers;
        private string _arFarendName;
        private bool _recordingOnDemand;
        private CloudDialToneStateMachine _stateMachine;
        private ObservableCollection<ButtonUser> _activeParticipants;
        private bool _hasActivePeersFromSoSession;
        private bool _hasActivePeersFromMeeting;
        private IEnumerable<Session> _activePeersFromSoSession;
        private IEnumerable<Session> _activePeersFromMeeting;
        /// <summary>
        /// Conference id remembered on entering the unsupervised state machine. It is reused when
        /// creating roster users and cleared on leaving that machine.
        /// </summary>
        private string _lastKnownConferenceId;
        private bool _joinedUnsupervisedViaOther;
        private IEnumerable<IUnsupervisedOnCallUser> _onUnsupervisedConferenceCallUsersFull;
        private IEnumerable<IUnsupervisedOnCallUser> _onUnsupervisedConferenceCallUsers;
        /// <summary>
        /// UserInMeeting text from the last unsupervised update. The roster is rebuilt from scratch
        /// only when this text changes.
        /// </summary>
        private string _lastUserInMeeting;
        private string _activePeerSurnames;
        private bool _ringtoneSilenced;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CdtExtensionAppearanceModel"/> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="dispatcherProvider">The dispatcher provider.</param>
        /// <param name="taskFactory">The task factory.</param>
        /// <param name="applicationSettingsCacheService">The application settings cache service.</param>
        /// <param name="appSettingsService">The application settings.</param>
        /// <param name="gatewayService">The gateway service.</param>
        /// <param name="audioDeviceManager">The audio device manager.</param>
        /// <param name="buttonStore">The button store.</param>
        /// <param name="cdtManager">The owner.</param>
        /// <param name="soundPlayer">The sound player.</param>
        /// <param name="appearance">The appearance.</param>
        /// <param name="cdtExtension">The cdt extension.</param>
        /// <param name="paginationFloatManager">The pagination float manager.</param>
        /// <param name="cloudHubService">The cloud hub service.</param>
        /// <param name="protobufService">The protobuf service.</param>
        /// <param name="callHistoryService">The call history service.</param>
        /// <param name="userPreferenceCacheService">The user preference cache service.</param>
        /// <param name="warningToneService">The warning tone service.</param>
        /// <param name="recordingOnDemandService">The Recording On Demand service.</param>
        /// <param name="uiClickModeService">The ui click mode service.</param>
        /// <param name="unsupervisedConferenceManager">The unsupervised conference manager</param>
        /// <param name="buttonBoardService">The button board service.</param>
        /// <param name="instance">The instance.</param>
        public CdtExtensionAppearanceModel(ILogService logService, IDispatcherProvider dispatcherProvider, ITaskFactory taskFactory,
            IApplicationSettingsCacheService applicationSettingsCacheService, IAppSettingsService appSettingsService, IGatewayService gatewayService, 
            IAudioDeviceManager audioDeviceManager, IButtonStore buttonStore, ICdtManager cdtManager, ISoundPlayer soundPlayer, DrariRia.Dto.CdtAppearance appearance, 
            ICdtExtensionViewModel cdtExtension, IPaginationFloatManager paginationFloatManager, ICloudHubService cloudHubService, IProtobufService protobufService,
            ICallHistoryService callHistoryService, IUserPreferenceCacheService userPreferenceCacheService, IWarningToneService warningToneService, 
            IRecordingOnDemandService recordingOnDemandService, IUIClickModeService uiClickModeService, ICdtUnsupervisedConferenceManager unsupervisedConferenceManager,
            IButtonBoardService buttonBoardService, int instance, IRemoteControllerManager remoteControllerManager, ICdtRemoteStatusUploader<C9StateMachine.CdtState, ICdtExtensionAppearanceModel> cdtRemoteStatusUploader,  IAudioPlayerFactory audioPlayerFactory)
            : base(logService, cdtManager, buttonStore, paginationFloatManager, recordingOnDemandService, uiClickModeService)
        {
            AudioDeviceManager = audioDeviceManager;
            _dispatcherProvider = dispatcherProvider;
            _taskFactory = taskFactory;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _cdtManager = cdtManager;
            _soundPlayer = soundPlayer;
            _cloudHubService = cloudHubService;
            _protobufService = protobufService;
            _callHistoryService = callHistoryService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _warningToneService = warningToneService;
            _unsupervisedConferenceManager = unsupervisedConferenceManager;
            _buttonBoardService = buttonBoardService;
            // Dedicated player whose device list is checked before ring back starts, so a missing
            // device can be logged.
            _ringbackTonePlayer = audioPlayerFactory.Create();

            ExtensionViewModel = cdtExtension;
            InstanceId = instance;
            _remoteControllerManager = remoteControllerManager;
            _cdtRemoteStatusUploader = cdtRemoteStatusUploader;
            // Only the appearance created with instance number 1 is primary.
            IsPrimary = instance == 1;
            GatewayService = gatewayService;
            RecordingFile = string.Empty;
            // The button shows the extension number until a call supplies far-end text.
            // TrySetFarendInformation restores the same text on idle or offline.
            _buttonContentString = ExtensionViewModel.ExtensionNumber;
            // A missing appearance id becomes 0.
            Id = appearance.Id.GetValueOrDefault(0);
            // On this first assignment no state exists yet, so the State setter skips its
            // transition helpers and its cloud hub update.
            State = CdtState.Offline;
            // PreviousState is forced to Offline so later transitions compare against a real state
            // and not null.
            PreviousState = CdtState.Offline;
            // Clicks stay disabled until a state change supplies a click mode.
            ClickHandlerMode = ClickHandlerMode.Disabled;
            // Privacy starts from the privacy service default, and the gateway receives it later
            // with the channel subscription in Register.
            Privacy = _cdtManager.PrivacyService.IsPrivacyDefaultOn;
            C9RefNum = appearance.C9RefNum;
            // The activity record identifier reuses the same reference number.
            ArIdentifier = appearance.C9RefNum;
            SetCdtDivertTargetCommand = new DelegateCommand<ICdtExtensionViewModel>(
                extensionVm => { SetCdtDivertTarget(extensionVm); });
            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            ToggleMuteButtonVolumeCommand = new DelegateCommand(ToggleMuteButtonVolume);
            // Takes an untyped argument from the view. A boxed-on wrapper takes over the whole
            // click. An AudioDeviceTarget switches to dual box-on on that device. A bool true
            // invokes as a cloud hub hardware press. Anything else, including false or null, is a
            // plain mouse-down from the UI with no device.
            InvokeAction = o =>
            {
                if (BoxedOnWrapper != null)
                {
                    BoxedOnWrapper.InvokeCommand.Execute(o);
                    return;
                }

                var invokeMode = CloudDialToneInvokeMode.MouseDown;
                var isBargeInBoxOn = false;
                AudioDeviceTarget? audioDevice = null;

                if (o is AudioDeviceTarget)
                {
                    AudioDeviceTarget value = (AudioDeviceTarget)o;
                    invokeMode = CloudDialToneInvokeMode.DualBoxOn;
                    audioDevice = value;
                }
                else if (o is bool)
                {
                    isBargeInBoxOn = (bool)o;
                }

                if (isBargeInBoxOn)
                {
                    Invoke(invokeMode, null, HardwareType.CloudHub, false);
                }
                else
                {
                    Invoke(invokeMode, audioDevice, null, false);
                }
            };
            // Barge and box-on always uses the default cloud dial tone device and asks for box-on.
            BargeAndBoxOnCommand = new DelegateCommand(() =>
            {
                _logService.Kpi($"Barge and Box-On on button {C9RefNum}");
                Invoke(CloudDialToneInvokeMode.DualBoxOn,
                    AudioDeviceManager.GetDefaultDevice(CallType.CloudDialTone), null, true);
                return;
            });
            // Release goes through the same Invoke path with no device and no hardware, so it
            // counts as a UI action.
            ReleaseCommand = new DelegateCommand(() =>
            {
                Invoke(CloudDialToneInvokeMode.Release, null, null, false);
                return;
            });
            TogglePrivacyCommand = new DelegateCommand(TogglePrivacy);
            MouseRightCommand = new DelegateCommand(OnMouseRightClickAction);
            OpenContextMenuCommand = new DelegateCommand(OnMouseRightClickCallWellAction);
            CallwellDotsOpenContextMenuCommand = new DelegateCommand(TouchModeDotsCallWellAction);
            DotsOpenContextMenuCommand = new DelegateCommand(TouchModeDotsAction);
            SplitLegCommand = new DelegateCommand(() =>
            {
                CdtManager.SplitLeg(this, InvokeSource.Ui);
            });
            // The leg mute commands pass the inverse of the current far-end mute flag, so each
            // press flips it.
            ToggleMuteLegCommand = new DelegateCommand(() =>
            {
                 CdtManager.ToggleConferenceFarEndMute(this, !IsFarendMuted, InvokeSource.Ui);
            });
            UnsupervisedSplitLegCommand = new DelegateCommand(() =>
            {
                CdtManager.SplitUnsupervisedLeg(this, InvokeSource.Ui);
            });
            UnsupervisedToggleMuteLegCommand = new DelegateCommand(() =>
            {
                 CdtManager.ToggleUnsupervisedConferenceFarEndMute(this, !IsFarendMuted, InvokeSource.Ui);
            });
            EndUnsupervisedConferenceCommand = new DelegateCommand(() =>
            {
                 CdtManager.EndUnsupervisedConference(InvokeSource.Ui, this);
            });
            ToggleRecordOnDemandCommand = new DelegateCommand<ToggleRecordingFrom?>(source =>
            {
                ToggleRecording(source, false);
            });
            Participants = new ObservableCollection<Session>();
            ButtonUsers = new ObservableCollection<ButtonUser>();
            ActiveParticipants = new ObservableCollection<ButtonUser>();
            _conferenceLegTwos = new List<ICdtExtensionAppearanceModel>();
            // Falls back to 15 seconds when the setting has no value.
            _transferHoldTimeSpan = appSettingsService.Get(IntegerAppSetting.TransferHoldToHoldInSeconds) ?? 15;
            // Recording-on-demand and the recorded flag start from the button defaults.
            // TryResetRecordingOnDemand restores the same pair when a call ends.
            RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
            IsRecordingOn = InitiallyRecorded;
            // This will prevent us from having to add this check to every time this collection is used
            OnUnsupervisedConferenceCallUsersFull = new List<IUnsupervisedOnCallUser>();
        }

        public ICommand ToggleMuteButtonVolumeCommand { get; }

        /// <summary>
        /// Maintained by the Volume setter: true exactly when the stored level is 0.
        /// </summary>
        public bool IsButtonMuted
        {
            get => _isButtonMuted;
            private set => SetProperty(ref _isButtonMuted, value);
        }
        
        public string ArIdentifier { get; }

        /// <summary>
        /// Full unsupervised conference roster, including this user's own entry. Only the
        /// constructor and TransitionUnsupervisedState assign it, and each assignment is a fresh
        /// list.
        /// </summary>
        public IEnumerable<IUnsupervisedOnCallUser> OnUnsupervisedConferenceCallUsersFull
        {
            get
            {
                return _onUnsupervisedConferenceCallUsersFull;
            }
            private set
            {
                 // Only a real change rebuilds the derived roster. That roster leaves out the
                 // entries flagged IsSelf.
                 if(SetProperty(ref _onUnsupervisedConferenceCallUsersFull, value))
                 {
                     OnUnsupervisedConferenceCallUsers = value.Where(u => !u.IsSelf).ToList();
                     
                     // If someone is added to the OnUnsupervisedConferenceCallUsers list, we want to update the icon to show that.
                     if (value.Any())
                     {
                         UpdateCloudHub(true);
                     }
                 }
            }
        }

        /// <summary>
        /// Roster without the self entry. ActiveParticipants, GetUnsupervisedPrivacy and the
        /// meeting peer sessions are built from the C9 users in it.
        /// </summary>
        public IEnumerable<IUnsupervisedOnCallUser> OnUnsupervisedConferenceCallUsers 
        { 
            get
            {
                return _onUnsupervisedConferenceCallUsers;
            }
            private set
            {
                SetProperty(ref _onUnsupervisedConferenceCallUsers, value);
            }
        }
        
        public ICommand EndUnsupervisedConferenceCommand { get; }
        
        public DelegateCommand<ToggleRecordingFrom?> ToggleRecordOnDemandCommand { get; set; }

        public string ActivityRecordTimeStamp { get; set; }
        public string ActivityRecordUniqueIdentifier { get; set; }

        public IAudioDeviceManager AudioDeviceManager { get; }

        /// <summary>
        /// Property to cache off current volume to restore after a conference is ended
        /// </summary>
        public int? CachedVolume { get; set; }

        /// <summary>
        /// Gets or sets the presence.
        /// </summary>
        /// <value>The presence.</value>
        public ObservableCollection<Session> Participants { get; }

        /// <summary>
        /// Mouse right click command, for context menu actions
        /// </summary>
        public ICommand MouseRightCommand { get; }

        /// <summary>
        /// Mouse right click command, for call well context menu actions
        /// </summary>
        public ICommand OpenContextMenuCommand { get; }

        /// <summary>
        /// Mouse right click command to enable context menu options on the Callwell on Touch mode.
        /// </summary>
        public ICommand CallwellDotsOpenContextMenuCommand { get; }

        /// <summary>
        /// Mouse right click command to enable context menu options on the Dialboard on Touch mode.
        /// </summary>
        public ICommand DotsOpenContextMenuCommand { get; }

        /// <summary>
        /// Split leg from conference command
        /// </summary>
        public ICommand SplitLegCommand { get; }

        /// <summary>
        /// Toggle mute conference leg (far end only)
        /// </summary>
        public ICommand ToggleMuteLegCommand { get; }

        /// <summary>
        /// Split leg from unsupervised conference command
        /// </summary>
        public ICommand UnsupervisedSplitLegCommand { get; }

        /// <summary>
        /// Toggle mute unsupervised conference leg (far end only)
        /// </summary>
        public ICommand UnsupervisedToggleMuteLegCommand { get; }

        /// <summary>
        /// Whether the conference is currently being split.
        /// </summary>
        public bool SplitConference { get; set; }

        /// <summary>
        /// Any value is clamped to 0..30 before it is stored, so 45 becomes 30 and -3 becomes 0.
        /// When the clamped value equals the current one, none of the side effects run.
        /// </summary>
        public int Volume
        {
            get => _volume;
            set
            {
                var newVolume = Math.Max(0, Math.Min(30, value));
                var prevVolume = _volume;
                if (SetProperty(ref _volume, newVolume))
                {
                    // Remembered before the side effects run, so VolumeChanged and the toggles see
                    // the level that was replaced.
                    _previousVolume = prevVolume;
                    VolumeChanged(_previousVolume, _volume);
                    // Before registration, the cached settings entry is not touched.
                    if (_gatewayInitialized)
                    {
                        SetVolumeOnSettings();
                    }

                    // A leg two of a supervised conference forwards its level to its leg one. A
                    // leg one forwards the level to each leg two and then sets its own gateway
                    // channel. Any other appearance, including a leg two with no leg one, only
                    // sets its own channel.
                    if (ConferenceLegOne != null && StateMachine == CloudDialToneStateMachine.Leg2Supervisor)
                        ConferenceLegOne.SetVolume(_volume);
                    else if (StateMachine == CloudDialToneStateMachine.Leg1Supervisor)
                    {
                        foreach (var leg in ConferenceLegTwos)
                        {
                            leg.SetVolume(_volume);
                        }

                        GatewayService.SetChannelVolume(C9RefNum, Volume);
                    }
                    else
                        GatewayService.SetChannelVolume(C9RefNum, Volume);

                    IsButtonMuted = newVolume == 0;
                }
            }
        }

        /// <summary>
        /// Quick mute from the context menu. Muting remembers the current level; unmuting restores
        /// it, or uses 20 when the remembered level is 0. Example: at 12, mute stores 12 and sets
        /// 0; unmute sets 12 again and then clears the remembered level.
        /// </summary>
        private void ToggleMuteButtonVolume()
        {
            if (IsButtonMuted)
            {
                if(_previousVolume < 1)
                {
                    Volume = 20;
                }
                else
                {
                    Volume = _previousVolume;
                }
                _previousVolume = 0;
                _logService.Kpi($"Quick unmute used on volume slider in context menu");
            }
            else
            {
                _previousVolume = Volume;
                Volume = 0;
                _logService.Kpi($"Quick mute used on volume slider in context menu");
            }
        }
        
        public int GetVolume()
        {
            return Volume;
        }

        public void SetVolume(int volume)
        {
            Volume = volume;
        }
        /// <summary>
        /// Silence toggle that also drives the ringer. At level 0 it restores the remembered level,
        /// or _defaultVolume (15) when that level is below 4, and unsilences the ring tone.
        /// Otherwise it drops to 0 and silences. Example: a remembered 2 gives 15; a remembered 9
        /// gives 9.
        /// </summary>
        public void ToggleSilence()
        {
            if (GetVolume() == 0)
            {
                SetVolume(_previousVolume < 4 ? _defaultVolume : _previousVolume);
                _soundPlayer.UnSilence(C9RefNum, ExtensionViewModel.RingToneVolume);
                RingtoneSilenced = false;
            }
            else
            {
                SetVolume(0);
                _soundPlayer.Silence(C9RefNum);
                RingtoneSilenced = true;
            }
        }

        /// <summary>
        /// Also set by VolumeChanged and RegistrationSetup whenever the level reaches or leaves 0.
        /// It is passed to incoming ring notifications.
        /// </summary>
        public bool RingtoneSilenced
        {
            get => _ringtoneSilenced;
            private set => SetProperty(ref _ringtoneSilenced, value);
        }
        
        /// <summary>
        /// Float options come from the owning extension, so every appearance of that extension
        /// reports the same values.
        /// </summary>
        public override bool AllowFloat
        {
            get { return ExtensionViewModel.AllowFloat; }
        }

        public override bool AllowRemoteActiveFloat
        {
            get { return ExtensionViewModel.AllowRemoteActiveFloat; }
        }

        public long Id { get; }

        #region From CdtButton

        public ObservableCollection<ButtonUser> ButtonUsers
        {
            get => _buttonUsers;
            set => SetProperty(ref _buttonUsers, value);
        }

        public ObservableCollection<ButtonUser> ActiveParticipants
        {
            get => _activeParticipants;
            set => SetProperty(ref _activeParticipants, value);
        }

        public bool DeviceInUse
        {
            get => _deviceInUse;
            set => SetProperty(ref _deviceInUse, value);
        }

        public override string ButtonLabel => ExtensionViewModel.DisplayName;

        /// <summary>
        /// Stores the level in the cached per-button volume list, keyed by C9RefNum, and adds an
        /// entry on first use. GetVolumeFromSettings reads the same entry back at registration.
        /// </summary>
        private void SetVolumeOnSettings()
        {
            ButtonVolume button = _applicationSettingsCacheService.ButtonVolumes
                .FirstOrDefault(x => x.Name.Equals(C9RefNum));
            if (button == null)
            {
                button = new ButtonVolume
                {
                    Name = C9RefNum,
                    Volume = Volume
                };
                _applicationSettingsCacheService.ButtonVolumes.Add(button);
            }
            
            button.Volume = Volume;
        }
        
        /// <summary>
        /// Returns the saved level for this button, or 20 when no entry exists.
        /// </summary>
        protected int GetVolumeFromSettings()
        {
            var volume = 20;
            var button = _applicationSettingsCacheService.ButtonVolumes
                .FirstOrDefault(x => x.Name.Equals(C9RefNum));
            if(button != null)
            {
                volume = button.Volume;
            }

            return volume;
        }


        /// <summary>
        /// Whether we should remember the device next time the line appearance is active.
        /// </summary>
        public bool ShouldRememberDevice
        {
            get => _rememberDevice;
            set => SetProperty(ref _rememberDevice, value);
        }

        /// <summary>
        /// Simple enumeration for head of conference leg.  This is a ICdtExtensionAppearanceModel because we need to 
        /// invoke the Call Handler from here; which needs To and From device
        /// </summary>
        public ICdtExtensionAppearanceModel ConferenceLegOne { get; set; }
        /// <summary>
        /// Tail end, or pointers to the underlying conference extensions that are considered at the Tail Line End.  This will be null
        /// when the state machine is in the Conference Tail Leg and equal to the Head, when the head is called after a conference
        /// is terminated
        /// </summary>
        public IList<ICdtExtensionAppearanceModel> ConferenceLegTwos => _conferenceLegTwos;

        /// <summary>
        /// Extension number and instance joined by 'x'; for example, extension 2001 with instance 2
        /// gives 2001x2.
        /// </summary>
        public string AppearanceInstanceLabel => $"{ExtensionViewModel.ExtensionNumber}x{InstanceId}";

        /// <summary>
        /// Gets the call well button label.
        /// </summary>
        /// <value>The call well button label.</value>
        public string CallWellAppearanceInstanceLabel
        {
            get => _callWellAppearanceInstanceLabel;
            private set => SetProperty(ref _callWellAppearanceInstanceLabel, value);
        }

        /// <summary>
        /// The phone number from which a call was received.
        /// </summary>
        public string FarendNumber
        {
            get => _farendNumber;
            private set => SetProperty(ref _farendNumber, value);
        }
        /// <summary>
        /// The name of the person who called.
        /// </summary>
        public string FarendName
        {
            get => _farendName;
            private set => SetProperty(ref _farendName, value);
        }

        /// <summary>
        /// The name of the person who initiate the call.
        /// </summary>
        public string CallerId
        {
            get => _callerId;
            private set => SetProperty(ref _callerId, value);
        }
        
        /// <summary>
        /// Actual number that is connected to the call.
        /// </summary>
        public string LegFarendNumber
        {
            get => _legFarendNumber;
            private set => SetProperty(ref _legFarendNumber, value);
        }

        public string PreConnectedFarendNumber
        {
            get => _preConnectedFarendNumber;
            set => SetProperty(ref _preConnectedFarendNumber, value);
        }

        /// <summary>
        /// Actual name that is associated with the number connected to call.
        /// </summary>
        public string LegFarendName
        {
            get => _legFarendName;
            private set => SetProperty(ref _legFarendName, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is gateway active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is gateway active; otherwise, <c>false</c>.
        /// </value>
        public bool IsGatewayActive
        {
            // Recomputed in TrySetFarendInformation from the gateway session's Ch value. A change
            // refreshes the button without the call well.
            get => _isGatewayActive;
            private set
            {
                if (SetProperty(ref _isGatewayActive, value))
                {
                    UpdateCloudHub(false);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance muted.
        /// </summary>
        /// <value><c>true</c> if this instance is muted; otherwise, <c>false</c>.</value>
        public bool IsMuted
        {
            // A real change refreshes cloud hub, including the call well, and refreshes the busy
            // light.
            get => _isMuted;
            set
            {
                if (SetProperty(ref _isMuted, value))
                {
                    UpdateCloudHub(true);
                    AudioDeviceManager.BusyLightService.Refresh();
                }
            }
        }

        public bool IsFarendMuted
        {
            get => _isFarendMuted;
            set
            {
                if (SetProperty(ref _isFarendMuted, value))
                {
                    UpdateCloudHub(true);
                }
            }
        }

        /// <summary>
        /// Maintained by the State setter: true only in I-ring, G-ring or all-busy.
        /// </summary>
        public bool CanCompleteTransfer
        {
            get => _canCompleteTransfer;
            set => SetProperty(ref _canCompleteTransfer, value);
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public CdtState State
        {
            get => _state;
            set
            {
                var stateChanged = !_state.AreEqual(value);
                // True only on the constructor's first assignment. That assignment skips the final
                // cloud hub update.
                bool firstState = State == null;
                if (stateChanged)
                {
                    PreviousState = State;
                    SetProperty(ref _state, value);
                    CanCompleteTransfer = _state.IsIRing || _state.IsGRing || _state.IsAllBusy;
                    
                    // A linked speed dial is released once call activity has ended.
                    if (_linked && State.HasCallActivityEnded())
                    {
                        UnLink();
                    }

                    if (State.IsIdle || State.IsOffline)
                    {
                        PostDial = null;
                        // Leaving a call pushes the stored volume straight to the gateway channel.
                        // Moving between idle and offline does not.
                        if (PreviousState != null && !PreviousState.IsIdle && !PreviousState.IsOffline)
                        {
                            GatewayService.DirectSetChannelVolume(C9RefNum, Volume);
                        }
                    }

                    // The helpers need a real previous state, so the first assignment skips them.
                    if (PreviousState != null)
                    {
                        // Leaving transfer hold stops the timeout at once, on the current thread.
                        if (PreviousState.IsITransferHold && !State.IsITransferHold)
                        {
                            StopTransferHoldTimer(false);
                        }

                        TryUpdateActivitiesList();
                        TryUpdateIsReady(PreviousState, State);
                        TryDurationTimer(PreviousState, State);
                        TryHoldTimer(PreviousState, State);
                        TryHoldRecall(PreviousState, State);
                        TryResetRecordingOnDemand(PreviousState, State);
                        // In the unsupervised state machine, the boxed-on wrapper is told to
                        // enforce latching after every state change.
                        if (StateMachine == CloudDialToneStateMachine.Unsupervised)
                        {
                            BoxedOnWrapper?.SetEnforcedLatching();
                        }
                    }

                    // Digits queued in PostDial are sent as tones once the call reaches all-busy.
                    // They are then cleared so they go only once.
                    if (State.IsAllBusy && !string.IsNullOrEmpty(PostDial))
                    {
                        CdtManager.SendTone(this, PostDial.GetPhoneNumber());
                        PostDial = null;
                    }

                    // Entering transfer hold starts the timeout with the configured seconds;
                    // StartTransferHoldTimer cancels any earlier timer first.
                    if (State.IsITransferHold)
                    {
                        StartTransferHoldTimer(_transferHoldTimeSpan);
                    }

                    // Recording is refreshed when a supervised call becomes all-busy from
                    // something other than a hold state, so resuming from hold does not trigger it
                    // again.
                    if (StateMachine != CloudDialToneStateMachine.Unsupervised && State.IsAllBusy 
                        && !PreviousState.IsIHold && !PreviousState.IsAllHold && !PreviousState.IsTransferConferenceHold())
                    {
                        _cdtManager.UpdateRecording(this);
                    }
                }
                // Runs on every assignment, even an unchanged one, so new gateway session data can
                // still change the display.
                var farEndChanged = TrySetFarendInformation();

                // Cloud hub is pushed only after construction, and only when the state or the
                // display text changed.
                if (!firstState && (farEndChanged || stateChanged))
                    UpdateCloudHub(true);
            }
        }

        public bool RecordingChanged { get; private set; }
        #endregion
        #region boxOn
        /// <summary>
        /// While set, clicks and hardware presses go to the wrapper or are ignored, cloud hub
        /// updates are forwarded to it, and unsupervised activity updates defer to it.
        /// </summary>
        public ICdtBoxOnDialPadItem BoxedOnWrapper { get; set; }

        /// <summary>
        /// Box on called party to called by boxing listener.
        /// </summary>
        public void BoxOn(ICdtBoxOnDialPadItem boxOnItem)
        {
            // The linked speed dial is marked boxed on when the box-on info carries one.
            if (BoxOnInfo?.SpeedDial is QuabeVia.Components.ExtensionAppearances.ISpeedDialViewModel speedDial)
            {
                speedDial.IsBoxedOn = true;
            }
            _soundPlayer.StopRingBack(C9RefNum);
            BoxedOnWrapper = boxOnItem;
            // A boxed-on appearance leaves the activity list and drops any speed dial link before
            // its own box state is set.
            CanAddIntoActivity = false;
            PaginationFloatManager.SetItem(this, false);
            UnLink();
            SelfBoxOnState = CdtBoxState.BoxOn;
        }

        public void UnboxOn()
        {
            // Reverses BoxOn, then re-evaluates activity membership, which BoxOn forced off,
            // before refreshing cloud hub and the call well.
            SelfBoxOnState = CdtBoxState.Standard;
            if (BoxOnInfo?.SpeedDial is QuabeVia.Components.ExtensionAppearances.ISpeedDialViewModel speedDial)
            {
                speedDial.IsBoxedOn = false;
            }
            BoxOnInfo = null;
            BoxedOnWrapper = null;
            TryUpdateActivitiesList();
            UpdateCloudHub(true);
        }
        #endregion

        /// <summary>
        /// Compares against the last stored socket object; a missing object or file name counts as
        /// empty. Example: with no previous object and a new name, the result is true; the same
        /// name twice gives false.
        /// </summary>
        private bool HasRecordingFileChanged(SocketObject socketObject)
        {
            var lastFileName = string.IsNullOrEmpty(LastReceivedSo?.RecordingFileName()) ? string.Empty : LastReceivedSo.RecordingFileName();
            return socketObject.RecordingFileName() != lastFileName;
        }
        
        public bool IsPeerPrivate { get; set; }
        
        /// <summary>
        /// Set through ActivePeersFromSoSession; a change refreshes cloud hub and the call well.
        /// </summary>
        public bool HasActivePeersFromSoSession
        {
            get => _hasActivePeersFromSoSession;
            private set
            {
                if (SetProperty(ref _hasActivePeersFromSoSession, value))
                {
                    UpdateCloudHub(true);
                }
            }
        }

        public bool HasActivePeersFromMeeting
        {
            get => _hasActivePeersFromMeeting;
            private set
            {
                if (SetProperty(ref _hasActivePeersFromMeeting, value))
                {
                    UpdateCloudHub(true);
                }
            }
        }

        public string GetExtensionNumber()
        {
            return ExtensionViewModel.ExtensionNumber;
        }

        /// <summary>
        /// Gets the previous state.
        /// </summary>
        /// <value>The state of the previous.</value>
        public CdtState PreviousState { get; protected set; }

        /// <summary>
        /// Gets or sets the start time of a call being active.
        /// </summary>
        /// <value>
        /// The start time of a call being active.
        /// </value>
        public DateTime CallDurationStartTime
        {
            get => _callDurationStartTime;
            set => SetProperty(ref _callDurationStartTime, value);
        }

        /// <summary>
        /// Gets or sets the start time the call was placed on hold.
        /// </summary>
        /// <value>
        /// The start time the call was placed on hold.
        /// </value>
        public DateTime CallHoldStartTime
        {
            get => _callHoldStartTime;
            set => SetProperty(ref _callHoldStartTime, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hold recall ringing.
        /// </summary>
        /// <value><c>true</c> if this instance is hold recall alerting; otherwise, <c>false</c>.</value>
        public bool IsHoldRecall
        {
            get => _isHoldRecall;
            set
            {
                if (SetProperty(ref _isHoldRecall, value))
                {
                    UpdateCloudHub(false);
                }
            }
        }

        /// <summary>
        /// Updates the cloud hub.
        /// </summary>
        public void UpdateCloudHub(bool updateCallWell = false)
        {
            _cloudHubService.UpdateButton(this, updateCallWell);
            _buttonBoardService.UpdateCdtAppearance(C9RefNum, ExtensionViewModel.ExtensionNumber,
                State, PreviousState,
                                                    ButtonLabel, GetVolume(),
                                                  AudioDeviceType, ExtensionViewModel.Priority, IsHoldRecall, ShowPrivacyLock,
                                                    ButtonContentString, SelfBoxOnState == CdtBoxState.BoxOn, JoinedUnsupervisedViaOther);

            if (_linked)
            {
                SpeedDial?.UpdateCloudHub(true);
            }

            if (BoxedOnWrapper != null)
            {
                BoxedOnWrapper.UpdateCloudHub(updateCallWell);
            }
        }

        public bool GetIsReadyForCallWell()
        {
            return State.IsCallWellReady();
        }

        /// <summary>
        /// Marshals to the UI dispatcher. If the current call well dial tone item holds an active
        /// call for the conference head (leg one, or this appearance when there is none) and the
        /// state can complete a conference, a key down completes it and a key up is swallowed. The
        /// manager setting chooses unsupervised or supervised completion. Any other case becomes an
        /// ordinary hardware press.
        /// </summary>
        public void CloudHubButtonJoinConference(bool pressed,
            HardwareType hardwareType, bool isLatching = false,
            AudioDeviceTarget? audioDeviceTarget = null,
            bool fromFavorites = false)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                ICdtExtensionAppearanceModel targetItem = ConferenceLegOne ?? this;
                if (_cloudHubService.TraderDialPadService.DialPadItem is ICallWellDialToneDialPadItem dialTone)
                {
                    if (State.CanCompleteConference() &&
                        dialTone.ActiveCalls.Any(c => c.Underlying == targetItem))
                    {
                        if (pressed)
                        {
                            if (CdtManager.UseUnsupervisedConference)
                            {
                                CdtManager.CompleteUnsupervisedConference(targetItem, InvokeSource.Hardware);
                            }
                            else
                            {
                                CdtManager.CompleteConference(targetItem, InvokeSource.Hardware);
                            }
                        }

                        return;
                    }
                }

                HardwarePress(pressed, hardwareType, isLatching, audioDeviceTarget, fromFavorites);
                
            }));
        }

        /// <summary>
        /// Only raises change notification. The gateway learns the value in TogglePrivacyGateway
        /// and at channel subscription.
        /// </summary>
        public bool Privacy
        {
            get => _privacy;
            set
            {
                SetProperty(ref _privacy, value);
            }
        }

        /// <summary>
        /// True only in the unsupervised state machine, when some other C9 user in the roster has
        /// privacy on. Any other state machine, or a null roster, gives false.
        /// </summary>
        public bool GetUnsupervisedPrivacy()
        {
            if (StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                var users = OnUnsupervisedConferenceCallUsersFull;
                return users?.OfType<UnsupervisedOnCallC9User>().Any(usu => usu.IsUserPrivacy && !usu.IsSelf) ?? false;
            }

            return false;
        }

        public bool ShowPrivacyLock
        {
            get => _showPrivacyLock;
            set
            {
                if(SetProperty(ref _showPrivacyLock, value))
                {
                    UpdateCloudHub(true);
                }
            }
        }

        public bool PushToTalk
        {
            get => _pushToTalk;
            private set => SetProperty(ref _pushToTalk, value);
        }

        /// <summary>
        /// Acts only in push-to-talk or in standard click mode. With push-to-talk the flag flips on
        /// every leg of this conference. From a leg two it toggles leg one and all of leg one's leg
        /// twos, this one included. From a leg one it toggles itself and each leg two. Otherwise it
        /// toggles only itself. Without push-to-talk, a standard click goes to the manager as a UI
        /// mouse-down.
        /// </summary>
        public void TogglePrivacy()
        {
            if (PushToTalk)
            {
                if (ConferenceLegOne != null)
                {
                    ConferenceLegOne.TogglePrivacyGateway();

                    foreach (var leg in ConferenceLegOne.ConferenceLegTwos)
                    {
                        leg.TogglePrivacyGateway();
                    }
                }
                else if (ConferenceLegTwos.Any())
                {
                    TogglePrivacyGateway();

                    foreach (var leg in ConferenceLegTwos)
                    {
                        leg.TogglePrivacyGateway();
                    }
                }
                else
                {
                    TogglePrivacyGateway();
                }
            }
            else if (ClickHandlerMode.IsStandard)
            {
                CdtManager.InvokeLineAppearance(this, InvokeSource.Ui, CloudDialToneInvokeMode.MouseDown, null, false, true);
            }
        }
        /// <summary>
        /// Flips the local flag, then sends the new value to this gateway channel.
        /// </summary>
        public void TogglePrivacyGateway()
        {
            Privacy = !Privacy;
            GatewayService.SetPrivacy(C9RefNum, Privacy);
        }
        /// <summary>
        /// Gets or sets the gateway session.
        /// </summary>
        /// <value>The gateway session.</value>
        public Session GatewaySession
        {
            get => _gatewaySession;
            set
            {
                // The replaced session is kept for caller id and contact lookups when the new
                // session lacks a name.
                _previousGatewaySession = _gatewaySession;
                _gatewaySession = value;
            }
        }

        /// <summary>
        /// Gets or sets me.
        /// </summary>
        /// <value>Me.</value>
        public Session Me { get; set; }

        /// <summary>
        /// Sessions in the meeting that can hear and speak to other non-peers in the meeting
        /// </summary>
        public IEnumerable<Session> ActivePeersFromSoSession
        {
            get => _activePeersFromSoSession;
            set
            {
                SetProperty(ref _activePeersFromSoSession, value);
                HasActivePeersFromSoSession = _activePeersFromSoSession?.Any() == true;
            }
        }

        /// <summary>
        /// Sessions in the meeting that can hear and speak to other non-peers in the meeting
        /// </summary>
        public IEnumerable<Session> ActivePeersFromMeeting
        {
            get => _activePeersFromMeeting;
            set
            {
                SetProperty(ref _activePeersFromMeeting, value);
                HasActivePeersFromMeeting = _activePeersFromMeeting?.Any() == true;
            }
        }

        public Session ConferenceSession { get; private set; }

        public bool CanHold
        {
            get => _canHold;
            private set => SetProperty(ref _canHold, value);
        }

        public bool CanTransferHold
        {
            get => _canTransferHold;
            private set => SetProperty(ref _canTransferHold, value);
        }

        public bool CanConferenceHold
        {
            get => _canConferenceHold;
            private set => SetProperty(ref _canConferenceHold, value);
        }

        public bool DisplayError
        {
            get => _displayError;
            private set => SetProperty(ref _displayError, value);
        }
        
        public ClickHandlerMode ClickHandlerMode
        {
            get => _clickHandlerMode;
            set => SetProperty(ref _clickHandlerMode, value);
        }

        /// <summary>
        /// Opens a dialog on a settings object built from this appearance; ApplySettings accepts
        /// that same settings type.
        /// </summary>
        public void ShowAdvancedSettings()
        {
            var settings = new CdtLineAppearanceSettings(this, CdtManager, _cloudHubService, _logService);
            CdtManager.DialogService.ShowDialog("AdvancedSettings", "settings", settings);
        }

        /// <summary>
        /// Volume controls.
        /// </summary>
        protected void VolumeChanged(int oldVolume, int newVolume)
        {
            // For a real change, it refreshes cloud hub without the call well and lets cloud hub
            // show the volume mode. It tells the warning tone service whether the line is live and
            // audible. It silences the ringer at 0 and unsilences it when rising from 0. Example:
            // 0 to 5 unsilences; 5 to 8 leaves the ringer alone.
            if (oldVolume != newVolume)
            {
                UpdateCloudHub(false);
                _cloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);
                _warningToneService.UpdateSession(
                    C9RefNum, State.IsIRing || State.IsGRing || State.IsAllBusy, newVolume > 0, AudioDeviceType,
                    GetWarningToneSessions().ToList(), IsRecordingOn);
                RingtoneSilenced = newVolume == 0;
                if (newVolume == 0)
                {
                    _soundPlayer.Silence(C9RefNum);
                }
                else if (oldVolume == 0)
                {
                    _soundPlayer.UnSilence(C9RefNum, ExtensionViewModel.RingToneVolume);
                }
            }
        }

        /// <summary>
        /// Invokes the specified invoke source type.
        /// </summary>
        /// <param name="invokeMode">The cdt invoke mode.</param>
        /// <param name="audioDeviceTarget">The audio device target.</param>
        /// <param name="hardwareType">The hardware type used to invoke the button.</param>
        /// <param name="boxOn">Whether box on should be used.</param>
        public void Invoke(CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget, HardwareType? hardwareType, bool boxOn = false)
        {
            // Any hardware type makes this a hardware invoke, but only CloudHub sets the cloud hub
            // flag. The current recording-on-demand choice travels with every invoke.
            CdtManager.InvokeLineAppearance(this, hardwareType.HasValue ? InvokeSource.Hardware : InvokeSource.Ui,
                invokeMode, audioDeviceTarget, hardwareType == HardwareType.CloudHub, boxOn: boxOn,
                recordingOnDemand: RecordingOnDemand);
        }

        public override string C9RefNum { get; }

        public override ICommand ReleaseCommand { get; }
        public override int SortPriority => 6;

        public CloudDialToneStateMachine StateMachine
        {
            get => _stateMachine;
            private set => SetProperty(ref _stateMachine, value);
        }
        public ICdtSpeedDialViewModel SpeedDial
        {
            get => _speedDial;
            private set => SetProperty(ref _speedDial, value);
        }

        /// <summary>
        /// Links both ways to a speed dial. A second Link without an UnLink in between throws,
        /// while UnLink may be called repeatedly.
        /// </summary>
        public void Link(ICdtSpeedDialViewModel speedDial)
        {
            if (_linked)
            {
                throw new InvalidOperationException("Already linked");
            }
            SpeedDial = speedDial;
            SpeedDial.Link(this);
            _linked = true;
        }

        public void UnLink()
        {
            _linked = false;
            SpeedDial?.UnLink();
            SpeedDial = null;
        }
        
        /// <summary>
        /// Copies parsed socket object fields for supervised calls. Participants are replaced later
        /// on the dispatcher. The warning tone session is rebuilt from the new active peers and
        /// gateway session, using the current recording flag.
        /// </summary>
        public void SetFieldsFromSo(Session me, Session gatewaySession, Session conferenceSession, IList<Session> peers, string recordingFile, IEnumerable<Session> activePeers, bool ptt)
        {
            _peers = peers;
            SetPresence(_peers);
            Me = me;
            GatewaySession = gatewaySession;
            ConferenceSession = conferenceSession;
            RecordingFile = recordingFile;
            ActivePeersFromSoSession = activePeers;
            PushToTalk = ptt;
            UpdateWarningToneSession(ActivePeersFromSoSession, gatewaySession, IsRecordingOn);
        }

        /// <summary>
        /// Runs on the dispatcher and reads State and volume when it runs, not when it is queued.
        /// Union adds the gateway session without duplicating one already among the peers.
        /// </summary>
        public void UpdateWarningToneSession(IEnumerable<Session> activePeers, Session gatewaySession, bool isRecordingOn)
        {
             _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
             {
                 _warningToneService.UpdateSession(
                     C9RefNum, State.IsIRing || State.IsGRing || State.IsAllBusy, GetVolume() > 0, AudioDeviceType,
                     activePeers.Union(new [] { gatewaySession }).ToList(), isRecordingOn);
             }));
        }

        public ButtonRecordingOption ButtonRecordingOption => ExtensionViewModel.ButtonRecordingOption;
        /// <summary>
        /// True for the On and InitiallyOn recording options.
        /// </summary>
        public bool InitiallyRecorded => ExtensionViewModel.ButtonRecordingOption == ButtonRecordingOption.On ||
                                          ExtensionViewModel.ButtonRecordingOption == ButtonRecordingOption.InitiallyOn;

        /// <summary>
        /// Get all of the sessions with the Warning Tone plugin enabled (IE - the useWarningTone field is Y)
        /// Sessions that currently have the Warning Tone must be included in this list
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Session> GetWarningToneSessions()
        {
            var warningToneSessions = new List<Session>();
            if (ActivePeersFromSoSession != null)
            {
                warningToneSessions.AddRange(ActivePeersFromSoSession);
            }

            // The gateway session is added only when its Mic field is exactly "on".
            if (GatewaySession?.Mic == "on")
            {
                warningToneSessions.Add(GatewaySession);
            }

            return warningToneSessions;
        }

        /// <summary>
        /// Transitions the state.
        /// </summary>
        /// <param name="stateChange">The state change.</param>
        /// <param name="socketObject">The socket object.</param>
        /// <param name="soParsingService">The so parsing service.</param>
        /// <param name="currentGwChannel">if set to <c>true</c> [current gw channel].</param>
        /// <param name="previousGwChannel">if set to <c>true</c> [previous gw channel].</param>
        /// <param name="peerBoxedOn"></param>
        /// <param name="activityRecordService"></param>
        public void TransitionState(CdtStateChange stateChange,
            SocketObject socketObject, CdtSoParsingService soParsingService,
            bool previousGwChannel, bool currentGwChannel, bool peerBoxedOn,
            ICloudDialToneActivityRecordService activityRecordService)
        {
            // The old state machine is kept for the conference enter and exit checks further down.
            var oldStateMachine = StateMachine;
            StateMachine = (CloudDialToneStateMachine)stateChange.StateMachine;

            // Inherit keeps the current click mode.
            ClickHandlerMode = (stateChange.ClickAction.Equals(ClickHandlerMode.Inherit)
                ? ClickHandlerMode
                : stateChange.ClickAction);

            // Compare before and after states for UI update efficiency
            var oldHostState =
                (CanConferenceHold, CanTransferHold, CanHold, PeerBoxOnState);

            // Conference hold needs fewer than MaxConferenceLegs leg twos: with 7 attached it
            // stays allowed, with 8 it is refused. All three hold kinds are refused while a peer
            // is boxed on.
            CanConferenceHold = stateChange.Actions.Contains(CdtTransitionAction.CanConfHold) && ConferenceLegTwos.Count < MaxConferenceLegs && !peerBoxedOn;
            CanTransferHold = stateChange.Actions.Contains(CdtTransitionAction.CanXferHold) && !peerBoxedOn;
            CanHold = stateChange.Actions.Contains(CdtTransitionAction.CanHold) && !peerBoxedOn;
            DisplayError = stateChange.Actions.Contains(CdtTransitionAction.DisplayError);
            PeerBoxOnState = peerBoxedOn ? CdtBoxState.BoxOn : CdtBoxState.Standard;
            
            bool CdtUiElementsChanged = !oldHostState.Equals((CanConferenceHold, CanTransferHold, CanHold, PeerBoxOnState));
            if (CdtUiElementsChanged)
            {
                UpdateCloudHub(true);
            }

            var prevState = State;
            // An Invalid state leaves State untouched, so the rest of the transition uses the old
            // state.
            if (!stateChange.State.Equals(CdtState.Invalid))
            {
                State = stateChange.State;
            }

            if (PreviousState.IsPeerRing && State.IsGRing)
            {
                _logService.Kpi("User barged onto the CDT call during ringing state");
            }

            // Box-on info is dropped once a live call ends in idle or offline.
            if (BoxOnInfo != null)
            {
                if (!prevState.IsOffline && !prevState.IsIdle &&
                    (State.IsOffline || State.IsIdle))
                {
                    BoxOnInfo = null;
                }
            }

            // The enter tone plays when U-busy becomes all-busy on a start action. The exit tone
            // plays on the reverse with a stop action, except inside a supervised conference.
            if (_userPreferenceCacheService.General.EnableEntranceTone)
            {
                const double gainInDecibels = -1.2f;
                // Converts decibels to a power ratio: 10 raised to gainInDecibels divided by 10.
                var gain = (float)Math.Pow(10, gainInDecibels / 10);
                if (PreviousState.IsUBusy && State.IsAllBusy &&
                    stateChange.CrAction.Cr.IsStart)
                {
                    _cdtManager.PlayTone(this, $"barge_enter_tone.wav", gain);
                }

                if (PreviousState.IsAllBusy && State.IsUBusy &&
                    stateChange.CrAction.Cr.IsStop &&
                    StateMachine != CloudDialToneStateMachine.Leg1Supervisor &&
                    StateMachine != CloudDialToneStateMachine.Leg2Supervisor)
                {
                    _cdtManager.PlayTone(this, $"barge_exit_tone.wav", gain);
                }
            }

            // Must run before LastReceivedSo is replaced further down, because it compares against
            // the previous socket object.
            RecordingChanged = HasRecordingFileChanged(socketObject);
            // A start action marks the device in use. A stop, or reaching idle, frees it unless
            // the call sits in conference or transfer hold, and then chooses the target device
            // again.
            if (stateChange.CrAction.Cr.IsStart)
            {
                DeviceInUse = true;
            }
            else if (stateChange.CrAction.Cr.IsStop || State.IsIdle)
            {
                DeviceInUse = State.IsIConferenceHold || State.IsITransferHold;
                UpdateTargetDevice();
            }

            if (stateChange.Actions.Contains(CdtTransitionAction.AutoDrop))
            {
                // Temporary way to have the cancel confrence leg during a regular conference to stay up till they end the call;
                // Also need this, because when resuting from Mute mode to something else, the mute light does not come back.
                if (oldStateMachine == CloudDialToneStateMachine.Leg2Supervisor &&
                    StateMachine == CloudDialToneStateMachine.Normal)
                {
                    // A leg two returning to Normal is flagged as split. It then resumes from the
                    // SFU and disconnects from the SFU once the resume result arrives.
                    SplitConference = true;
                    ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(this, CloudDialToneInvokeMode.ResumeSfu, null, InvokeSource.Ui,
                        false)
                    {
                        ExecuteResult = result =>
                        {
                            CdtManager.DisconnectFromSfu(result);
                        }
                    });
                }
                else
                {
                    // Any other auto-drop releases through the manager.
                    CdtManager.AutoDropLineAppearance(this);
                }
            }

            if (stateChange.Actions.Contains(CdtTransitionAction.AutoDropConfHold))
            {
                CdtManager.AutoDropConfHoldLineAppearance(this);
            }

            if (stateChange.RingAction.Contains(RingAction.PlayRing))
            {
                // Outgoing ring plays ring back on the current audio device.
                PlayRingbackTone();
            }

            if (stateChange.RingAction.Contains(RingAction.PlayRung))
            {
                // Incoming ring plays the extension's ring tone, cadence and volume, respecting
                // the silenced flag. It also publishes an incoming call event with the far-end
                // details and the popup setting.
                _soundPlayer.PlayNotification(new DialToneURingTone(ExtensionViewModel.RingTone,
                    ExtensionViewModel.RingCadence.Cadence(), ExtensionViewModel.RingToneVolume,
                    C9RefNum, ExtensionViewModel.Priority, RingtoneSilenced));
                CdtManager.EventAggregator.GetEvent<DtIncomingCall>().Publish(
                    new DialToneIncomingCallInfo(C9RefNum, ExtensionViewModel.ExtensionNumber, FarendName,
                        FarendNumber, ButtonLabel, ExtensionViewModel.AllowPopup));
            }

            if (stateChange.RingAction.Contains(RingAction.StopRing))
            {
                // Stopping the outgoing ring clears both the notification and the ring back for
                // this button.
                _soundPlayer.StopNotification(C9RefNum);
                _soundPlayer.StopRingBack(C9RefNum);
            }

            if (stateChange.RingAction.Contains(RingAction.StopRung))
            {
                _soundPlayer.StopNotification(C9RefNum);
                CdtManager.EventAggregator.GetEvent<DialToneCloseBalloon>().Publish(C9RefNum);
            }

            if (stateChange.Actions.Contains(CdtTransitionAction.DisplayError))
            {
                // The status type is parsed as a number. A missing session or non-numeric text
                // leaves 0, which shows no error, but the entry still goes to call history with
                // its error and busy flags.
                var success = int.TryParse(GatewaySession?.Statustype, out var statusCode);
                if (statusCode != 0)
                {
                    HandleError(statusCode, GatewaySession?.Statusmsg ?? "No Gateway Session");
                }

                _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, stateChange.Actions,
                    ExtensionViewModel.DisplayName, CallerId, FarendNumber, true,
                    AppearanceInstanceLabel, statusCode.IsErrorCode(), statusCode.IsBusyCode());
            }

            // Stored only after the checks above, so they still see the previous object.
            LastReceivedSo = socketObject;

            if (oldStateMachine != CloudDialToneStateMachine.Normal && StateMachine == CloudDialToneStateMachine.Normal)
            {
                // Returning to Normal from any other state machine clears the far-end mute flag.
                IsFarendMuted = false;
            }

            // The state machine may terminate without releasing the channel mute, so release it here.
            if (oldStateMachine == CloudDialToneStateMachine.Leg2Supervisor &&
                StateMachine == CloudDialToneStateMachine.Normal)
            {
                GatewayService.MuteChannel(C9RefNum, false);
            }

            if (!PreviousState.IsOffline && State.IsOffline)
            {
                // Dropping to offline from any other state issues an automatic release.
                CdtManager.ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(this, CloudDialToneInvokeMode.Release, null, InvokeSource.Auto, false));
            }

            // Reset the Hold on the conference leg going back from a conference to a hold state.
            if (oldStateMachine == CloudDialToneStateMachine.Normal && StateMachine==CloudDialToneStateMachine.Leg2Supervisor &&
                ConferenceLegOne!=null)
            {
                // Joining as leg two saves this button's level and adopts leg one's;
                // ResetVolumeWhenConfEnds restores the saved level later.
                CachedVolume = GetVolume();
                Volume = ConferenceLegOne.GetVolume();
            }
            
            // Split conference Logic/Re add original Leg back into Dial Pad as quick as possible - Do this as early as we can so we don't do the 
            // Rebinding and setting UI elements already.
            if (oldStateMachine == CloudDialToneStateMachine.Normal)
            {
                if (StateMachine == CloudDialToneStateMachine.Leg1Supervisor ||
                    StateMachine == CloudDialToneStateMachine.Leg2Supervisor)
                {
                    // A speed dial link is dropped as the appearance becomes a conference leg.
                    if (_linked)
                    {
                        UnLink();
                    }
                }
            }
            
            // Captured before the branches below can null ConferenceLegOne, so activity updates
            // can still reach the old head.
            var oldConferenceLegOne = (CdtExtensionAppearanceModel)ConferenceLegOne;
            if (oldStateMachine == CloudDialToneStateMachine.Leg2Supervisor && 
                StateMachine == CloudDialToneStateMachine.Normal && ConferenceLegOne != null)
            {
                // For a split leg, the leg leaves the head's list, clears the flag, records the
                // far-end change on the head and restores its own volume. Forcing currentGwChannel
                // false lets the head update below run when this leg held the gateway channel.
                if (SplitConference)
                {
                    ConferenceLegOne.ConferenceLegTwos.Remove(this);
                    ConferenceLegOne = null;
                    SplitConference = false;
                    currentGwChannel = false;
                    activityRecordService.UpdateCloudDialToneActivityRecord(
                        oldConferenceLegOne, new CrAction(Cr.Event, CrEvent.ConfFarEndUpdate, CrUcid.None),
                        soParsingService.GetConfUsers(oldConferenceLegOne.LastReceivedSo),
                        oldConferenceLegOne.LastReceivedSo.DeviceFailureFlag,
                        socketObject.SocketObjectRecorder);
                    ResetVolumeWhenConfEnds(this);
                }
                else if (ConferenceLegOne?.ConferenceLegTwos.All(e => e.StateMachine == CloudDialToneStateMachine.Normal) == true)
                {
                    foreach (var leg2 in ConferenceLegOne.ConferenceLegTwos)
                    {
                        leg2.ConferenceLegOne = null;
                        ResetVolumeWhenConfEnds(leg2);
                    }
                    oldConferenceLegOne.ConferenceLegTwos.Clear();
                }
            }
            
            // head gw->subleg active->head inactive: update activity log
            // when subleg drop off, update gw to head, and subleg state transition is active->gw
            if (oldConferenceLegOne?.StateMachine == CloudDialToneStateMachine.Leg1Supervisor
                && previousGwChannel && !currentGwChannel)
            {
                // The head's activity record is rewritten only while a head is still attached; the
                // head's last socket object is parsed again either way.
                if (ConferenceLegOne != null)
                {
                    activityRecordService.UpdateCloudDialToneActivityRecord(
                        oldConferenceLegOne, new CrAction(Cr.Event, CrEvent.ConfFarEndUpdate, CrUcid.None),
                        soParsingService.GetConfUsers(oldConferenceLegOne.LastReceivedSo),
                        oldConferenceLegOne.LastReceivedSo != null ? oldConferenceLegOne.LastReceivedSo.DeviceFailureFlag : DeviceFailureFlag.None,
                        socketObject.SocketObjectRecorder);
                }
                if (oldConferenceLegOne.LastReceivedSo != null)
                    soParsingService.ParseSoForItemType(oldConferenceLegOne.LastReceivedSo, oldConferenceLegOne);
            }
            
            // main leg gw->active: update activity log
            if (StateMachine == CloudDialToneStateMachine.Leg1Supervisor
                && previousGwChannel && !currentGwChannel)
            {
                activityRecordService.UpdateCloudDialToneActivityRecord(
                    this, new CrAction(Cr.Event, CrEvent.ConfFarEndUpdate,
                        CrUcid.None),
                    soParsingService.GetConfUsers(LastReceivedSo), LastReceivedSo.DeviceFailureFlag,
                    socketObject.SocketObjectRecorder);
            }

            // Call history, target device, participants and caller id are refreshed after every
            // transition, whatever the actions were.
            _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, stateChange.Actions, ButtonLabel,
                CallerId, FarendNumber, false, AppearanceInstanceLabel);
            UpdateTargetDevice();
            _callHistoryService.UpdateCloudDialToneEntryParticipants(C9RefNum, ActivePeersFromSoSession.ToList());
            _callHistoryService.UpdateCloudDialToneCallerId(C9RefNum, CallerId);
        }

        /// <summary>
        /// Reduced transition for a boxed-on appearance, with hold and error capabilities always
        /// off. An Invalid state logs the socket object and disconnects the box-on instead of
        /// changing State. The device counts as in use only in I-busy or all-busy, and an auto-drop
        /// resumes the boxed-on connection.
        /// </summary>
        public void TransitionBoxOnState(CdtStateChange stateChange,
            SocketObject socketObject)
        {
            StateMachine = (CloudDialToneStateMachine)stateChange.StateMachine;

            ClickHandlerMode = (stateChange.ClickAction.Equals(ClickHandlerMode.Inherit)
                ? ClickHandlerMode
                : stateChange.ClickAction);

            CanConferenceHold = false;
            CanTransferHold = false;
            CanHold = false;
            DisplayError = false;

            if (!stateChange.State.Equals(CdtState.Invalid))
            {
                State = stateChange.State;
            }
            else
            {
                _logService.Error($"BoxOn: Invalid State {JsonConvert.SerializeObject(socketObject)}");
                BoxedOnWrapper.DisconnectBoxOn(InvokeSource.Auto);
            }

            RecordingChanged = HasRecordingFileChanged(socketObject);

            DeviceInUse = stateChange.State.IsIBusy || stateChange.State.IsAllBusy;
            if (stateChange.Actions.Contains(CdtTransitionAction.AutoDrop))
            {
                ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneBoxOnConnection, CdtBoxOnConnectionResult>(new CdtBoxOnConnectionRequest(this, CloudDialToneBoxedOnInvokeMode.ResumeBoxedOn, null,
                        InvokeSource.Auto));
            }

            LastReceivedSo = socketObject;
        }
        
        /// <summary>
        /// Transition for the unsupervised state machine. Besides the usual field copies, it
        /// rebuilds the conference roster from the conference session's UserInMeeting text, a user
        /// built from the gateway session, and far-end sessions. It joins or leaves the
        /// unsupervised conference manager on entry and exit, picks the audio device from this
        /// user's session, and plays entrance tones.
        /// </summary>
        public void TransitionUnsupervisedState(
            CdtStateChange stateChange, SocketObject so, string conferenceId, Session meSession, 
            Session conferenceSession, Session gatewaySession, List<Session> peersFromSo, 
            IEnumerable<Session> activePeersFromSo)
        {
            // Set all the same stuff as typical setFieldsFromSo for unsupervised
            Me = meSession;
            GatewaySession = gatewaySession;
            ConferenceSession = conferenceSession;
            RecordingFile = so.RecFilename;
            // Push-to-talk follows this user's own mic state.
            PushToTalk = meSession.IsMicOn();
            
            var oldStateMachine = StateMachine;
            StateMachine = (CloudDialToneStateMachine)stateChange.StateMachine;

            ClickHandlerMode = (stateChange.ClickAction.Equals(ClickHandlerMode.Inherit)
                ? ClickHandlerMode
                : stateChange.ClickAction);

            CanConferenceHold = stateChange.Actions.Contains(CdtTransitionAction.CanConfHold);
            CanTransferHold = stateChange.Actions.Contains(CdtTransitionAction.CanXferHold);
            CanHold = stateChange.Actions.Contains(CdtTransitionAction.CanHold);
            DisplayError = false;

            // Working copy; it is assigned back only when something was rebuilt or added.
            var userListFull = OnUnsupervisedConferenceCallUsersFull.ToList();
            var userListUpdated = false;

            // Set the last known conference id
            var conferenceIdForInstantiation = !string.IsNullOrEmpty(LastKnownConferenceId)
                ? LastKnownConferenceId
                : conferenceId;
            
            var userInMeeting = so.Sessions?.ConferenceSession()?.UserInMeeting;
            // UserInMeeting is a ';'-separated list. Each entry becomes a user object; invalid
            // entries are logged, and entries already contained are skipped. Unchanged text keeps
            // the previous roster.
            if (_lastUserInMeeting != userInMeeting)
            {
                userListFull = new List<IUnsupervisedOnCallUser>();
                userListUpdated = true;
                if(!string.IsNullOrEmpty(userInMeeting))
                {
                    foreach(var u in userInMeeting.Split(';'))
                    {
                        var user = UnsupervisedOnCallUserBase.Create(_logService, u, GatewayService, _cdtManager, meSession, conferenceIdForInstantiation);
                        if(user == null)
                        {
                            _logService.Error($"Invalid user in Conference Session UserInMeeting field. User - {u}");
                        }
                        else if(!userListFull.Contains(user))
                        {
                            userListFull.Add(user);
                        }
                    }
                }
            }
            _lastUserInMeeting = userInMeeting;

            // For backwards compatibility, we need to manually add the CPE.  In the future, we will require the CPE is sent from Media and
            // assume it's in the farend portion of the so.
            if (GatewaySession != null && ConferenceSession != null && 
                string.IsNullOrEmpty(GatewaySession.Rinfo) && 
                userListFull.OfType<UnsupervisedOnCallFarendUser>().All(i=>i.GatewayPeerId != GatewaySession.Pid))
            {
                // Built only when the gateway session has no Rinfo and no far-end user already
                // carries its peer id, so it is added at most once.
                var cpEndUser = UnsupervisedOnCallUserBase.Create(_logService, 
                    UnsupervisedOnCallFarendUser.ReverseEngineerSoData(GatewaySession, ConferenceSession, C9RefNum), 
                    GatewayService, _cdtManager, meSession, conferenceId);
                if (cpEndUser != null)
                {
                    userListFull.Add(cpEndUser);
                    userListUpdated = true;
                }
            }

            // Sort of a hackier data set, but we can still get the value of the UiName by interpreting it's social web.  Granted,
            // pid is a number, but that's not a uid, so we switch them out.  We prefer not to reverse engineer this data though.
            foreach (var farEndSession in
                peersFromSo
                    .MicOnHoldOffSessions()
                    .Where(s => userListFull.OfType<UnsupervisedOnCallC9User>().All(i => i.Uid != s.Uid.ToString())))
            {
                
                // Each far-end session whose Uid matches no existing C9 user becomes one new user
                // object.
                var soUser = UnsupervisedOnCallUserBase.Create(_logService, 
                    UnsupervisedOnCallC9User.ReverseEngineerSoData(farEndSession), 
                    GatewayService, _cdtManager, meSession, conferenceId);
                
                if (soUser != null)
                {
                    userListFull.Add(soUser);
                    userListUpdated = true;
                }
            }

            if (userListUpdated)
            {
                // Assigning here also rebuilds the roster without the self entry, and pushes cloud
                // hub when the list is not empty.
                OnUnsupervisedConferenceCallUsersFull = userListFull
                    .OrderByDescending(u => u is UnsupervisedOnCallC9User)  // Sort SMCs higher 
                    .ThenByDescending(u => u.DisplayCidNumber)     // Then users with a caller id number
                    .ThenBy(u => u.DisplayName).ToList();// Finally sort by display name
            }
            
            // Meeting peers are the non-self C9 users, turned back into sessions.
            var activePeersFromMeeting = OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallC9User>().Select(ccu => ccu.ToSession()).ToList();
            SetPresence(peersFromSo);
            ActivePeersFromSoSession = activePeersFromSo;
            ActivePeersFromMeeting = activePeersFromMeeting;
            UpdateWarningToneSession(activePeersFromSo, gatewaySession, IsRecordingOn);
            
            // Far-end mute comes from the conference session and is false when that session is
            // missing.
            IsFarendMuted = so.Sessions?.ConferenceSession()?.IsFarendMuteOn() == true;
            
            var prevState = State;
            if (!stateChange.State.Equals(CdtState.Invalid))
            {
                State = stateChange.State;
            }
            else
            {
                _logService.Error($"Unsupervised: Invalid State {JsonConvert.SerializeObject(so)}");
            }
            
            // On the first update in the unsupervised machine, the appearance unlinks, remembers
            // the conference id, joins the manager's conference and opens the unsupervised
            // connection.
            if (oldStateMachine != CloudDialToneStateMachine.Unsupervised)
            {
                if (_linked)
                {
                    UnLink();
                }
                LastKnownConferenceId = conferenceId;
                _unsupervisedConferenceManager.AddOrCreate(conferenceId, this);
                ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(new CdtUnsupervisedConferenceActionRequest(this, CloudDialToneInvokeMode.UnsupervisedConference, null, InvokeSource.Auto));

                if (prevState.IsOffline && (!State.IsOffline || !State.IsIdle))
                {
                    // Log history event that the extension was part of a Conference
                    _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, new []{ CdtTransitionAction.HsStart}, ButtonLabel,
                        CallerId, FarendNumber, false, AppearanceInstanceLabel);
                }
            }
            
            // Any update outside the unsupervised machine leaves the conference. The appearance is
            // removed from the manager by the remembered id, the history stop is logged, the
            // roster is emptied and far-end mute is cleared.
            if (StateMachine != CloudDialToneStateMachine.Unsupervised)
            {
                _unsupervisedConferenceManager.RemoveOrDelete(LastKnownConferenceId, this);
                _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, new []{ CdtTransitionAction.HsStop}, ButtonLabel,
                    CallerId, FarendNumber, false, AppearanceInstanceLabel);

                OnUnsupervisedConferenceCallUsersFull = new List<UnsupervisedOnCallUserBase>();
                LastKnownConferenceId = null;
                IsFarendMuted = false;
            }

            // While live, in conference hold, or on I-hold with the device remembered, the device
            // follows this user's session Dev value: mic, left or right handset. Other values keep
            // the current device.
            if (State.IsAllBusy || State.IsIConferenceHold || (State.IsIHold && ShouldRememberDevice))
            {
                switch (Me?.Dev)
                {
                    case "mic":
                        AudioDeviceType = AudioDeviceTarget.Mic;
                        break;
                    case "lhs":
                        AudioDeviceType = AudioDeviceTarget.LeftHandset;
                        break;
                    case "rhs":
                        AudioDeviceType = AudioDeviceTarget.RightHandset;
                        break;
                }
            }
            else if(!State.IsIdle && !State.IsOffline)// Don't change the device when it's about to be idle
            {
                AudioDeviceType = AudioDeviceManager.GetDefaultDevice(CallType.CloudDialTone);
            }
            else
            {
                // Idle or offline clears the device.
                AudioDeviceType = AudioDeviceTarget.None;
            }

            if (prevState.IsUBusy && State.IsAllBusy && activePeersFromMeeting.Any())
            {
                _logService.Kpi($"Barged in to Conference {LastKnownConferenceId}");
            }
            
            if (_userPreferenceCacheService.General.EnableEntranceTone)
            {
                const double gainInDecibels = -1.2f;
                // This gain is 10^(-1.2/10), about 0.76, the same as the one used in
                // TransitionState.
                var gain = (float)Math.Pow(10, gainInDecibels / 10);
                if (prevState.IsUBusy && State.IsAllBusy && activePeersFromMeeting.Any())
                {
                    _cdtManager.PlayTone(this, $"barge_enter_tone.wav", gain);
                }

                // The exit tone is held back while another appearance with the same conference id
                // is in conference hold.
                var anyOtherButtonInConference = CdtManager.Extensions.SelectMany(x => x.Appearances).Any(a =>
                    a.LastKnownConferenceId == LastKnownConferenceId && a.C9RefNum != C9RefNum && a.State.IsIConferenceHold);
                if (prevState.IsAllBusy && State.IsUBusy && activePeersFromMeeting.Any() && !anyOtherButtonInConference)
                {
                    _cdtManager.PlayTone(this, $"barge_exit_tone.wav", gain);
                }
            }
            
            // Auto-drop releases the unsupervised connection; auto-drop of conference hold invokes
            // dual box-on again on the current device.
            if (stateChange.Actions.Contains(CdtTransitionAction.AutoDrop) )
            {
                ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(new CdtUnsupervisedConferenceActionRequest(this, CloudDialToneInvokeMode.Release, null, InvokeSource.Auto));
            }

            if (stateChange.Actions.Contains(CdtTransitionAction.AutoDropConfHold) )
            {
                ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(new CdtUnsupervisedConferenceActionRequest(this, CloudDialToneInvokeMode.DualBoxOn, AudioDeviceType, InvokeSource.Auto));
            }
            
            _callHistoryService.UpdateCloudDialToneEntryParticipants(C9RefNum, ActivePeersFromSoSession.ToList());
            LastReceivedSo = so;
        }
        
        public string LastKnownConferenceId
        {
            get => _lastKnownConferenceId;
            private set => SetProperty(ref _lastKnownConferenceId, value);
        }

        public bool JoinedUnsupervisedViaOther
        {
            get => _joinedUnsupervisedViaOther;
            private set
            {
                if(SetProperty(ref _joinedUnsupervisedViaOther, value))
                {
                    UpdateCloudHub(false);
                }
            }
        }

        /// <summary>
        /// Queued on the gateway queue. It applies only in the unsupervised machine or when forced,
        /// and only if the value differs. With float allowed, joining through another removes the
        /// appearance from activities; otherwise membership is worked out again from the state.
        /// </summary>
        public void UpdateJoinedUnsupervisedViaOther(bool joinedViaOther, bool forceUpdate)
        {
            GatewayService.RunOnGatewayQueue(_ =>
            {
                if ((StateMachine == CloudDialToneStateMachine.Unsupervised || forceUpdate) &&
                    JoinedUnsupervisedViaOther != joinedViaOther)
                {
                    JoinedUnsupervisedViaOther = joinedViaOther;
                    if (AllowFloat)
                    {
                        // If we joined on another Trader, we don't want it in Activities, else we can.
                        if (joinedViaOther)
                        {
                            PaginationFloatManager.SetItem(this, false);
                        }
                        else
                        {
                            CanAddIntoActivity = State.IsInActivities(AllowRemoteActiveFloat);
                            PaginationFloatManager.SetItem(this, CanAddIntoActivity);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Writes box-on actions to call history with the current labels and active peers.
        /// </summary>
        public void UpdateBoxOnHistory(CdtTransitionAction[] actions)
        {
            _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, actions, ButtonLabel,
                CallerId, FarendNumber, false, AppearanceInstanceLabel);
            _callHistoryService.UpdateCloudDialToneEntryParticipants(C9RefNum, ActivePeersFromSoSession.ToList());
        }
        
        private void ResetVolumeWhenConfEnds(ICdtExtensionAppearanceModel leg2)
        {
            // The cached value is clamped to 0..30. When it equals the current level the setter
            // would do nothing, so the gateway is set directly to the leg's own volume.
            if(leg2.CachedVolume != null)
            {
                int newVolume = Math.Max(0, Math.Min(30, (int) leg2.CachedVolume));
                if (leg2.GetVolume() != newVolume)
                {
                    leg2.SetVolume(newVolume);
                }
                else
                {
                    // Fail safe - Ensure gateway volume is set
                    GatewayService.DirectSetChannelVolume(leg2.C9RefNum, leg2.GetVolume());
                }

                // Cleared so a later conference end cannot restore this level again.
                leg2.CachedVolume = null;
            }
        }
        
        /// <summary>
        /// Runs on the dispatcher, where the observable Participants collection raises its changes.
        /// </summary>
        private void SetPresence(IEnumerable<Session> peers)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                Participants.Clear();
                Participants.AddRange(peers);
            }));
        }

        /// <summary>
        /// The async void wrappers let the commands start the shared asynchronous right-click
        /// handler.
        /// </summary>
        private async void OnMouseRightClickAction()
        {
            await OnMouseRightClick();
        }

        private async void OnMouseRightClickCallWellAction()
        {
            await OnMouseRightClick(true);
        }

        /// <summary>
        /// Used for enabling context menu options from Dot on call well in touch mode.
        /// </summary>
        private async void TouchModeDotsCallWellAction()
        {
            // touchmode is the flag to know we are using the dots (three dots) to access the context menu.
            await OnMouseRightClick(true, true);

        }

        /// <summary>
        /// Used for enabling context menu options from Dot in DialBoard in touch mode.
        /// </summary>
        private async void TouchModeDotsAction()
        {
            // touchmode is the flag to know we are using the dots (three dots) to access the context menu.
            await OnMouseRightClick(false, true);
        }

        /// <summary>
        /// Refreshes the Privacy and RecordingOnDemand bindings and logs which entry point opened
        /// the menu, with favorites taking precedence. It then loads subscribed users and active
        /// participants for the menu.
        /// </summary>
        private async Task OnMouseRightClick(bool callWell = false, bool dotsContextMenu = false)
        {
            RaisePropertyChanged(nameof(Privacy));
            RaisePropertyChanged(nameof(RecordingOnDemand));
            if (PaginationFloatManager.IsOnFavorites(this))
            {
                _logService.Kpi("Right Click Favorite used");
            }
            else if (callWell)
            {
                if (dotsContextMenu)
                {
                    _logService.Kpi("The three dots on Call Well were used to open context menu.");
                }
                else
                {
                    _logService.Kpi("Right Click Call Well used");
                }
            }
            else
            {
                if (dotsContextMenu)
                {
                    _logService.Kpi("The three dots on the button were used to open context menu.");
                }
                else
                {
                    _logService.Kpi("Right Click Button used");
                }
            }

            await SetButtonUsers();
            SetActiveParticipants();
        }
        
        public ICommand SetCdtDivertTargetCommand { get; }

        /// <summary>
        /// Acts only when divert is on for the chosen extension: it saves the target first, then
        /// diverts by extension id.
        /// </summary>
        private async Task SetCdtDivertTarget(ICdtExtensionViewModel extVm)
        {
            if (extVm.DivertStatus)
            {
                await CdtManager.SaveCdtDivertTarget(extVm);
                await CdtManager.DivertExtension(extVm.ExtensionId);
                _logService.Kpi("Divert Target changed from Trader");
            }
        }
        
        /// <summary>
        /// Rebuilt from scratch on each call; it stays empty for invalid, offline or idle lines.
        /// </summary>
        public void SetActiveParticipants()
        {
            ActiveParticipants.Clear();

            if (State.IsInvalid || State.IsOffline || State.IsIdle)
            {
                return;
            }

            if (StateMachine != CloudDialToneStateMachine.Unsupervised)
            {
                foreach (var btnInfo in ActivePeersFromSoSession)
                {
                    // A peer counts only if the last socket object has a session with the same
                    // Unamef whose mic is on and whose Hold text does not contain "on", and the
                    // peer is also among Participants.
                    var micHoldState = LastReceivedSo.Sessions.Any(u =>
                    {
                        var hold = u.Hold != null && u.Hold.Contains("on");
                        return u.IsMicOn() && !hold && u.Unamef == btnInfo.Unamef;
                    });
                    if (Participants.Any(p => p.Unamef == btnInfo.Unamef) && micHoldState)
                    {
                        var user = new ButtonUser($"{btnInfo.FirstName} {btnInfo.Uname}", false, false, false, false, false);
                        ActiveParticipants.Add(user);
                    }
                }
            }
            else
            {
                // For unsupervised, display all SMCs as OnCall participants (but not external/other cp/cpe users)
                ActiveParticipants.AddRange(OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallC9User>().Select(u => new ButtonUser(u.DisplayName, false, false, false, false, false)));
            }
        }

        /// <summary>
        /// Sets the button users.
        /// </summary>
        public async Task SetButtonUsers()
        {
            // Asks the service for users subscribed to this line appearance. On success, the list
            // is rebuilt from the first result and keeps only users present in Participants by
            // user name, shown as first and last name. On failure, ButtonUsers is left as it was.
            var lineAppearanceSubscribedUserList = new Dictionary<string, string>
            {
                  {"cmd", "lineAppearanceSubscribedUser" },
                  { "action", "cdt" },
                  { "c9RefNum", C9RefNum }
            };
            var statusResult = await _protobufService.GetAsync<DrariRia.Dto.AppearanceSubscribedUserList>(
                lineAppearanceSubscribedUserList, @"Error on Deserializing result from Appearance Subscriber USer List Rest Call");
            if (statusResult.IsSuccessStatusCode)
            {
                ButtonUsers.Clear();
                foreach (var btnInfo in statusResult.Data.First().SubscribedUsers)
                {
                    if (Participants.Any(p => p.Unamef == btnInfo.UserName))
                    {
                        var user = new ButtonUser($"{btnInfo.FirstName} {btnInfo.LastName}", false, false, false, false, false);
                        ButtonUsers.Add(user);
                    }
                }
            }

        }

        /// <summary>
        /// Tries to changes hold timer based on state transition.
        /// </summary>
        /// <param name="preState">The previous state</param>
        /// <param name="curState">The current state</param>
        private void TryHoldTimer(CdtState preState, CdtState curState)
        {
            // Entering any hold state from a non-hold state stamps the hold start, and landing in
            // a non-hold state resets it to MinValue. Moving between hold states keeps the stamp;
            // for example, I-hold to all-hold keeps the original time.
            if (!preState.IsAllHold && !preState.IsIHold && !preState.IsAllHeld)
            {
                if (curState.IsAllHold || curState.IsIHold || curState.IsAllHeld)
                {
                    CallHoldStartTime = DateTime.Now;
                    return;
                }
            }

            if (!curState.IsAllHold && !curState.IsIHold && !curState.IsAllHeld)
            {
                CallHoldStartTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Tries to change duration timer based on state transition.
        /// </summary>
        /// <param name="preState">The previous state</param>
        /// <param name="curState">The current state</param>
        private void TryDurationTimer(CdtState preState, CdtState curState)
        {
            // Duration starts when the call becomes all-busy from ringing, U-busy, all-held or
            // transfer hold, and is reset outside busy and hold states. Example: I-hold back to
            // all-busy matches neither branch, so the original start time is kept.
            if (preState.IsIRing || preState.IsGRing || preState.IsURing || preState.IsUBusy || preState.IsAllHeld || preState.IsITransferHold)
            {
                if (curState.IsAllBusy)
                {
                    CallDurationStartTime = DateTime.Now;
                    return;
                }
            }

            if (!curState.IsAllBusy && !curState.IsAllHold && !curState.IsIHold && !curState.IsIConferenceHold && !curState.IsITransferHold)
            {
                CallDurationStartTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Tries to change HoldRecall ringing based on transitions.
        /// </summary>
        /// <param name="preState">The previous state</param>
        /// <param name="curState">The current state</param>
        private void TryHoldRecall(CdtState preState, CdtState curState)
        {
            // The loop arms only when no recall is running and the call newly enters a hold state
            // with recall enabled for that kind of hold: I-hold and all-hold use one setting,
            // all-held the other.
            if (!IsHoldRecall)
            {
                if (!preState.IsAllHold && !preState.IsIHold && !preState.IsAllHeld)
                {
                    if (curState.IsAllHold || curState.IsIHold || curState.IsAllHeld)
                    {
                        if (ExtensionViewModel == null || (curState.IsIHold || curState.IsAllHold) && !ExtensionViewModel.IHoldRecallEnabled || 
                                                           curState.IsAllHeld && !ExtensionViewModel.UHoldRecallEnabled)
                        {
                            return;
                        }

                        // The first tone comes after 30 s for I-hold or all-hold and after 60 s
                        // for all-held; each later tone follows 30 s after the previous one.
                        // Example: all-held at 0 s rings at 60, 90 and 120 s until cancelled.
                        var delayTimeSpan = curState.IsIHold || curState.IsAllHold
                            ? TimeSpan.FromSeconds(HoldRecallToneDelay)
                            : TimeSpan.FromSeconds(HoldRecallAllHeldToneDelay);

                        // Cancel the token source to ensure any existing tones are not played
                        _holdRecallTokenSource?.Cancel();
                        _holdRecallTokenSource?.Dispose();

                        // Create a new token and ensure hold recall is thread safe
                        var tokenSource = new CancellationTokenSource();
                        _holdRecallTokenSource = tokenSource;
                        _taskFactory.StartNew(async () =>
                        {
                            // Begin hold recall once the recall delay has been reached - this will cancel itself if the user retrieves from hold
                            try
                            {
                                while (true)
                                {
                                    // Cancelling makes Delay throw TaskCanceledException, which
                                    // ends the loop quietly.
                                    await _taskFactory.Delay(delayTimeSpan, tokenSource.Token);
                                    delayTimeSpan = TimeSpan.FromSeconds(HoldRecallToneDelay);

                                    _dispatcherProvider.Dispatcher.Invoke(() =>
                                    {
                                        // The dispatcher call can run after a cancel issued during
                                        // the delay, so the captured source is checked again here.
                                        if (tokenSource.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        if (!IsHoldRecall)
                                        {
                                            IsHoldRecall = true;
                                        }

                                        _soundPlayer.QuickPlay("HoldRecallTone", RingCadence.Single, 100.0f);
                                    });
                                }
                            }
                            catch (TaskCanceledException)
                            {
                            }
                        });
                    }
                }
                else if ((preState.IsAllHold || preState.IsIHold || preState.IsAllHeld) &&
                         !curState.IsAllHold && !curState.IsIHold && !curState.IsAllHeld)
                {
                    // Leaving hold before any recall fired clears the hold time and cancels the
                    // pending loop.
                    CallHoldStartTime = DateTime.MinValue;
                    _holdRecallTokenSource?.Cancel();
                }
            }
            else if (!curState.IsAllHold && !curState.IsIHold && !curState.IsAllHeld)
            {
                // Leaving hold while recalling cancels the loop and clears the recall flag.
                _holdRecallTokenSource?.Cancel();
                if (IsHoldRecall)
                {
                    IsHoldRecall = false;
                }
            }
        }

        /// <summary>
        /// Tries to reset the local recording on demand value to default.
        /// </summary>
        private void TryResetRecordingOnDemand(CdtState previousState, CdtState currentState)
        {
            // Only when recording-on-demand applies to this button and a live call ends in idle or
            // offline are both recording flags put back to the button defaults.
            if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(this) &&
                !previousState.IsOffline && !previousState.IsIdle &&
                (currentState.IsOffline || currentState.IsIdle))
            {
                RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
                IsRecordingOn = InitiallyRecorded;
            }
        }

        private void PlayRingbackTone()
        {
            // A device missing from the ring back player's list only logs a warning; ring back is
            // still requested.
            var deviceName = AudioDeviceManager.GetDeviceName(AudioDeviceType);
            if (!_ringbackTonePlayer.AudioDeviceNames.Contains(deviceName))
            {
                _logService.Warn($"{deviceName} can not be found in ring back tone player list.");
            }
            _soundPlayer.PlayRingBack(AudioDeviceType, new RingBackTone(RingBackTone,
                RingCadence.Continuous, ExtensionViewModel.Volume, C9RefNum, AudioDeviceType));
        }

        public bool IsPrimary { get => _isPrimary; private set => SetProperty(ref _isPrimary, value); }

        public int InstanceId { get => _instanceId; set => SetProperty(ref _instanceId, value); }

        public bool DeviceToggling { get; set; }

        public string RecordingFile { get; set; }
        /// <summary>
        /// Digits waiting to be sent as tones. The State setter sends them on all-busy and drops
        /// them on idle or offline.
        /// </summary>
        public string PostDial { get; set; }

        public override AudioDeviceTarget AudioDeviceType
        {
            get => _audioDeviceType;
            set
            {
                if (SetProperty(ref _audioDeviceType, value))
                {
                    UpdateCloudHub(false);
                }
            }
        }
        public AudioDeviceTarget PreviousAudioDevice { get; set; }

        public CdtFarEndUserInformation FarEndUserInformation { get; private set; }

        public override string ButtonContentString
        {
            get => _buttonContentString;
            set => SetProperty(ref _buttonContentString, value);
        }
        public ICdtExtensionViewModel ExtensionViewModel { get; }
        public IGatewayService GatewayService { get; }

        public void Register()
        {
            // Setup runs first, so the channel is subscribed with the saved level.
            RegistrationSetup();
            GatewayService.SubscribeToChannel(C9RefNum, Volume, false, Privacy, false, InitiallyRecorded);   
        }

        public void RegistrationSetup()
        {
            // Loaded before _gatewayInitialized is set, so the Volume setter does not write the
            // loaded level back to settings.
            Volume = GetVolumeFromSettings();
            RingtoneSilenced = Volume == 0;
            _gatewayInitialized = true;
        }
        
        /// <summary>
        /// Gets the show advanced settings command.
        /// </summary>
        /// <value>The show advanced settings command.</value>
        public ICommand ShowAdvancedSettingsCommand { get; }

        /// <summary>
        /// Gets the toggle privacy command.
        /// </summary>
        /// <value>The toggle privacy command.</value>
        public ICommand TogglePrivacyCommand { get; }

        public ICommand BargeAndBoxOnCommand { get; }

        public string ActivePeerSurnames
        {
            get => _activePeerSurnames;
            set => SetProperty(ref _activePeerSurnames, value);
        }

        public BoxOnInfo BoxOnInfo { get; set; }

        #region CdtButtonBinders
        
        /// <summary>
        /// Unsupervised appearances defer to the boxed-on wrapper and linked ones to the speed
        /// dial. Otherwise membership follows the state, and the float manager is told only when
        /// membership flips and float is allowed.
        /// </summary>
        public override void TryUpdateActivitiesList()
        {
            if (StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                BoxedOnWrapper?.TryUpdateActivitiesList();
            }
            else if(_linked)
            {
                SpeedDial?.TryUpdateActivitiesList();
            }
            else if (StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                if (!JoinedUnsupervisedViaOther)
                {
                    // Own a multi party call.  If this is set to false, and not not updated when the call stops,
                    // this will create bad state.
                    var old = CanAddIntoActivity;
                    var value = State.IsInActivities(AllowRemoteActiveFloat);
                    CanAddIntoActivity = value;
                    if (AllowFloat && old != value)
                    {
                        PaginationFloatManager.SetItem(this, value);
                    }
                }
            }
            else
            {
                var old = CanAddIntoActivity;
                var value = State.IsInActivities(AllowRemoteActiveFloat);
                CanAddIntoActivity = value;
                if (AllowFloat && old != value)
                {
                    PaginationFloatManager.SetItem(this, value);
                }
            }
        }

        /// <summary>
        /// Notifies the button store only on the change from not ready to ready.
        /// </summary>
        private void TryUpdateIsReady(CdtState oldState, CdtState newState)
        {
            var oldIsReady = oldState.IsCallWellReady();
            var newIsReady = newState.IsCallWellReady();
            if (oldIsReady != newIsReady && newIsReady)
            {
                ButtonStore.NotifyCallWellReady(this);
            }
        }

        /// <summary>
        /// Rebuilds the far-end display text from the gateway session and returns whether any shown
        /// text changed. Idle or offline resets everything to the extension number and reports no
        /// change.
        /// </summary>
        private bool TrySetFarendInformation()
        {
            if (State.IsOffline || State.IsIdle)
            {
                FarendNumber = LegFarendNumber = null;
                FarendName = LegFarendName = null;
                CallerId = null;
                ButtonContentString = ExtensionViewModel.ExtensionNumber;
                CallWellAppearanceInstanceLabel = ExtensionViewModel.ExtensionNumber;
                return false;
            }

            var farEndNumber = GetFarEndNumber();
            var farEndInfo = FarEndUserInformation ?? new CdtFarEndUserInformation();

            // iidle o->a update fareinfo to cp
            // when show or box-off, update s->i to keep the connected farendInfo
            if (!State.IsIdle && !State.IsOffline)
            {
                // o->a or i->a environment, clear fareInfo.Connected
                if (PreviousState?.IsIdle == true || PreviousState?.IsOffline == true)
                {
                    farEndInfo.ConnectedNumber = string.Empty;
                }

                // other a event, fillin perEV.FarEndUserInfo.connected...
                if (!string.IsNullOrEmpty(farEndNumber)) // historically we exclude "stop" but the encompassing conditional should avoid "i" and "o"
                {
                    farEndInfo.ConnectedNumber = farEndNumber;
                }
            }

            // ... but do report changes in peer, apparently.  This results in upstream
            // rendering of outbound call to peer as caller ID <EXT> (name #, device REFNUM)
            LegFarendNumber = farEndNumber;

            // Caller id falls back to the previous gateway session's Cname when the current
            // session has none.
            CallerId = !string.IsNullOrEmpty(GatewaySession?.Cname) ? GatewaySession?.Cname : _previousGatewaySession?.Cname;

            var contactName = CdtManager.GetContactNameByNumber(farEndNumber, GatewaySession?.Cname, _previousGatewaySession?.Cname);

            // A linked speed dial's label takes precedence over the contact name lookup.
            var buttonDisplayName = SpeedDial != null ? SpeedDial.ButtonLabel : contactName;

            IsGatewayActive = (GatewaySession?.Ch == "active");

            // The leg name reads "Disconnected" unless the gateway channel is active.
            LegFarendName = IsGatewayActive ? contactName : "Disconnected";
            farEndInfo.ContactName = CdtExtensions.FarendArContactName(buttonDisplayName, farEndNumber);

            var buttonContentString = CdtExtensions.ButtonContentString(buttonDisplayName, farEndNumber, ExtensionViewModel.ExtensionNumber, IsPeerPrivate && State.IsPeerState());

            // The call well label is normally extension x instance. For a conference head it is
            // "multi" when any leg two belongs to a different extension, and the bare extension
            // number otherwise.
            var callWellAppearanceInstanceLabel = StateMachine != CloudDialToneStateMachine.Leg1Supervisor
                ? $"{ExtensionViewModel.ExtensionNumber}x{InstanceId}"
                : (ConferenceLegTwos.Any(x => x.ExtensionViewModel.ExtensionNumber != ExtensionViewModel.ExtensionNumber) ? "multi" : ExtensionViewModel.ExtensionNumber);

            string activePeerSurnames = string.Empty;
            // In any conference state machine the button shows "Conference" with no number, and an
            // inactive gateway marks the far-end info as N/A.
            if (StateMachine == CloudDialToneStateMachine.Leg2Supervisor || StateMachine == CloudDialToneStateMachine.Leg1Supervisor ||
                StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                if (!_isGatewayActive)
                {
                    farEndInfo.ConnectedNumber = "N/A";
                    farEndInfo.ContactName = "N/A";
                }

                buttonDisplayName = buttonContentString = "Conference";
                farEndNumber = string.Empty;
            }
            else if (ActivePeersFromSoSession != null && ActivePeersFromSoSession.Any())
            {
                var peerSurnames = ActivePeersFromSoSession.Select(s => s.Uname).ToList();
                // Two or fewer peers are joined with commas, such as "A,B"; three or more collapse
                // to a count such as "3 Peers".
                activePeerSurnames = peerSurnames.Count > 2 ? $"{peerSurnames.Count} Peers" : string.Join(",", peerSurnames);
            }

            FarEndUserInformation = farEndInfo;

            // Compared before the assignments below, so the result reflects a real change.
            var changed = buttonContentString != ButtonContentString ||
                          farEndNumber != FarendNumber ||
                          FarendName != buttonDisplayName ||
                          callWellAppearanceInstanceLabel != CallWellAppearanceInstanceLabel ||
                          ActivePeerSurnames != activePeerSurnames;
            ButtonContentString = buttonContentString;
            FarendNumber = farEndNumber;
            CallWellAppearanceInstanceLabel = callWellAppearanceInstanceLabel;
            FarendName = buttonDisplayName;
            ActivePeerSurnames = activePeerSurnames;

            return changed;
        }
        
        private string GetFarEndNumber()
        {
            // Use CId rather than DialedNumber if it's available
            string farEndNumber = string.IsNullOrEmpty(GatewaySession?.CId) ? GatewaySession?.DialedNumber : GatewaySession?.CId;
            // Right after leaving idle, while the call is only initiated, a pre-connected number
            // supplied beforehand wins over the gateway data, which prefers CId over DialedNumber.
            if (!string.IsNullOrEmpty(_preConnectedFarendNumber) && State.IsInitiated)
            {
                if (PreviousState?.IsIdle == true)
                {
                    return _preConnectedFarendNumber;
                }
            }

            return farEndNumber;
        }

        public void HandleError(int statusCode, string message)
        {
            // The status code and gateway message become one display message, shown both through
            // the manager and as a cloud hub error banner.
            var errorMessage = statusCode.ToDisplayMessage(message);
            CdtManager.DisplayError(errorMessage);

            _cloudHubService.ShowBanner(errorMessage, NotificationLevel.Error, true);
        }

        #endregion


        public void UpdateActivitiesOnFloat()
        {
            // Shown in activities only when float is allowed, the appearance is not linked, its
            // state belongs in activities and it was not joined through another.
            var shouldAddAppearance = AllowFloat && !_linked && State.IsInActivities(AllowRemoteActiveFloat) && !JoinedUnsupervisedViaOther;
            PaginationFloatManager.SetItem(this, shouldAddAppearance);
        }

        public void UnSubscribe()
        {
            GatewayService.UnsubscribeFromChannel(C9RefNum);
            // Status is sent before State becomes offline below, so the uploader still sees the
            // state the line had.
            _cdtRemoteStatusUploader.SendStatusUpdate(_remoteControllerManager, this, CdtExtensions.CdtStateToCdtCtiState(State, StateMachine),
                C9StateMachine.CdtState.Offline, true);
            _gatewayInitialized = false;
            _soundPlayer.StopNotification(C9RefNum);
            _soundPlayer.StopRingBack(C9RefNum);
            _holdRecallTokenSource?.Cancel();
            _holdRecallTokenSource?.Dispose();
            _holdRecallTokenSource = null;
            StopTransferHoldTimer(false);
            _holdCancelTokenSource?.Dispose();
            // Set last, so the State setter runs its offline handling and cloud hub update after
            // the timers are gone.
            State = C9StateMachine.CdtState.Offline;
            ClickHandlerMode = ClickHandlerMode.Disabled;
        }

        public bool CanSendRemoteStatus()
        {
            return !State.IsOffline && !State.IsIdle;
        }

        public DrariRia.Dto.CallStatus GetRemoteStatus()
        {
            // No status object exists for idle or offline lines.
            return State.IsOffline || State.IsIdle ? null : _cdtRemoteStatusUploader.GenerateStatusUpdate(C9RefNum);
        }

        public void ApplySettings(CdtLineAppearanceSettings settings)
        {
            // The label changes only for a non-blank, different value, and the float options are
            // updated only when they differ from the settings. The remaining values are copied
            // unconditionally before cloud hub is refreshed.
            if (!string.IsNullOrWhiteSpace(settings.Label) && settings.Label != ButtonLabel)
            {
                ExtensionViewModel.UpdateDisplayName(settings.Label);
            }

            if (AllowFloat != settings.Float)
            {
                ExtensionViewModel.UpdateFloat();
            }
            
            if (AllowRemoteActiveFloat != settings.RemoteActiveFloat)
            {
                ExtensionViewModel.UpdateRemoteActiveFloat();
            }

            var oldPriority = ExtensionViewModel.Priority;
            ExtensionViewModel.RingTone = settings.SelectedRingTone;
            ExtensionViewModel.RingCadence = settings.SelectedRingCadence;
            ExtensionViewModel.Priority = settings.Priority;
            ExtensionViewModel.IHoldRecallEnabled = settings.IHoldRecall;
            ExtensionViewModel.UHoldRecallEnabled  = settings.UHoldRecall;
            ExtensionViewModel.RingToneVolume = settings.RingToneVolume;
            ExtensionViewModel.AllowPopup = settings.PopUp;
            UpdateCloudHub(false);

            // Tell all the other appearances to update, it's ok because there will only be a couple because they are OOB
            if (oldPriority != ExtensionViewModel.Priority)
            {
                foreach (var button in ExtensionViewModel.Appearances.OfType<CdtExtensionAppearanceModel>())
                {
                    // Priority belongs to the shared extension, so the other appearances of it
                    // redraw too.
                    if (button != this)
                    {
                        button.UpdateCloudHub(false);
                    }
                }
            }
        }

        /// <summary>
        /// Restarts the transfer-hold timeout. When the delay ends uncancelled, a check on the
        /// gateway queue releases leg A if the line is still in transfer hold. The token is passed
        /// as state, so the check reads this run's token and not a newer one.
        /// </summary>
        public void StartTransferHoldTimer(int transferHoldTimeSpan)
        {
            _holdCancelTokenSource?.Cancel();
            _holdCancelTokenSource?.Dispose();
            _holdCancelTokenSource = new CancellationTokenSource();

            try
            {
                _taskFactory.Delay(TimeSpan.FromSeconds(transferHoldTimeSpan), _holdCancelTokenSource.Token)
                    .ContinueWith(delegate (Task task, object cancellationToken)
                        {
                            var localToken = (CancellationToken)cancellationToken;
                            GatewayService.RunOnGatewayQueue(_ =>
                            {
                                if (!localToken.IsCancellationRequested)
                                {
                                    if (State.IsITransferHold)
                                    {
                                        _logService.Kpi("Transfer Hold Timed Out");
                                        CdtManager.ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(this,
                                            CloudDialToneInvokeMode.ReleaseLegA, null, InvokeSource.Auto,
                                            false));
                                    }
                                }
                            });
                        }, _holdCancelTokenSource.Token
                    );
            }
            catch
            {
            }
        }

        /// <summary>
        /// This method can be called from outside the GatewayQueue
        /// </summary>
        public void StopTransferHoldTimer(bool runOnGatewayThread)
        {
            // With the flag set, the cancel is queued on the gateway queue; otherwise it happens
            // at once on the calling thread.
            if (runOnGatewayThread)
            {
                GatewayService.RunOnGatewayQueue(_ =>
                {
                    _holdCancelTokenSource?.Cancel();
                    _holdCancelTokenSource?.Dispose();
                    _holdCancelTokenSource = null;
                });
            }
            else
            {
                _holdCancelTokenSource?.Cancel();
                _holdCancelTokenSource?.Dispose();
                _holdCancelTokenSource = null;
            }
        }

        /// <summary>
        /// Chooses the target device again only when no device is in use and the call either cannot
        /// resume or its device is not to be remembered.
        /// </summary>
        private void UpdateTargetDevice()
        {
            if (!DeviceInUse && (!State.CanResume() || !ShouldRememberDevice))
            {
                AudioDeviceType = AudioDeviceManager.GetTargetDevice(CallType.CloudDialTone);
            }
        }

        [ExcludeFromCodeCoverage]
        protected override void Dispose(bool disposing)
        {
            // Stops this button's ring notification and ring back, then both timers.
            _soundPlayer.StopNotification(C9RefNum);
            _soundPlayer.StopRingBack(C9RefNum);
            _holdRecallTokenSource?.Cancel();
            _holdRecallTokenSource?.Dispose();
            StopTransferHoldTimer(false);
            _holdCancelTokenSource?.Dispose();
        }

        /// <summary>
        /// Ignored while boxed on. Only a key down invokes, as a mouse-down with the given device
        /// and hardware type, and every path returns false.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (BoxedOnWrapper != null)
            {
                return false;
            }

            if (isKeyDown)
            {
                Invoke(CloudDialToneInvokeMode.MouseDown, audioDeviceTarget, hardwareType, false);
            }

            return false;
        }

        public bool RecordingOnDemandEnabled => RecordingOnDemandService.RecordingOnDemandEnabledForButton(this);

        public bool RecordingOnDemand { get => _recordingOnDemand; set => SetProperty(ref _recordingOnDemand, value); }

        public bool IsRecordingOn
        {
            get => _isRecordingOn;
            set
            {
                _isRecordingOn = value;
                if (StateMachine != CloudDialToneStateMachine.Unsupervised)
                {
                    // Determine whether the activity should be recorded again, only when already in an active call.
                    // Note that this is not a toggle for when no-recording is present.
                    if (State.IsAllBusy || State.IsIHold || State.IsAllHold || State.IsTransferConferenceHold())
                    {
                        _cdtManager.UpdateRecording(this);
                    }
                }
            }
        }
        
        public bool CanToggleRecordingOnDemand()
        {
            return RecordingOnDemandService.RecordingOnDemandEnabledForButton(this) &&
                   State.CanToggleRecordingOnDemand();
        }
        
        /// <summary>
        /// Acts only when toggling is allowed for this button and state. With push-to-talk, the new
        /// value is applied locally and sent to the gateway channel. Otherwise it goes to the
        /// manager as a mouse-down that carries the new value, marked as hardware when it comes
        /// from cloud hub.
        /// </summary>
        public void ToggleRecording(ToggleRecordingFrom? source, bool fromCloudHub)
        {
            if (CanToggleRecordingOnDemand())
            {
                var newValue = !RecordingOnDemand;
                _logService.Kpi(
                    $"Recording Toggle {(newValue ? "on" : "off")} for CDT used from {(source != null ? Enum.GetName(typeof(ToggleRecordingFrom), source) : "unknown")}");
                if (PushToTalk)
                {
                    SetRecordingOnDemand(newValue);
                    GatewayService.EnableRecordingForChannel(C9RefNum, RecordingOnDemand);
                }
                else
                {
                    CdtManager.InvokeLineAppearance(this,
                        fromCloudHub ? InvokeSource.Hardware : InvokeSource.Ui,
                        CloudDialToneInvokeMode.MouseDown, null, fromCloudHub, recordingOnDemand: newValue);
                }
            }
        }

        public void RecordingOnDemandGlobalChanged(bool recordingEnabled)
        {
            // Queued on the gateway queue and applied only when the current state allows toggling;
            // the gateway channel then receives the new value.
            GatewayService.RunOnGatewayQueue(gw =>
            {
                if (State.CanToggleRecordingOnDemand())
                {
                    SetRecordingOnDemand(recordingEnabled);
                    gw.EnableRecordingForChannel(C9RefNum, RecordingOnDemand);
                }
            });
        }

        private void SetRecordingOnDemand(bool enabled)
        {
            // Mirrored to a linked speed dial only when its value differs.
            RecordingOnDemand = enabled;
            if (SpeedDial is not null && SpeedDial.RecordingOnDemand != RecordingOnDemand)
            {
                SpeedDial.RecordingOnDemand = RecordingOnDemand;
            }
        }
    }
}
