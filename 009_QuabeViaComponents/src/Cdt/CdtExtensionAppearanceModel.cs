/*
 * Models one numbered appearance of a dial-tone extension button and keeps its call state in step
 * with what the gateway reports. Parsed socket objects come in through TransitionState,
 * TransitionBoxOnState or TransitionUnsupervisedState. Each of these sets the flags and the state
 * machine, then assigns State. The State setter runs the hold, duration, recall, activity and
 * far-end helpers, and pushes the result to the cloud hub and button board through UpdateCloudHub.
 * Commands and presses go out to the CDT manager or the button store. Register must run before
 * volume changes are saved to the settings cache, and UnSubscribe undoes it and cancels the
 * hold-recall and transfer-hold timers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DalbeDex.Common.Events;
using C9RemoteContracts;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Dto;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Common.RemoteControl;
using DrameNix.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using DrariRia.Dto;
using C9StateMachine;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.DialBoard.SoParsing;
using QuabeVia.Components.ExtensionAppearances;
using Microsoft.Win32;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Services.Dialogs;
using C9Logging.Contracts;
using DialToneURingTone = DrameNix.Common.Components.Ringer.DialToneURingTone;
using CallConnectionState = QuabeVia.Components.ButtonBoard.CloudHub.CallConnectionState;

namespace QuabeVia.Components.Cdt
{
    /// <summary>
    /// Each instance is bound to one appearance of an extension, and instance number 1 is marked
    /// primary. It holds call state, volume, privacy, recording flags, links between conference
    /// legs and the unsupervised conference user list. Setters that change something visible call
    /// UpdateCloudHub, so one transition can push several updates.
    /// </summary>
    public class CdtExtensionAppearanceModel
        : CdtDialPadModelBase,
            ICdtExtensionAppearanceModel
    {
        /// <summary>
        /// Sound name passed to the RingBackTone object built in PlayRingbackTone.
        /// </summary>
        private const string RingBackTone = @"RingBackTone";
        /// <summary>
        /// Seconds before the first I-hold or all-hold recall tone, and the repeat interval for
        /// every later recall tone. ResetVolumeWhenConfEnds also uses it as its upper clamp, so
        /// that clamp is 30.
        /// </summary>
        private const int HoldRecallToneDelay = 30;
        /// <summary>
        /// Seconds before the first recall tone when the call enters AllHeld. After that first tone
        /// the loop switches to HoldRecallToneDelay.
        /// </summary>
        private const int HoldRecallAllHeldToneDelay = 60;
        /// <summary>
        /// CanConferenceHold is forced false once ConferenceLegTwos holds this many entries. For
        /// example, with 8 legs attached the flag is false even if the state change offers
        /// CanConfHold.
        /// </summary>
        private const int MaxConferenceLegs = 8;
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
        private readonly ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> _cdtRemoteStatusUploader;
        /// <summary>
        /// Cancels the hold-recall loop started in TryHoldRecall. Each new loop cancels and
        /// replaces the previous source.
        /// </summary>
        private CancellationTokenSource _holdRecallTokenSource;
        /// <summary>
        /// Cancels the pending transfer-hold timeout started by StartTransferHoldTimer.
        /// </summary>
        private CancellationTokenSource _holdCancelTokenSource;
        /// <summary>
        /// Backing list for ConferenceLegTwos. It is filled elsewhere and emptied here when a
        /// supervised conference splits or ends.
        /// </summary>
        private readonly List<ICdtExtensionAppearanceModel> _conferenceLegTwos;
        /// <summary>
        /// Transfer-hold timeout in seconds, read once in the constructor. It defaults to 15 when
        /// the setting is missing or is not an integer.
        /// </summary>
        private readonly int _transferHoldTimeSpan;
        /// <summary>
        /// True between Link and UnLink. While set, updates and activity handling are forwarded to
        /// SpeedDial.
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
        /// Volume before the most recent change. ToggleSilence uses it to restore sound after
        /// muting.
        /// </summary>
        private int _previousVolume;
        private CdtState _state;
        private ICdtSpeedDialViewModel _speedDial;
        private AudioDeviceTarget _audioDeviceType;
        private bool _rememberDevice;
        private DateTime _callHoldStartTime;
        private DateTime _callDurationStartTime;
        private bool _isHoldRecall;
        private string _farendNumber;
        private string _preConnectedFarendNumber;
        private bool _isMuted;
        /// <summary>
        /// Set by Register and cleared by UnSubscribe. Volume changes are written to the settings
        /// cache only while it is true.
        /// </summary>
        private bool _gatewayInitialized;
        private bool _isPrimary;
        private bool _isRecordingOn;

        private ObservableCollection<ButtonUser> _buttonUsers;
        private bool _canCompleteTransfer;
        private string _farendName;
        private string _buttonContentString;

        private Session _gatewaySession;
        /// <summary>
        /// Gateway session replaced by the last GatewaySession assignment. TrySetFarendInformation
        /// uses its Cname as a fallback when it resolves a contact name.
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
        /// Volume that ToggleSilence restores when the saved previous volume is below 4.
        /// </summary>
        private int _defaultVolume = 15;
        private string _lastKnownConferenceId;
        private bool _joinedUnsupervisedViaOther;
        private IEnumerable<UnsupervisedOnCallUserBase> _onUnsupervisedConferenceCallUsersFull;
        private IEnumerable<UnsupervisedOnCallUserBase> _onUnsupervisedConferenceCallUsers;
        /// <summary>
        /// UserInMeeting text from the last unsupervised transition. The user list is rebuilt only
        /// when the incoming text differs from it.
        /// </summary>
        private string _lastUserInMeeting;
        /// <summary>
        /// Used only to check whether the target device name is known before ringback plays.
        /// Playback itself goes through the sound player.
        /// </summary>
        private readonly IAudioPlayer _ringbackTonePlayer = new AudioPlayer();

        public IEnumerable<UnsupervisedOnCallUserBase> OnUnsupervisedConferenceCallUsersFull
        {
            get { return _onUnsupervisedConferenceCallUsersFull; }
            private set
            {
                // Runs only when a different list reference is assigned. It keeps the filtered
                // list without the self entry in step, and refreshes the cloud hub and call well
                // only when the new list is not empty. So resetting to an empty list updates the
                // filtered view without a hub push.
                if (SetProperty(ref _onUnsupervisedConferenceCallUsersFull, value))
                {
                    // Materialized with ToList so the filtered view does not re-evaluate the full
                    // list's query on every read.
                    OnUnsupervisedConferenceCallUsers = value.Where(u => !u.IsSelf).ToList();
                    if (value.Any())
                    {
                        UpdateCloudHub(true);
                    }
                }
            }
        }

        /// <summary>
        /// Same users as the full list minus the entry flagged IsSelf. Participants and
        /// active-participant lists are built from this view.
        /// </summary>
        public IEnumerable<UnsupervisedOnCallUserBase> OnUnsupervisedConferenceCallUsers
        {
            get { return _onUnsupervisedConferenceCallUsers; }
            private set { SetProperty(ref _onUnsupervisedConferenceCallUsers, value); }
        }

        public ICommand EndUnsupervisedConferenceCommand { get; }

        /// <summary>
        /// Stores dependencies and puts the appearance into Offline with a disabled click handler,
        /// so nothing reacts to presses until a transition supplies a click action. It does not
        /// subscribe to the gateway channel; Register does that later.
        /// </summary>
        public CdtExtensionAppearanceModel(
            ILogService logService,
            IDispatcherProvider dispatcherProvider,
            ITaskFactory taskFactory,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IGatewayService gatewayService,
            IAudioDeviceManager audioDeviceManager,
            IButtonStore buttonStore,
            ICdtManager cdtManager,
            ISoundPlayer soundPlayer,
            CdtAppearance appearance,
            ICdtExtensionViewModel cdtExtension,
            IPaginationFloatManager paginationFloatManager,
            ICloudHubService cloudHubService,
            IProtobufService protobufService,
            ICallHistoryService callHistoryService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IWarningToneService warningToneService,
            IRecordingOnDemandService recordingOnDemandService,
            IUIClickModeService uiClickModeService,
            ICdtUnsupervisedConferenceManager unsupervisedConferenceManager,
            IButtonBoardService buttonBoardService, 
            int instance, 
            IRemoteControllerManager remoteControllerManager,
            ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> cdtRemoteStatusUploader)
            : base(
                logService,
                cdtManager,
                buttonStore,
                paginationFloatManager,
                recordingOnDemandService,
                uiClickModeService)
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
            ExtensionViewModel = cdtExtension;
            InstanceId = instance;
            _remoteControllerManager = remoteControllerManager;
            _cdtRemoteStatusUploader = cdtRemoteStatusUploader;

            // Only instance 1 of an extension is treated as the primary appearance.
            IsPrimary = instance == 1;
            GatewayService = gatewayService;

            RecordingFile = string.Empty;
            // Starts with the bare extension number, the same value TrySetFarendInformation
            // restores whenever the call goes idle or offline.
            _buttonContentString = ExtensionViewModel.ExtensionNumber;
            // An appearance without an id gets 0.
            Id = appearance.Id ?? 0;
            // _state is still null here, so the setter's wasUnset guard keeps this first
            // assignment from calling UpdateCloudHub. PreviousState is then set to Offline on the
            // next line so later transitions compare against a real state rather than null.
            State = CdtState.Offline;
            PreviousState = CdtState.Offline;
            ClickHandlerMode = ClickHandlerMode.Disabled;
            // The privacy flag starts from the privacy service default. The gateway receives it
            // when Register subscribes the channel.
            Privacy = CdtManager.PrivacyService.IsPrivacyDefaultOn;
            C9RefNum = appearance.C9RefNum;

            // The lambda starts the async SetCdtDivertTarget and does not await the returned task.
            SetCdtDivertTargetCommand =
                new DelegateCommand<ICdtExtensionViewModel>((ICdtExtensionViewModel extensionVm) =>
                {
                    SetCdtDivertTarget(extensionVm);
                });

            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);

            // Maps the command parameter to an invoke. An AudioDeviceTarget selects Specific mode
            // on that device from the button source. A bool true is a hardware press and passes
            // HardwareType.unknown, which Invoke turns into the call-well source with its hardware
            // flag set. Any other value, including false, gives a Standard invoke from the button.
            InvokeAction = o =>
            {
                // While the appearance is boxed on, every press goes to the box-on wrapper instead
                // of the line appearance.
                if (BoxedOnWrapper != null)
                {
                    BoxedOnWrapper.InvokeCommand.Execute(o);
                    return;
                }

                var mode = CloudDialToneInvokeMode.Standard;
                var hardwarePress = false;
                AudioDeviceTarget? audioDeviceTarget = null;

                if (o is AudioDeviceTarget deviceTarget)
                {
                    mode = CloudDialToneInvokeMode.Specific;
                    audioDeviceTarget = deviceTarget;
                }
                else if (o is bool boolean)
                {
                    hardwarePress = boolean;
                }

                if (hardwarePress)
                {
                    Invoke(mode, null, HardwareType.unknown);
                }
                else
                {
                    Invoke(mode, audioDeviceTarget, null);
                }
            };

            // Barge and box-on always targets the default device for CDT calls and sets the boxOn
            // flag on the invoke.
            BargeAndBoxOnCommand = new DelegateCommand(() =>
            {
                _logService.Kpi($"Barge and Box-On on button {C9RefNum}");
                Invoke(
                    CloudDialToneInvokeMode.Specific,
                    AudioDeviceManager.GetDefaultDevice(CallType.Cdt),
                    null,
                    boxOn: true);
            });

            ReleaseCommand = new DelegateCommand(() =>
            {
                Invoke(CloudDialToneInvokeMode.Release, null, null);
            });

            TogglePrivacyCommand = new DelegateCommand(TogglePrivacy);
            MouseRightCommand = new DelegateCommand(OnMouseRightClickAction);
            OpenContextMenuCommand = new DelegateCommand(OnMouseRightClickCallWellAction);
            SplitLegCommand = new DelegateCommand(() =>
            {
                CdtManager.SplitLeg(this, InvokeSource.CdtButton);
            });
            // Sends the inverse of the current IsFarendMuted as the requested mute value. The
            // command itself does not set the property.
            ToggleMuteLegCommand = new DelegateCommand(() =>
            {
                CdtManager.ToggleConferenceFarEndMute(this, !IsFarendMuted, InvokeSource.CdtButton);
            });

            // Unsupervised counterparts of the split and mute commands, routed to the manager's
            // unsupervised methods.
            UnsupervisedSplitLegCommand = new DelegateCommand(() =>
            {
                CdtManager.SplitUnsupervisedLeg(this, InvokeSource.CdtButton);
            });
            UnsupervisedToggleMuteLegCommand = new DelegateCommand(() =>
            {
                CdtManager.ToggleUnsupervisedConferenceFarEndMute(this, !IsFarendMuted, InvokeSource.CdtButton);
            });
            EndUnsupervisedConferenceCommand = new DelegateCommand(() =>
            {
                CdtManager.EndUnsupervisedConference(InvokeSource.CdtButton, this);
            });

            // Toggles from the button context, so ToggleRecording gets fromCloudHub false and
            // invokes with the button source.
            ToggleRecordOnDemandCommand = new DelegateCommand<ToggleRecordingFrom?>((source) =>
            {
                ToggleRecording(source, false);
            });

            // Participants is refreshed on the dispatcher by SetPresence. ButtonUsers and
            // ActiveParticipants are rebuilt when the context menu opens.
            Participants = new ObservableCollection<Session>();
            ButtonUsers = new ObservableCollection<ButtonUser>();
            ActiveParticipants = new ObservableCollection<ButtonUser>();

            _conferenceLegTwos = new List<ICdtExtensionAppearanceModel>();
            // TryParse writes into the field and the conditional then reassigns it. For example,
            // an unset or non-numeric value gives 15, while "20" gives 20.
            _transferHoldTimeSpan = int.TryParse(ConfigurationManager.AppSettings.Get("TransferHoldToHoldInSeconds"), out _transferHoldTimeSpan) ? _transferHoldTimeSpan : 15;

            // Recording flags start from the button defaults. TryResetRecordingOnDemand restores
            // these same values each time a call ends.
            RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
            IsRecordingOn = InitiallyRecorded;
            // Assigning an empty list initializes both the full and the filtered user lists
            // through the setter. No hub push follows because the list is empty.
            OnUnsupervisedConferenceCallUsersFull = new List<UnsupervisedOnCallUserBase>();
        }

        public DelegateCommand<ToggleRecordingFrom?> ToggleRecordOnDemandCommand { get; set; }

        public string ActivityRecordTimeStamp { get; set; }

        public string ActivityRecordUniqueIdentifier { get; set; }

        public IAudioDeviceManager AudioDeviceManager { get; }

        public int? CachedVolume { get; set; }

        public ObservableCollection<Session> Participants { get; }
        public ICommand MouseRightCommand { get; }
        public ICommand OpenContextMenuCommand { get; }
        public ICommand SplitLegCommand { get; }
        public ICommand ToggleMuteLegCommand { get; }
        public ICommand UnsupervisedSplitLegCommand { get; }
        public ICommand UnsupervisedToggleMuteLegCommand { get; }

        public bool SplitConference { get; set; }

        // region VolumeControl
        public int Volume
        {
            get { return _volume; }
            set
            {
                // The value is clamped before comparison. For example, 35 stores 30, -4 stores 0,
                // and 12 stays 12.
                var newValue = Math.Max(0, Math.Min(30, value)); // Ensure the volume is between 0 and 30
                var oldValue = _volume;
                // SetProperty returns false when the clamped value equals the current one, so
                // nothing below runs and repeated sets of the same volume are no-ops.
                if (SetProperty(ref _volume, newValue))
                {
                    // Captures the old value only on a real change. ToggleSilence depends on this
                    // to know what to restore after muting.
                    _previousVolume = oldValue;
                    VolumeChanged(_previousVolume, _volume);

                    // Writes to the settings cache only after Register, so the value Register
                    // loads from settings is not written back during loading.
                    if (_gatewayInitialized)
                    {
                        SetVolumeOnSettings();
                    }

                    // ConferenceLegOne arrow key change means ConferenceLegTwo volume control
                    if (ConferenceLegOne != null && StateMachine == CloudDialToneStateMachine.Leg2Supervisor)
                    {
                        ((IVolumeControl)ConferenceLegOne).SetVolume(_volume);
                    }
                    else if (StateMachine == CloudDialToneStateMachine.Leg1Supervisor)
                    {
                        // A leg-one supervisor pushes its volume to every leg two. A leg two in
                        // Leg2Supervisor pushes back to leg one, and leg one pushes to the legs
                        // again. The recursion stops because each SetProperty sees an equal value
                        // and returns false.
                        foreach (var each in ConferenceLegTwos)
                        {
                            ((IVolumeControl)each).SetVolume(_volume);
                        }

                        // The leg-one supervisor also sets its own gateway channel after the legs.
                        // The Leg2Supervisor branch above leaves channel updates to leg one.
                        GatewayService.SetChannelVolume(C9RefNum, Volume);
                    }
                    else
                    {
                        GatewayService.SetChannelVolume(C9RefNum, Volume);
                    }
                }
            }
        }

        // region VolumeControl
        public int GetVolume()
        {
            return Volume;
        }

        // region VolumeControl
        public void SetVolume(int volume)
        {
            Volume = volume;
        }

        // region VolumeControl
        public void ToggleSilence()
        {
            // For example, at volume 0 with a previous volume of 2 this restores 15, and with a
            // previous volume of 12 it restores 12. At any non-zero volume it mutes to 0, and the
            // setter records the old value for the next toggle.
            if (GetVolume() == 0)
            {
                SetVolume(_previousVolume < 4 ? _defaultVolume : _previousVolume);
            }
            else
            {
                SetVolume(0);
            }
        }
        // end region VolumeControl

        public override bool AllowFloat
        {
            // Float behaviour comes from the parent extension, so all appearances of one extension
            // share these two flags.
            get { return ExtensionViewModel.AllowFloat; }
        }

        public override bool AllowRemoteActiveFloat
        {
            get { return ExtensionViewModel.AllowRemoteActiveFloat; }
        }

        public long Id { get; }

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

        private void SetVolumeOnSettings()
        {
            // Finds the saved entry whose name matches this button's reference number and creates
            // one if none exists. The volume assignment after the if block covers both the found
            // and the newly added entry.
            var buttonVolume = _applicationSettingsCacheService.ButtonVolumes.FirstOrDefault(x => x.Name.Equals(C9RefNum));
            if (buttonVolume is null)
            {
                buttonVolume = new ButtonVolume
                {
                    Name = C9RefNum,
                    Volume = Volume
                };
                _applicationSettingsCacheService.ButtonVolumes.Add(buttonVolume);
            }

            buttonVolume.Volume = Volume;
        }

        protected int GetVolumeFromSettings()
        {
            // 20 is returned when no saved entry exists for this reference number.
            var volume = 20;

            var buttonVolume =
                _applicationSettingsCacheService.ButtonVolumes.FirstOrDefault(x => x.Name.Equals(C9RefNum));
            if (buttonVolume != null)
            {
                volume = buttonVolume.Volume;
            }

            return volume;
        }

        public bool ShouldRememberDevice
        {
            get => _rememberDevice;
            set => SetProperty(ref _rememberDevice, value);
        }

        public ICdtExtensionAppearanceModel ConferenceLegOne { get; set; }

        public IList<ICdtExtensionAppearanceModel> ConferenceLegTwos => _conferenceLegTwos;

        /// <summary>
        /// Combines the extension number and instance with an "x". For example, extension 4021,
        /// instance 2 gives "4021x2".
        /// </summary>
        public string AppearanceInstanceLabel => $@"{ExtensionViewModel.ExtensionNumber}x{InstanceId}";

        public string CallWellAppearanceInstanceLabel
        {
            get => _callWellAppearanceInstanceLabel;
            private set => SetProperty(ref _callWellAppearanceInstanceLabel, value);
        }

        public string FarendNumber
        {
            get => _farendNumber;
            private set => SetProperty(ref _farendNumber, value);
        }

        public string FarendName
        {
            get => _farendName;
            private set => SetProperty(ref _farendName, value);
        }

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

        public string LegFarendName
        {
            get => _legFarendName;
            private set => SetProperty(ref _legFarendName, value);
        }

        public bool IsGatewayActive
        {
            get => _isGatewayActive;
            private set
            {
                // A change refreshes the button without the call well. TrySetFarendInformation
                // sets this from the gateway channel status.
                if (SetProperty(ref _isGatewayActive, value))
                {
                    UpdateCloudHub();
                }
            }
        }

        public bool IsMuted
        {
            get => _isMuted;
            set
            {
                // Besides the hub and call well update, a mute change refreshes the busy light.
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

        public bool CanCompleteTransfer
        {
            get => _canCompleteTransfer;
            set => SetProperty(ref _canCompleteTransfer, value);
        }

        public CdtState State
        {
            get => _state;
            set
            {
                // Equality uses FloatCacheExtensions.AreEqual rather than reference comparison, so
                // a new but equal state object does not rerun the transition side effects.
                var stateChanged = !QuabeVia.Components.ButtonBoard.Usb.FloatCache.FloatCacheExtensions.AreEqual(value, State);
                // True only while _state has never been set, which is the constructor's first
                // assignment. This suppresses the final hub push for that case.
                var wasUnset = State == null;

                if (stateChanged)
                {
                    // PreviousState is captured before the new value is stored, so every helper
                    // below sees both the old and the new state.
                    PreviousState = State;
                    SetProperty(ref _state, value);

                    // Transfer completion is offered only while ringing in either direction or
                    // fully busy.
                    CanCompleteTransfer = _state.IsIRing || _state.IsGRing || _state.IsAllBusy;

                    // A speed-dial link lasts only for one call's activity and is dropped as soon
                    // as that activity ends.
                    if (_linked && State.HasCallActivityEnded())
                    {
                        UnLink();
                    }

                    if (State.IsIdle || State.IsOffline)
                    {
                        // Clears PostDial on idle or offline so a post-dial string left over from
                        // one call is never sent as tones on the next.
                        PostDial = null;

                        // Re-sends the channel volume directly only when a call has just ended,
                        // not on offline-to-idle changes.
                        if (PreviousState != null && !PreviousState.IsIdle && !PreviousState.IsOffline)
                        {
                            GatewayService.DirectSetChannelVolume(C9RefNum, Volume);
                        }
                    }

                    if (PreviousState != null)
                    {
                        // Leaving ITransferHold cancels the pending timeout inline. The false
                        // argument means the current thread, not the gateway queue.
                        if (PreviousState.IsITransferHold && !State.IsITransferHold)
                        {
                            StopTransferHoldTimer(false);
                        }

                        // These helpers all compare old and new state. They are skipped only on
                        // the very first assignment, when PreviousState is still null.
                        TryUpdateActivitiesList();
                        TryUpdateIsReady(PreviousState, State);
                        TryDurationTimer(PreviousState, State);
                        TryHoldTimer(PreviousState, State);
                        TryHoldRecall(PreviousState, State);
                        TryResetRecordingOnDemand(PreviousState, State);

                        // In BoxOn the wrapper's latching is re-enforced on every state change.
                        if (StateMachine == CloudDialToneStateMachine.BoxOn)
                        {
                            BoxedOnWrapper?.SetEnforcedLatching();
                        }
                    }

                    // Post-dial digits wait until the call is fully busy. They are sent as tones
                    // once and cleared, so a later busy state does not resend them.
                    if (State.IsAllBusy && !String.IsNullOrEmpty(PostDial))
                    {
                        var postDial = PostDial;
                        CdtManager.SendTone(this, postDial.GetPhoneNumber());
                        PostDial = null;
                    }

                    // StartTransferHoldTimer cancels any earlier timer, so a repeated
                    // ITransferHold state restarts the countdown instead of adding a second one.
                    if (State.IsITransferHold)
                    {
                        StartTransferHoldTimer(_transferHoldTimeSpan);
                    }

                    // Update Recording Here only in non-boxon
                    // For BoxOn - happens earlier (TransitionBoxonState)
                    // Update for Resume - (IHold, AllHold, TransferConfHold) for Resume
                    if (StateMachine != CloudDialToneStateMachine.BoxOn &&
                        State.IsAllBusy &&
                        !PreviousState.IsIHold &&
                        !PreviousState.IsAllHold &&
                        !PreviousState.IsTransferConferenceHold())
                    {
                        // Entering AllBusy from one of the listed hold states skips this call,
                        // because resuming a hold is handled by the IsRecordingOn setter.
                        _cdtManager.UpdateRecording(this);
                    }
                }

                // Far-end information is recomputed on every assignment, even an unchanged one,
                // because the gateway session may have changed since the last state.
                var changed = TrySetFarendInformation();

                // One combined push covers both a state change and a far-end text change, except
                // on the constructor's first assignment.
                if (!wasUnset && (changed || stateChanged))
                {
                    UpdateCloudHub(true);
                }
            }
        }

        public bool RecordingChanged { get; private set; }

        public ICdtBoxOnDialPadItem BoxedOnWrapper { get; set; }

        /// <summary>
        /// Order matters: the speed dial is marked boxed on, ringback stops, the wrapper is stored
        /// so later presses route to it, the button is removed from the activity float, any link is
        /// dropped, and only then is the box state set.
        /// </summary>
        public void BoxOn(ICdtBoxOnDialPadItem boxOnItem)
        {
            if (BoxOnInfo?.SpeedDial is ISpeedDialViewModel speedDial)
            {
                speedDial.IsBoxedOn = true;
            }

            _soundPlayer.StopRingBack(C9RefNum);

            BoxedOnWrapper = boxOnItem;

            CanAddIntoActivity = false;
            PaginationFloatManager.SetItem(this, false);
            UnLink();

            SelfBoxOnState = CdtBoxState.BoxOn;
        }

        public void UnboxOn()
        {
            // Reverses BoxOn: clears the box state and the speed dial mark, drops box-on info and
            // the wrapper, then re-evaluates activity membership and refreshes the hub and call
            // well.
            SelfBoxOnState = CdtBoxState.Standard;

            if (BoxOnInfo?.SpeedDial is ISpeedDialViewModel speedDial)
            {
                speedDial.IsBoxedOn = false;
            }

            BoxOnInfo = null;
            BoxedOnWrapper = null;

            TryUpdateActivitiesList();

            UpdateCloudHub(true);
        }

        #region
        /// <summary>
        /// A missing or empty previous file name is treated as an empty string. So the first socket
        /// object with a non-empty file name counts as a change, and two consecutive empty names do
        /// not.
        /// </summary>
        private bool HasRecordingFileChanged(SocketObject socketObject)
        {
            var previousRecording = string.IsNullOrEmpty(LastReceivedSo?.RecordingFileName())
                ? string.Empty
                : LastReceivedSo.RecordingFileName();

            return socketObject.RecordingFileName() != previousRecording;
        }
        #endregion

        public bool IsPeerPrivate { get; set; }

        public bool HasActivePeersFromSoSession
        {
            // Set only through the ActivePeersFromSoSession setter. A change refreshes the hub and
            // call well.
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
            // Set only through the ActivePeersFromMeeting setter, with the same hub refresh on
            // change.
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

        #region ICdtStateHolder interface
        public CdtState PreviousState { get; protected set; }

        public DateTime CallDurationStartTime
        {
            get => _callDurationStartTime;
            set => SetProperty(ref _callDurationStartTime, value);
        }
        public DateTime CallHoldStartTime
        {
            get => _callHoldStartTime;
            set => SetProperty(ref _callHoldStartTime, value);
        }

        public bool IsHoldRecall
        {
            get => _isHoldRecall;
            set
            {
                if (SetProperty(ref _isHoldRecall, value))
                {
                    UpdateCloudHub();
                }
            }
        }
        #endregion

        /// <summary>
        /// Pushes the current snapshot to the cloud hub and the hardware button board. While
        /// linked, the speed dial is always refreshed with the call well. A box-on wrapper gets the
        /// same call-well flag that was passed in.
        /// </summary>
        public void UpdateCloudHub(bool updateCallWell = false)
        {
            _cloudHubService.UpdateButton(this, updateCallWell);
            _buttonBoardService.UpdateCdtAppearance(
                C9RefNum, 
                ExtensionViewModel.ExtensionNumber, 
                State, 
                PreviousState, 
                ButtonLabel, 
                GetVolume(), 
                AudioDeviceType, 
                ExtensionViewModel.Priority, 
                IsHoldRecall,
                ShowPrivacyLock,
                ButtonContentString,
                SelfBoxOnState == CdtBoxState.BoxOn,
                JoinedUnsupervisedViaOther);

            if (_linked)
            {
                SpeedDial?.UpdateCloudHub(true);
            }

            if (BoxedOnWrapper != null)
            {
                BoxedOnWrapper.UpdateCloudHub(updateCallWell);
            }   
        }

        /**
         * Gets if the button is ready to have its icon displayed on the call well (queued or non-queued)
         *
         * @returns {Boolean}      The call well ready state
         */
        public bool GetIsReadyForCallWell()
        {
            return State.IsCallWellReady();
        }

        /// <summary>
        /// Runs on the UI dispatcher. If this appearance, or its leg one, is in the call well's
        /// active calls and the state can complete a conference, a key-down completes it. The
        /// manager's UseUnsupervisedConference setting picks the unsupervised or supervised path,
        /// and a key-up does nothing. In every other case the press is handled as a normal hardware
        /// press.
        /// </summary>
        public void CloudHubButtonJoinConference(bool pressed, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                var targetItem = ConferenceLegOne ?? this;
                var callWellDialTone = _cloudHubService.TraderDialPadService.DialPadItem as CallWellDialToneDialPadItem;

                if (callWellDialTone != null && State.CanCompleteConference() && callWellDialTone.ActiveCalls.Any(c => c.Underlying == targetItem))
                {
                    if (pressed)
                    {
                        if (CdtManager.UseUnsupervisedConference)
                        {
                            CdtManager.CompleteUnsupervisedConference(targetItem, InvokeSource.CdtCallWell);
                        }
                        else
                        {
                            CdtManager.CompleteConference(targetItem, InvokeSource.CdtCallWell);
                        }
                    }
                }
                else
                {
                    HardwarePress(pressed, hardwareType, isLatching, audioDeviceTarget, fromFavorites);
                }
            }));
        }

        public bool Privacy
        {
            get => _privacy;
            set => SetProperty(ref _privacy, value);
        }

        /// <summary>
        /// True only in the Unsupervised state machine when some user of type
        /// UnsupervisedOnCallC9User, other than the self entry, has privacy set.
        /// </summary>
        public bool GetUnsupervisedPrivacy()
        {
            var users = OnUnsupervisedConferenceCallUsersFull;
            if (StateMachine == CloudDialToneStateMachine.Unsupervised && users != null)
            {
                return users.OfType<UnsupervisedOnCallC9User>().Any(usu => usu.IsUserPrivacy && !usu.IsSelf);
            }
            return false;
        }

        public bool ShowPrivacyLock
        {
            get => _showPrivacyLock;
            set
            {
                if (SetProperty(ref _showPrivacyLock, value))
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
        /// With push-to-talk active, privacy is toggled on the gateway across the whole supervised
        /// conference. A leg two toggles leg one and every leg two, itself included. A leg one
        /// toggles itself and its legs. A plain call toggles only itself. Without push-to-talk,
        /// Standard click mode invokes the line appearance with privacyActing set, and any other
        /// mode does nothing.
        /// </summary>
        public void TogglePrivacy()
        {
            if (PushToTalk)
            {
                if (ConferenceLegOne != null)
                {
                    ConferenceLegOne.TogglePrivacyGateway();
                    foreach (var cv in ConferenceLegOne.ConferenceLegTwos)
                    {
                        cv.TogglePrivacyGateway();
                    }
                }
                else if (ConferenceLegTwos.Any())
                {
                    TogglePrivacyGateway();
                    foreach (var cvl2 in ConferenceLegTwos)
                    {
                        cvl2.TogglePrivacyGateway();
                    }
                }
                else
                {
                    TogglePrivacyGateway();
                }
            }
            else if (ClickHandlerMode.IsStandard)
            {
                CdtManager.InvokeLineAppearance(this,
                    InvokeSource.CdtButton, 
                    CloudDialToneInvokeMode.Standard, 
                    null, 
                    false,
                    privacyActing: true);
            }
        }

        public void TogglePrivacyGateway()
        {
            // Each leg flips its own flag, so legs whose flags already differ stay different after
            // a conference-wide toggle.
            Privacy = !Privacy;
            GatewayService.SetPrivacy(C9RefNum, Privacy);
        }

        // GatewaySession is the CDT entry in SO.sessions
        public Session GatewaySession
        {
            get { return _gatewaySession; }
            // Keeps the replaced session for the contact-name fallback. This setter raises no
            // change notification.
            set
            {
                _previousGatewaySession = _gatewaySession;
                _gatewaySession = value;
            }
        }

        public Session Me { get; set; }

        public IEnumerable<Session> ActivePeersFromSoSession
        {
            get => _activePeersFromSoSession;
            set
            {
                SetProperty(ref _activePeersFromSoSession, value);
                // The flag is recomputed on every assignment, even when SetProperty reports no
                // change. A null sequence counts as having no peers.
                HasActivePeersFromSoSession = _activePeersFromSoSession != null && _activePeersFromSoSession.Any();
            }
        }

        public IEnumerable<Session> ActivePeersFromMeeting
        {
            get => _activePeersFromMeeting;
            set
            {
                SetProperty(ref _activePeersFromMeeting, value);
                // Fed with the unsupervised participants built in TransitionUnsupervisedState.
                // Null or empty means no meeting peers.
                HasActivePeersFromMeeting = _activePeersFromMeeting != null && _activePeersFromMeeting.Any();
            }
        }

        public Session ConferenceSession { get; private set; }

        // ReSharper disable once IdentifierTypo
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

        public void ShowAdvancedSettings()
        {
            // The dialog gets a settings object built from this appearance's current values.
            // ApplySettings takes such an object and writes changes back to the extension.
            var settings = new CdtLineAppearanceSettings(this, CdtManager, _cloudHubService, _logService);
            var parameters = new DialogParameters
            {
                { "settings", settings }
            };
            CdtManager.DialogService.ShowDialog("AdvancedSettings", parameters, null);
        }

        /*Vol in HW console has nothing to do with CDT Volume name used with CTI. 
         * vol.100% change to 0 - we will get 135 or 150
         * vol change to 20 - will get 125 or 140 (HW console % change)
         * SO.Channels[1].Volume 100 change to 0 - we will get 75 or 90 (CDT SDK volume change)
         */
        protected void VolumeChanged(int oldVolume, int newVolume)
        {
            // Called by the Volume setter only after a real change. The guard also protects direct
            // calls with equal values. The warning-tone session gets an in-call flag (ringing or
            // busy), an audible flag (volume above 0), the device and the current warning-tone
            // sessions.
            if (oldVolume != newVolume)
            {
                UpdateCloudHub();
                _cloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);

                _warningToneService.UpdateSession(C9RefNum,
                    State.IsIRing || State.IsGRing || State.IsAllBusy,
                    newVolume > 0,
                    AudioDeviceType,
                    GetWarningToneSessions().ToList(),
                    IsRecordingOn);
            }
        }

        /// <summary>
        /// Any non-null hardware type marks the call-well source. The hardware flag is true only
        /// for HardwareType.unknown, which InvokeAction passes for hardware presses. The current
        /// RecordingOnDemand value always goes along with the invoke.
        /// </summary>
        public void Invoke(CloudDialToneInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget, HardwareType? hardwareType, bool boxOn = false)
        {
            CdtManager.InvokeLineAppearance(
                this,
                hardwareType != null ? InvokeSource.CdtCallWell : InvokeSource.CdtButton,
                invokeMode,
                audioDeviceTarget,
                hardwareType == HardwareType.unknown,
                boxOn: boxOn,
                recordingOnDemand: RecordingOnDemand);
        }

        public override string C9RefNum { get; }

        public override ICommand ReleaseCommand { get; }

        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            // The cache is synced against the given service before it is returned, so the caller
            // receives a populated snapshot.
            var cache = new CloudDialToneExtensionAppearanceCloudHubButtonCache(this);
            cache.Sync(cloudHubService);
            return cache;
        }

        public override ITraderButtonStateCache GenerateStateCache()
        {
            // The current State is passed twice, once in each of the cache's first two state
            // slots.
            return new CloudDialToneTraderButtonStateCache(
                State,
                State,
                ButtonLabel,
                GetVolume(),
                AudioDeviceType,
                ShowPrivacyLock,
                ExtensionViewModel.Priority,
                this,
                IsHoldRecall,
                InstanceId,
                ButtonContentString,
                SelfBoxOnState == CdtBoxState.BoxOn,
                JoinedUnsupervisedViaOther);
        }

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
        /// Throws if already linked, so the caller must UnLink first. The speed dial is stored
        /// before its Link is called, so it can read this appearance back during linking.
        /// </summary>
        public void Link(ICdtSpeedDialViewModel speedDial)
        {
            if (_linked)
                throw new InvalidOperationException("Already linked");

            SpeedDial = speedDial;
            SpeedDial.Link(this);
            _linked = true;
        }

        public void UnLink()
        {
            // Safe to call when not linked. The flag is cleared before the speed dial is notified.
            _linked = false;

            SpeedDial?.UnLink();

            SpeedDial = null;
        }

        public void SetFieldsFromSo(
            Session me,
            Session gatewaySession,
            Session conferenceSession,
            IList<Session> peers,
            string recordingFile,
            IEnumerable<Session> activePeers, 
            bool ptt)
        {
            // Participants is refreshed asynchronously on the dispatcher, while the session fields
            // below are set at once on the calling thread.
            _peers = peers;
            SetPresence(_peers);

            Me = me;
            GatewaySession = gatewaySession;
            ConferenceSession = conferenceSession;
            RecordingFile = recordingFile;
            ActivePeersFromSoSession = activePeers;
            // Push-to-talk comes from the socket object and decides how TogglePrivacy and
            // ToggleRecording behave.
            PushToTalk = ptt;

            // Uses the IsRecordingOn value as it stands at this moment, not any value a later
            // transition may set.
            UpdateWarningToneSession(ActivePeersFromSoSession, gatewaySession, IsRecordingOn);
        }

        public void UpdateWarningToneSession(IEnumerable<Session> activePeers, Session gatewaySession, bool isRecordingOn)
        {
            // Marshalled to the dispatcher so State, volume and device are read on the UI thread.
            // The session list is the active peers plus the gateway session, with duplicates
            // removed by Union.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _warningToneService.UpdateSession(C9RefNum,
                    State.IsIRing || State.IsGRing || State.IsAllBusy,
                    GetVolume() > 0,
                    AudioDeviceType,
                    activePeers.Union(new[] { gatewaySession }).ToList(),
                    isRecordingOn);
            }));
        }

        public ButtonRecordingOption ButtonRecordingOption => ExtensionViewModel.ButtonRecordingOption;
        /// <summary>
        /// Fully recorded and box-on recorded buttons start with recording on. Every other option
        /// starts off.
        /// </summary>
        public bool InitiallyRecorded => ExtensionViewModel.ButtonRecordingOption ==
                                         ButtonRecordingOption.FullyRecorded ||
                                         ExtensionViewModel.ButtonRecordingOption ==
                                         ButtonRecordingOption.BoxOnRecorded;

        /// <summary>
        /// The gateway session joins the peer list only when its Mic field is "on". A null peer
        /// list contributes nothing.
        /// </summary>
        private IEnumerable<Session> GetWarningToneSessions()
        {
            var sessions = new List<Session>();

            if (ActivePeersFromSoSession != null)
            {
                sessions.AddRange(ActivePeersFromSoSession);
            }

            if (GatewaySession?.Mic == "on")
            {
                sessions.Add(GatewaySession);
            }

            return sessions;
        }

        public void TransitionState(CdtStateChange stateChange, SocketObject socketObject,
            CdtSoParsingService soParsingService, bool previousGwChannel, bool currentGwChannel,
            bool peerBoxedOn, ICloudDialToneActivityRecordService activityRecordService)
        {
            // The previous state machine is captured before it is overwritten. Most later checks
            // compare it with the new one.
            var prevStateMachine = StateMachine;

            StateMachine = (CloudDialToneStateMachine)stateChange.StateMachine;
            // Inherit keeps the current click mode. Any other value replaces it.
            ClickHandlerMode = stateChange.ClickAction.Equals(ClickHandlerMode.Inherit)
                ? ClickHandlerMode
                : stateChange.ClickAction;

            // Flags are captured before recomputing, so the cloud hub is pushed only when a hold
            // capability or the peer box state really changed.
            var previousCanConferenceHold = CanConferenceHold;
            var previousCanTransferHold = CanTransferHold;
            var previousCanHold = CanHold;
            var previousPeerBoxState = PeerBoxOnState;

            // A peer that is boxed on disables all three hold capabilities. For example, with 8
            // leg twos CanConfHold is ignored as well.
            CanConferenceHold = stateChange.Actions.Contains(CdtTransitionAction.CanConfHold) &&
                ConferenceLegTwos.Count < MaxConferenceLegs && !peerBoxedOn;
            CanTransferHold = stateChange.Actions.Contains(CdtTransitionAction.CanXferHold) && !peerBoxedOn;
            CanHold = stateChange.Actions.Contains(CdtTransitionAction.CanHold) && !peerBoxedOn;
            DisplayError = stateChange.Actions.Contains(CdtTransitionAction.DisplayError);
            PeerBoxOnState = peerBoxedOn ? CdtBoxState.BoxOn : CdtBoxState.Standard;

            // We've changed the transfer state on the cache - Need to notify cloud hub (dirty check)
            // This shouldn't happen every state change .. dirty
            if (previousCanConferenceHold != CanConferenceHold || 
                previousCanTransferHold != CanTransferHold || 
                previousCanHold != CanHold ||
                previousPeerBoxState != PeerBoxOnState)
            {
                // Pushed before State is assigned, so the hub sees the new capabilities with the
                // old state. The State setter then pushes again if the state changes.
                UpdateCloudHub(true);
            }
            

            var oldState = State;

            // StateMachine|Box-ON (Incoming) -> Barge-In
            // A put a call to B. B boxed on a,  A hanged up (state 0) before B can drop the call
            // Trader B or Trader A may have incorrect state
            if (!stateChange.State.Equals(CdtState.Invalid))
            {
                // Invalid states are ignored, leaving the previous state and its side effects in
                // place. Any valid state runs the whole setter chain.
                State = stateChange.State;
            }

            // Logs a KPI when the user barges in while the peer is ringing.
            if (PreviousState.IsPeerRing && State.IsGRing)
            {
                _logService.Kpi($"User barged onto the CDT call during ringing state");
            }

            // Box-on info is dropped only when the appearance moves from an active call to idle or
            // offline.
            if (BoxOnInfo != null && !oldState.IsOffline && !oldState.IsIdle)
            {
                if (State.IsOffline || State.IsIdle)
                {
                    BoxOnInfo = null;
                }
            }

            // The entrance and exit tones play at 10 to the power of -1.2, about 0.063. The enter
            // tone needs UBusy to AllBusy with a start call record. The exit tone needs the
            // reverse with a stop call record, and never plays in either supervisor state machine.
            if (_userPreferenceCacheService.General.EnableEntranceTone)
            {
                var bargeVolume = (float)Math.Pow(10, -1.2f);
                
                if (PreviousState.IsUBusy && State.IsAllBusy && stateChange.CrAction.Cr.IsStart)
                {
                    _cdtManager.PlayTone(this, "barge_enter_tone.wav", bargeVolume);
                }
                if (PreviousState.IsAllBusy && State.IsUBusy && 
                    stateChange.CrAction.Cr.IsStop && 
                    StateMachine != CloudDialToneStateMachine.Leg1Supervisor &&
                    StateMachine != CloudDialToneStateMachine.Leg2Supervisor)
                {
                    _cdtManager.PlayTone(this, "barge_exit_tone.wav", bargeVolume);
                }
            }

            // Must be computed before LastReceivedSo is replaced further down, because it compares
            // against the previous socket object.
            RecordingChanged = HasRecordingFileChanged(socketObject);

            // A start record marks the device in use. A stop record or idle state keeps it in use
            // only for conference hold or transfer hold, and otherwise frees it so
            // UpdateTargetDevice may pick a new device.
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
                // Auto drop from Leg2Supervisor back to Normal means this leg split from a
                // conference. SplitConference is set so the detach block below runs. The drop
                // result then disconnects from the SFU. Every other auto drop uses the manager's
                // plain auto drop.
                if (prevStateMachine == CloudDialToneStateMachine.Leg2Supervisor &&
                    StateMachine == CloudDialToneStateMachine.Normal)
                {
                    SplitConference = true;

                    ButtonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtActionResult>(
                        new CdtActionRequest(this, CloudDialToneInvokeMode.Drop, null, InvokeSource.SipState, iRingSplit: false)
                        {
                            ExecuteResult = result =>
                            {
                                CdtManager.DisconnectFromSfu(result);
                            }
                        });
                }
                else
                {
                    CdtManager.AutoDropLineAppearance(this);
                }
            }

            if (stateChange.Actions.Contains(CdtTransitionAction.AutoDropConfHold))
            {
                CdtManager.AutoDropConfHoldLineAppearance(this);
            }

            // Outgoing ringback plays on the current device. Because State was assigned earlier,
            // FarendName and FarendNumber in the incoming-call event already reflect this
            // transition.
            if (stateChange.RingAction.Contains(RingAction.PlayRing))
            {
                PlayRingbackTone();
            }

            if (stateChange.RingAction.Contains(RingAction.PlayRung))
            {
                _soundPlayer.PlayNotification(new DialToneURingTone(
                    ExtensionViewModel.RingTone,
                    ExtensionViewModel.RingCadence.Cadence(),
                    (float)ExtensionViewModel.RingToneVolume,
                    C9RefNum,
                    ExtensionViewModel.Priority));
                CdtManager.EventAggregator.GetEvent<DtIncomingCall>().Publish(new DialToneIncomingCallInfo(C9RefNum, ExtensionViewModel.ExtensionNumber, FarendName, FarendNumber, ButtonLabel, ExtensionViewModel.AllowPopup));
            }

            if (stateChange.RingAction.Contains(RingAction.StopRing))
            {
                _soundPlayer.StopNotification(C9RefNum);
            }

            if (stateChange.RingAction.Contains(RingAction.StopRung))
            {
                //ST Activity ended
                _soundPlayer.StopNotification(C9RefNum);
                CdtManager.EventAggregator.GetEvent<DialToneCloseBalloon>().Publish(C9RefNum);
            }

            // An unparseable status type leaves the code at 0. Only codes that IsErrorCode accepts
            // show the error and write an error history entry.
            if (stateChange.Actions.Contains(CdtTransitionAction.DisplayError))
            {
                int.TryParse(GatewaySession?.Statustype, out var statusCode);
                if (statusCode.IsErrorCode())
                {
                    HandleError(statusCode, GatewaySession?.Statusmsg);
                    _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, stateChange.Actions,
                        ExtensionViewModel.DisplayName, FarendNumber, ExtensionViewModel.ExtensionNumber,
                        true, AppearanceInstanceLabel, true);
                }
            }

            // Stored after RecordingChanged and before the leg-one activity update below, which
            // reads this appearance's own latest socket object.
            LastReceivedSo = socketObject;

            // Returning to Normal from any other state machine clears the conference far-end mute
            // flag.
            if (prevStateMachine != CloudDialToneStateMachine.Normal &&
                StateMachine == CloudDialToneStateMachine.Normal)
            {
                IsFarendMuted = false;
            }
            // A former leg two unmutes its gateway channel when it returns to Normal.
            if (prevStateMachine == CloudDialToneStateMachine.Leg2Supervisor &&
                StateMachine == CloudDialToneStateMachine.Normal)
            {
                GatewayService.MuteChannel(C9RefNum, false);
            }

            // Going offline from any other state sends a Release request through the connection
            // strategy.
            if (!PreviousState.IsOffline && State.IsOffline)
            {
                CdtManager.ButtonStore
                    .OnConnectionStrategyInvoke<CloudDialToneConnection, CdtActionResult>(
                        new CdtActionRequest(this, CloudDialToneInvokeMode.Release, null, InvokeSource.SipState, iRingSplit: false));
            }

            // A call that becomes a leg two saves its own volume in CachedVolume and adopts leg
            // one's volume. ResetVolumeWhenConfEnds restores the saved value when the conference
            // ends.
            if (prevStateMachine == CloudDialToneStateMachine.Normal &&
                StateMachine == CloudDialToneStateMachine.Leg2Supervisor && ConferenceLegOne != null)
            {
                CachedVolume = GetVolume();
                Volume = ((IVolumeControl)ConferenceLegOne).GetVolume();
            }

            if (prevStateMachine == CloudDialToneStateMachine.Normal)
            {
                if (StateMachine == CloudDialToneStateMachine.Leg2Supervisor ||
                    StateMachine == CloudDialToneStateMachine.Leg1Supervisor)
                {
                    // Entering either supervisor state from Normal drops any speed-dial link held
                    // by the earlier normal call.
                    if (_linked)
                    {
                        // If this is a BXI start a supervised conf then unlink the previous normal call on this button
                        UnLink();
                    }
                }
            }

            // Captured before ConferenceLegOne may be cleared below, so the leg-one checks further
            // down can still reach the former leg one.
            var previousAppearance = (CdtExtensionAppearanceModel)ConferenceLegOne;

            if (prevStateMachine == CloudDialToneStateMachine.Leg2Supervisor &&
                StateMachine == CloudDialToneStateMachine.Normal &&
                ConferenceLegOne != null)
            {
                // On a split, this leg is removed from leg one's list and its flags are cleared.
                // currentGwChannel is forced false so the following leg-one block sees the channel
                // as dropped. Leg one's activity record is refreshed and this leg's volume is
                // restored.
                if (SplitConference)
                {
                    ConferenceLegOne.ConferenceLegTwos.Remove(this);
                    ConferenceLegOne = null;
                    SplitConference = false;
                    currentGwChannel = false;
                    activityRecordService.UpdateCloudDialToneActivityRecord(previousAppearance, new CrAction(Cr.Event, CrEvent.ConfFarEndUpdate,
                        CrUcid.None), soParsingService.GetConfUsers(previousAppearance.LastReceivedSo), previousAppearance.LastReceivedSo.DeviceFailureFlag);

                    ResetVolumeWhenConfEnds(this);
                }
                else
                {
                    // Without a split, the legs are detached only when every leg two is back in
                    // Normal. For example, with legs A and B, A returning alone changes nothing.
                    // When B returns too, both are detached, their volumes restored and the list
                    // cleared.
                    if (ConferenceLegOne?.ConferenceLegTwos.All(e => e.StateMachine == CloudDialToneStateMachine.Normal) == true)
                    {
                        foreach (var ca in ConferenceLegOne.ConferenceLegTwos)
                        {
                            ca.ConferenceLegOne = null;

                            ResetVolumeWhenConfEnds(ca);
                        }

                        previousAppearance.ConferenceLegTwos.Clear();
                    }
                }
            }

            // When the former leg one was supervising and its gateway channel just dropped, its
            // activity record is refreshed while this leg is still attached. Its last socket
            // object is then parsed again.
            if (previousAppearance?.StateMachine == CloudDialToneStateMachine.Leg1Supervisor &&
                previousGwChannel && !currentGwChannel)
            {
                if (ConferenceLegOne != null)
                {
                    activityRecordService.UpdateCloudDialToneActivityRecord(previousAppearance, new CrAction(Cr.Event, CrEvent.ConfFarEndUpdate, CrUcid.None),
                        soParsingService.GetConfUsers(previousAppearance.LastReceivedSo),
                        previousAppearance.LastReceivedSo?.DeviceFailureFlag ?? DeviceFailureFlag.Normal);
                }

                if (previousAppearance.LastReceivedSo != null)
                {
                    // Perform activityRecordService update if no sso arrives due to barge/bxi
                    soParsingService.ParseSoForItemType(previousAppearance.LastReceivedSo, previousAppearance);
                }
            }

            // The same refresh for this appearance when it is itself the supervising leg one and
            // its channel dropped.
            if (StateMachine == CloudDialToneStateMachine.Leg1Supervisor && previousGwChannel && !currentGwChannel)
            {
                activityRecordService.UpdateCloudDialToneActivityRecord(this, new CrAction(Cr.Event, CrEvent.ConfFarEndUpdate, CrUcid.None),
                    soParsingService.GetConfUsers(LastReceivedSo),
                    LastReceivedSo.DeviceFailureFlag);
            }

            // A history entry is written on every transition, whether or not the state changed.
            _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, stateChange.Actions, ButtonLabel, FarendNumber,
                ExtensionViewModel.ExtensionNumber, false, AppearanceInstanceLabel, false);

            UpdateTargetDevice();

            // The participant list in history is refreshed from the latest active peers.
            _callHistoryService.UpdateCloudDialToneEntryParticipants(C9RefNum, ActivePeersFromSoSession.ToList());
        }

        public void TransitionBoxOnState(CdtStateChange stateChange, SocketObject socketObject)
        {
            // In box-on mode every hold capability and the error flag are forced off, whatever the
            // state change offers.
            StateMachine = (CloudDialToneStateMachine)stateChange.StateMachine;
            ClickHandlerMode = stateChange.ClickAction.Equals(ClickHandlerMode.Inherit)
                ? ClickHandlerMode
                : stateChange.ClickAction;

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
                // An invalid state here is logged with the whole socket object and tears the
                // box-on down through the wrapper.
                _logService.Error("BoxOn: Invalid State " + JsonConvert.SerializeObject(socketObject));
                BoxedOnWrapper.DisconnectBoxOn(InvokeSource.SipState);
            }

            RecordingChanged = HasRecordingFileChanged(socketObject);

            // Device use is read from the incoming state itself, so it is also set when that state
            // was invalid and not applied.
            DeviceInUse = stateChange.State.IsIBusy || stateChange.State.IsAllBusy;

            if (stateChange.Actions.Contains(CdtTransitionAction.AutoDrop))
            {
                // Auto drop in box-on mode releases the box-on connection rather than the normal
                // line connection.
                ButtonStore.OnConnectionStrategyInvoke<CloudDialToneBoxOnConnection, CdtBoxOnConnectionResult>(
                    new CdtBoxOnConnectionRequest(this, CloudDialToneBoxedOnInvokeMode.OnRelease, null, InvokeSource.SipState, iRingSplit: false));
            }

            LastReceivedSo = socketObject;
        }

        public void TransitionUnsupervisedState(CdtStateChange stateChange, SocketObject so,
            string conferenceId, Session meSession, Session conferenceSession,
            Session gatewaySession, List<Session> peersFromSo, IEnumerable<Session> activePeersFromSo)
        {
            // Session fields are set before any state work, so the helpers and setters below see
            // the new sessions. Push-to-talk follows the self session's mic state.
            Me = meSession;
            GatewaySession = gatewaySession;
            ConferenceSession = conferenceSession;
            RecordingFile = so.RecFilename;
            PushToTalk = meSession.IsMicOn();

            var prevStateMachine = StateMachine;

            StateMachine = (CloudDialToneStateMachine)stateChange.StateMachine;
            ClickHandlerMode = stateChange.ClickAction.Equals(ClickHandlerMode.Inherit)
                ? ClickHandlerMode
                : stateChange.ClickAction;

            // Hold capabilities follow the state change directly. Unlike TransitionState, the leg
            // count and the peer box state do not limit them here.
            CanConferenceHold = stateChange.Actions.Contains(CdtTransitionAction.CanConfHold);
            CanTransferHold = stateChange.Actions.Contains(CdtTransitionAction.CanXferHold);
            CanHold = stateChange.Actions.Contains(CdtTransitionAction.CanHold);
            DisplayError = false; // Unsupervised has a populated state

            var userListFull = OnUnsupervisedConferenceCallUsersFull.ToList();

            bool isUpdatedList = false;
            // Once a conference id is known it is kept, so users from the UserInMeeting text stay
            // keyed to the first id even if the socket object reports another one.
            var conferenceIdToUse = !string.IsNullOrEmpty(LastKnownConferenceId)
                ? LastKnownConferenceId
                : conferenceId;

            var currentUsersInMeetingStr = so.Sessions.ConferenceSession()?.UserInMeeting;
            // The user list is rebuilt from scratch only when the UserInMeeting text changes.
            // Otherwise the previous list is kept, and only missing far-end or DORBEDEX users are
            // added.
            if (_lastUserInMeeting != currentUsersInMeetingStr)
            {
                // A changed UserInMeeting text discards the previous list. Entries that Create
                // cannot parse are logged and skipped, and entries the list already contains are
                // not added twice.
                userListFull = new List<UnsupervisedOnCallUserBase>();
                isUpdatedList = true;

                if (!string.IsNullOrEmpty(currentUsersInMeetingStr))
                {
                    foreach (var user in currentUsersInMeetingStr.Split(';'))
                    {
                        var onCallUser = UnsupervisedOnCallUserBase.Create(_logService, user, GatewayService, _cdtManager, meSession, conferenceIdToUse);

                        if (onCallUser == null)
                        {
                            _logService.Error($"Invalid user in Conference Session UserInMeeting field. User - {user}");
                        }
                        else if (!userListFull.Contains(onCallUser))
                        {
                            userListFull.Add(onCallUser);
                        }
                    }
                }
            }
            _lastUserInMeeting = currentUsersInMeetingStr;

            // The far-end user is added from the gateway and conference sessions when the gateway
            // session has no Rinfo and no far-end entry already carries its peer id.
            if (GatewaySession != null && ConferenceSession != null &&
                string.IsNullOrEmpty(GatewaySession.Rinfo) &&
                userListFull.OfType<UnsupervisedOnCallFarendUser>().All(i => i.GatewayPeerId != GatewaySession.Pid))
            {
                var onCallUser = UnsupervisedOnCallUserBase.Create(_logService,
                    UnsupervisedOnCallFarendUser.ReverseEngineerSoData(GatewaySession, ConferenceSession, C9RefNum), GatewayService, _cdtManager, meSession, conferenceId);

                if (onCallUser != null)
                {
                    userListFull.Add(onCallUser);
                    isUpdatedList = true;
                }
            }

            // A peer that has its mic on and hold off, but is missing from the list, is added as a
            // DORBEDEX user.
            foreach (var session in peersFromSo.MicOnHoldOffSessions().Where(s =>
                userListFull.OfType<UnsupervisedOnCallC9User>().All(i => i.Uid != s.Uid.ToString())))
            {
                // Only peers whose uid matches no existing user of type UnsupervisedOnCallC9User
                // are added. A null result from Create is dropped.
                var onCallUser = UnsupervisedOnCallUserBase.Create(_logService,
                    UnsupervisedOnCallC9User.ReverseEngineerSoData(session), GatewayService, _cdtManager, meSession, conferenceId);

                if (onCallUser != null)
                {
                    userListFull.Add(onCallUser);
                    isUpdatedList = true;
                }
            }

            if (isUpdatedList)
            {
                // Assigned only when the list was rebuilt or extended. Users of type
                // UnsupervisedOnCallC9User come first, then entries by DisplayCidNumber
                // descending, then by DisplayName ascending. The new list reference always passes
                // SetProperty, so the filtered view updates too.
                OnUnsupervisedConferenceCallUsersFull = userListFull
                    .OrderByDescending(u => u is UnsupervisedOnCallC9User)
                    .ThenByDescending(u => u.DisplayCidNumber)
                    .ThenBy(u => u.DisplayName)
                    .ToList();
            }

            // Built from the filtered view, so the self entry never appears among the meeting
            // participants.
            var participants = OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallC9User>()
                .Select(ccu => ccu.ToSession()).ToList();

            SetPresence(peersFromSo);
            ActivePeersFromSoSession = activePeersFromSo;
            ActivePeersFromMeeting = participants;

            UpdateWarningToneSession(activePeersFromSo, gatewaySession, IsRecordingOn);

            // The far-end mute flag follows the conference session and is false when there is
            // none.
            IsFarendMuted = so.Sessions.ConferenceSession()?.IsFarendMuteOn() ?? false;

            var oldState = State;

            if (!stateChange.State.Equals(CdtState.Invalid))
            {
                State = stateChange.State;
            }
            else
            {
                _logService.Error("Unsupervised: Invalid State " + JsonConvert.SerializeObject(so));
            }

            // The first unsupervised transition drops any speed-dial link, records the conference
            // id, registers this appearance with the conference manager and starts the
            // unsupervised conference through the connection strategy.
            if (prevStateMachine != CloudDialToneStateMachine.Unsupervised)
            {
                if (_linked)
                {
                    UnLink();
                }

                LastKnownConferenceId = conferenceId;
                _unsupervisedConferenceManager.AddOrCreate(conferenceId, this);

                // Start the unsupervised conference
                ButtonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(
                    new CdtUnsupervisedConferenceActionRequest(this, CloudDialToneInvokeMode.UnsupervisedConferenceStart, null, InvokeSource.SipState, null));

                // The oldState is offline when this appearance transitions into an unsupervised state.
                if (oldState.IsOffline)
                {
                    // Therefore this is an incoming conf start, start the CDT hist for the conf start event prior to we get the so that will allowed to add the data

                    if (!State.IsOffline || !State.IsIdle) 
                    {
                        // For an incoming start, the history start entry is written before a
                        // socket object arrives that could carry the call data.
                        _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, new[] { CdtTransitionAction.HsStart }, ButtonLabel, FarendNumber,
                        ExtensionViewModel.ExtensionNumber, false, AppearanceInstanceLabel, false);
                    }
                }
            }

            // Runs whenever the new state machine is not Unsupervised. It removes this appearance
            // from the conference, writes a history stop and resets the user list, id and far-end
            // mute so the appearance can join another conference.
            if (StateMachine != CloudDialToneStateMachine.Unsupervised)
            {
                // Conference has been ended - remove the cache entry for this conference
                _unsupervisedConferenceManager.RemoveOrDelete(LastKnownConferenceId, this);

                _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, new[] { CdtTransitionAction.HsStop }, ButtonLabel, FarendNumber,
                    ExtensionViewModel.ExtensionNumber, false, AppearanceInstanceLabel, false);

                // Reset the model to default + null conference ID so that it can be reused again
                OnUnsupervisedConferenceCallUsersFull = new List<UnsupervisedOnCallUserBase>();
                LastKnownConferenceId = null;
                IsFarendMuted = false;
            }

            // Determining target device
            // Keep mode for hold states as default - For AllBusy it may not have been set from service
            if (State.IsAllBusy || State.IsIConferenceHold ||
                State.IsIHold && ShouldRememberDevice)
            {
                // The && binds tighter than ||, so AllBusy and conference hold always take the
                // device from the self session, while I-hold does so only with
                // ShouldRememberDevice set. Only "mic", "lhs" and "rhs" map to a device; any other
                // value keeps the current one.
                switch (Me?.Dev)
                {
                    case "mic": AudioDeviceType = AudioDeviceTarget.Microphone; break;
                    case "lhs": AudioDeviceType = AudioDeviceTarget.Lhs; break;
                    case "rhs": AudioDeviceType = AudioDeviceTarget.Rhs; break;
                }
            }
            else
            {
                // An active call otherwise falls back to the default device for unsupervised
                // calls. Idle and offline clear the device to SpeakerNone.
                if (!State.IsIdle && !State.IsOffline)
                {
                    // Need to relook this - GatewayService.DevInfo cannot be used for GW switch hook/off hook
                    AudioDeviceType = AudioDeviceManager.GetDefaultDevice(CallType.Unsupervised);
                }
                else
                {
                    AudioDeviceType = AudioDeviceTarget.SpeakerNone;
                }
            }

            // Barging into a conference that already has connected participants is logged as a KPI
            // with the conference id.
            if (oldState.IsUBusy && State.IsAllBusy && participants.Any())
            {
                _logService.Kpi("Barged in to Conference " + LastKnownConferenceId);
            }

            if (_userPreferenceCacheService.General.EnableEntranceTone)
            {
                var bargeVolume = (float)Math.Pow(10, -1.2f);
                
                // Scenario: Barge in 
                // Entrance sound needs to be played when joining an unsupervised conference
                // that has at least one connected party.
                if (oldState.IsUBusy && State.IsAllBusy && participants.Any())                
                {
                    // The enter tone plays only when the user barges from UBusy into a conference
                    // with at least one other connected participant.
                    _cdtManager.PlayTone(this, "barge_enter_tone.wav", bargeVolume);
                }

                // Teardown Trader A -> Barge into B -> Trader C barge in -> Trader A tears down -> exit sound should not be played.
                // Case: Teardown Trader A -> Barge into B -> Trader C barge in -> Trader A moved to All Hold -> Trader A tears down -> exit sound should not be played.
                // Case: Teardown Trader A -> Barge into B -> Trader C barge in -> Trader C moved to All Hold -> Trader A tears down -> exit sound should not be played.
                var isLastBarge = CdtManager.Extensions.SelectMany(x => x.Appearances).Any(a =>
                    a.LastKnownConferenceId == LastKnownConferenceId && ((IIdSpecific)a).C9RefNum != C9RefNum &&
                    (((ICdtStateHolder)a).State.IsIConferenceHold));

                // The exit tone is skipped when any other appearance, across all extensions in the
                // same conference, sits in conference hold.
                if (oldState.IsAllBusy && State.IsUBusy && participants.Any() && !isLastBarge)
                {
                    _cdtManager.PlayTone(this, "barge_exit_tone.wav", bargeVolume);
                }
            }

            // Auto drop releases the unsupervised connection. Auto drop of a conference hold
            // re-invokes it in Specific mode on the current device.
            if (stateChange.Actions.Contains(CdtTransitionAction.AutoDrop))
            {
                ButtonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(
                    new CdtUnsupervisedConferenceActionRequest(this, CloudDialToneInvokeMode.Release, null, InvokeSource.SipState, null));
            }

            if (stateChange.Actions.Contains(CdtTransitionAction.AutoDropConfHold))
            {
                ButtonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(
                    new CdtUnsupervisedConferenceActionRequest(this, CloudDialToneInvokeMode.Specific, AudioDeviceType, InvokeSource.SipState, null));
            }

            _callHistoryService.UpdateCloudDialToneEntryParticipants(C9RefNum, ActivePeersFromSoSession.ToList());

            // Stored last, so every check above that reads LastReceivedSo still sees the previous
            // socket object.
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
                if (SetProperty(ref _joinedUnsupervisedViaOther, value))
                {
                    UpdateCloudHub();
                }
            }
        }

        public void UpdateJoinedUnsupervisedViaOther(bool joinedViaOther, bool forceUpdate)
        {
            // Runs on the gateway queue. The | evaluates both operands, and the update applies
            // when in Unsupervised or forced, but only if the value actually changes. Joining
            // through another appearance removes this one from the float. Otherwise float
            // membership is recomputed from the state.
            GatewayService.RunOnGatewayQueue(gateway =>
            {
                if (((StateMachine == CloudDialToneStateMachine.Unsupervised) | forceUpdate) && JoinedUnsupervisedViaOther != joinedViaOther)
                {
                    JoinedUnsupervisedViaOther = joinedViaOther;

                    if (AllowFloat)
                    {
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
        /// Writes history and participants for box-on transitions, which do not pass through
        /// TransitionState's own history update.
        /// </summary>
        public void UpdateBoxOnHistory(CdtTransitionAction[] actions)
        {
            // Persists history even during Box-On
            _callHistoryService.UpdateCloudDialToneHistory(C9RefNum, actions, ButtonLabel,
                FarendNumber, ExtensionViewModel.ExtensionNumber, false, AppearanceInstanceLabel, false);

            _callHistoryService.UpdateCloudDialToneEntryParticipants(C9RefNum, ActivePeersFromSoSession.ToList());
        }

        private void ResetVolumeWhenConfEnds(ICdtExtensionAppearanceModel leg2)
        {
            // Reset to original volume
            if (leg2.CachedVolume != null)
            {
                // The cached volume is clamped to 0 through 30. For example, a cached 40 restores
                // 30. If the volume already matches, the setter would do nothing, so the value is
                // sent straight to the gateway channel. The cache is then cleared.
                var desiredVolume = Math.Max(0, Math.Min(HoldRecallToneDelay, leg2.CachedVolume.Value));

                // Change total volume change wont trigger change in HW volume  
                if (leg2.GetVolume() != desiredVolume)
                {
                    leg2.SetVolume(desiredVolume);
                }
                else // SPARK - we need to send gw in case the hw console volume changed
                {
                    GatewayService.DirectSetChannelVolume(leg2.C9RefNum, leg2.GetVolume());
                }
                leg2.CachedVolume = null;
            }
        }

        private void SetPresence(IEnumerable<Session> peers)
        {
            // The peers sequence is read later, on the dispatcher, when the queued action runs.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                Participants.Clear();
                Participants.AddRange(peers);
            }));
        }

        private async void OnMouseRightClickAction()
        {
            // Async void adapters let parameterless commands run the awaitable right-click
            // handler.
            await OnMouseRightClick();
        }

        private async void OnMouseRightClickCallWellAction()
        {
            await OnMouseRightClick(true);
        }

        private async Task OnMouseRightClick(bool callWell = false)
        {
            // Raising these two notifications refreshes the context menu's privacy and recording
            // items before it shows.
            RaisePropertyChanged(nameof(Privacy));
            RaisePropertyChanged(nameof(RecordingOnDemand));

            if (PaginationFloatManager.IsOnFavorites(this))
            {
                _logService.Kpi("Right Click Favorite used");
            }
            else if (callWell)
            {
                _logService.Kpi("Right Click Call Well used");
            }
            else
            {
                _logService.Kpi("Right Click Button used");
            }

            // Subscribed users are fetched first and active participants rebuilt after, so both
            // lists are current when the menu opens.
            await SetButtonUsers();

            // this should only show active participants
            SetActiveParticipants();
        }

        public ICommand SetCdtDivertTargetCommand { get; }

        private async Task SetCdtDivertTarget(ICdtExtensionViewModel extVm)
        {
            // If DivertStatus is false, right click menu shows activate divert menu item, a click on it will set the divertTarget to ""
            // In this case, SaveExtensionDivertTarget and DivertExtension are called with empty string. Otherwise it will display extension Target Number
            if (extVm.DivertStatus)
            {
                // The target is saved before the divert request for the extension id is sent, and
                // only when DivertStatus is true.
                await CdtManager.SaveCdtDivertTarget(extVm);
                await CdtManager.DivertExtension(extVm.ExtensionId);
                _logService.Kpi("Divert Target changed from Trader");
            }
        }

        // To set active participants to show whose has still active connection to the conference
        // When they ends calls, their usernames are removed from that list.All connected parties'MicOn: on, and Hld: off
        // If one user declines, after he/she joins call, his/her username is removed. ONLY connected CDT users should be displayed
        public void SetActiveParticipants()
        {
            // Cleared first, so invalid, offline and idle states leave the list empty.
            ActiveParticipants.Clear();

            if (State.IsInvalid || State.IsOffline || State.IsIdle)
            {
                return;
            }

            if (StateMachine != CloudDialToneStateMachine.Unsupervised)
            {
                foreach (var btnInfo in ActivePeersFromSoSession)
                {
                    // A peer counts only if it is in Participants and the latest socket object has
                    // a session with the same Unamef whose mic is on and whose Hold does not
                    // contain "on". A missing Hold value counts as not on hold.
                    var bargedInUser = LastReceivedSo.Sessions.Any(u => (u.Hold?.Contains("on")).GetValueOrDefault() == false && u.IsMicOn() && u.Unamef == btnInfo.Unamef); //Hold = "on" : bargedin user
                    if (Participants.Any(p => p.Unamef == btnInfo.Unamef) && bargedInUser)
                    {
                        var user = new ButtonUser(btnInfo.FirstName + " " + btnInfo.Uname);
                        ActiveParticipants.Add(user);
                    }
                }
            }
            else
            {
                // In unsupervised mode the display names of users of type UnsupervisedOnCallC9User
                // are listed, without the mic or hold checks.
                ActiveParticipants.AddRange(OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallC9User>()
                    .Select(u => new ButtonUser(u.DisplayName)));
            }
        }

        public async Task SetButtonUsers()
        {
            var parameters = new Dictionary<string, string>
            {
                {"cmd", "lineAppearanceSubscribedUser"},
                {"action", "cdt"},
                {"c9RefNum", C9RefNum}
            };

            // Requests the users subscribed to this appearance. On a failed status the existing
            // ButtonUsers list is left untouched.
            var response = await _protobufService.GetAsync<AppearanceSubscribedUserList>(
                parameters,
                "Error on Deserializing result from Appearance Subscriber USer List Rest Call");
            if (response.IsSuccessStatusCode)
            {
                ButtonUsers.Clear();
                // Only the first data entry is read, and only subscribed users whose name matches
                // a current participant's Unamef are listed.
                foreach (var btnInfo in response.Data.First().SubscribedUsers)
                {
                    if (Participants.Any(p => p.Unamef == btnInfo.UserName))
                    {
                        var user = new ButtonUser(btnInfo.FirstName + " " + btnInfo.LastName);
                        ButtonUsers.Add(user);
                    }
                }
            }
        }

        /// <summary>
        /// Entering any hold state from a non-hold state stamps the start time. Leaving hold resets
        /// it to the default DateTime. For example, AllBusy to IHold stamps it, IHold to AllHold
        /// keeps it, and AllHold to AllBusy resets it.
        /// </summary>
        private void TryHoldTimer(CdtState preState, CdtState curState)
        {
            if (!preState.IsAllHold && !preState.IsIHold &&
                !preState.IsAllHeld
            )
            {
                if (curState.IsAllHold || curState.IsIHold || curState.IsAllHeld)
                {
                    CallHoldStartTime = DateTime.Now;
                    return;
                }
            }

            if (!curState.IsAllHold && !curState.IsIHold &&
                !curState.IsAllHeld)
            {
                CallHoldStartTime = new DateTime();
            }
        }

        /// <summary>
        /// The duration clock restarts when AllBusy is reached from ringing, UBusy, AllHeld or
        /// transfer hold. It resets only outside busy and the I-hold, all-hold, conference-hold and
        /// transfer-hold states. For example, IHold to AllBusy neither restarts nor resets, so the
        /// duration keeps running across the hold.
        /// </summary>
        private void TryDurationTimer(CdtState preState, CdtState curState)
        {
            if (preState.IsIRing || preState.IsGRing ||
                preState.IsURing || preState.IsUBusy ||
                preState.IsAllHeld || preState.IsITransferHold)
            {
                if (curState.IsAllBusy)
                {
                    CallDurationStartTime = DateTime.Now;
                    return;
                }
            }

            if (!curState.IsAllBusy && !curState.IsAllHold && !curState.IsIHold &&
                !curState.IsIConferenceHold && !curState.IsITransferHold)
            {
                CallDurationStartTime = new DateTime();
            }
        }

        /// <summary>
        /// While no recall is active, entering hold starts a repeating tone loop if recall is
        /// enabled for that kind of hold. The first delay is 30 seconds for I-hold or all-hold and
        /// 60 for AllHeld, then 30 for each repeat. Leaving hold cancels the loop. Once a recall is
        /// active, moving between hold states keeps it running, and leaving hold cancels it and
        /// clears IsHoldRecall.
        /// </summary>
        private void TryHoldRecall(CdtState preState, CdtState curState)
        {
            if (!IsHoldRecall)
            {
                if (!preState.IsAllHold && !preState.IsIHold &&
                    !preState.IsAllHeld)
                {
                    if (curState.IsAllHold || curState.IsIHold || curState.IsAllHeld)
                    {
                        if (ExtensionViewModel == null ||
                            ((curState.IsIHold || curState.IsAllHold) && !ExtensionViewModel.IHoldRecallEnabled) ||
                            (curState.IsAllHeld && !ExtensionViewModel.UHoldRecallEnabled))
                        {
                            // No ExtensionViewModel, or recall disabled for that kind of hold,
                            // means no loop is started.
                            return;
                        }

                        var delayTimeSpan = curState.IsIHold || curState.IsAllHold ? TimeSpan.FromSeconds(HoldRecallToneDelay) : TimeSpan.FromSeconds(HoldRecallAllHeldToneDelay);

                        _holdRecallTokenSource?.Cancel();
                        _holdRecallTokenSource?.Dispose();
                        _holdRecallTokenSource = new CancellationTokenSource();
                        // The loop keeps its own source, so a later replacement of the field does
                        // not change which cancellation this loop watches.
                        var tokenSource = _holdRecallTokenSource;
                        _taskFactory.StartNew(async () =>
                        {
                            while (true)
                            {
                                try
                                {
                                    // Cancelling the source ends a pending delay with
                                    // TaskCanceledException, which the catch turns into a loop
                                    // exit.
                                    await _taskFactory.Delay(delayTimeSpan, tokenSource.Token);

                                    // Only the first wait uses the AllHeld delay. Every later wait
                                    // uses the I-hold delay.
                                    delayTimeSpan = TimeSpan.FromSeconds(HoldRecallToneDelay);

                                    _dispatcherProvider.Dispatcher.Invoke(() =>
                                    {
                                        // Checked again on the dispatcher, because the source can
                                        // be cancelled after the delay completes but before this
                                        // callback runs.
                                        if (tokenSource.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        if (!IsHoldRecall)
                                        {
                                            IsHoldRecall = true;
                                        }

                                        // A double-cadence recall tone plays on every pass while
                                        // the hold lasts.
                                        _soundPlayer.QuickPlay("HoldRecallTone", RingCadence.Double);
                                    });
                                }
                                catch (TaskCanceledException)
                                {
                                    return;
                                }
                            }
                        });
                        return;
                    }
                }

                if ((preState.IsAllHold || preState.IsIHold ||
                    preState.IsAllHeld) && !curState.IsAllHold &&
                    !curState.IsIHold && !curState.IsAllHeld)
                {
                    CallHoldStartTime = new DateTime();
                    // The state can move from hold straight to a non-hold state without the recall
                    // flag having been set. That path cancels the loop here and also clears the
                    // hold start time.
                    _holdRecallTokenSource?.Cancel();
                }
            }
            else if (!curState.IsAllHold && !curState.IsIHold &&
                    !curState.IsAllHeld)
            {
                _holdRecallTokenSource?.Cancel();
                if (IsHoldRecall)
                {
                    IsHoldRecall = false;
                }
            }
        }

        private void TryResetRecordingOnDemand(CdtState previousState, CdtState currentState)
        {
            // When recording on demand is enabled and a call ends in idle or offline, both
            // recording flags go back to the button defaults.
            if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(this) && !previousState.IsOffline &&
                !previousState.IsIdle)
            {
                if (currentState.IsOffline || currentState.IsIdle)
                {
                    RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
                    IsRecordingOn = InitiallyRecorded;
                }
            }
        }

        private void PlayRingbackTone()
        {
            // An unknown device name is only logged as a warning, and ringback still plays on the
            // chosen device.
            var audioDeviceName = AudioDeviceManager.GetDeviceName(AudioDeviceType);
            if (!_ringbackTonePlayer.AudioDeviceNames.Contains(audioDeviceName))
            {
                _logService.Warn($"{audioDeviceName} can not be found in ring back tone player list.");
            }
            // The ringback volume comes from the extension's Volume setting, not from this
            // appearance's channel volume.
            _soundPlayer.PlayRingBack(AudioDeviceType, new RingBackTone(
                    RingBackTone,
                    RingCadence.Single,
                    (float)ExtensionViewModel.Volume,
                    C9RefNum,
                    AudioDeviceType));
        }

        public int InstanceId
        {
            get => _instanceId;
            set => SetProperty(ref _instanceId, value);
        }

        public bool IsPrimary
        {
            get => _isPrimary;
            private set => SetProperty(ref _isPrimary, value);
        }

        public bool DeviceToggling { get; set; }

        public string RecordingFile { get; set; }
        public string PostDial { get; set; }

        public override AudioDeviceTarget AudioDeviceType
        {
            get => _audioDeviceType;
            set
            {
                if (SetProperty(ref _audioDeviceType, value))
                {
                    UpdateCloudHub();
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
            // The saved volume (20 if none) is loaded while _gatewayInitialized is still false, so
            // it is not written straight back. The channel is then subscribed with this volume,
            // privacy and the initial recording flag.
            Volume = GetVolumeFromSettings();
            GatewayService.SubscribeToChannel(C9RefNum, Volume, false, Privacy, false, InitiallyRecorded);
            _gatewayInitialized = true;
        }

        public ICommand ShowAdvancedSettingsCommand { get; }

        public ICommand TogglePrivacyCommand { get; }

        public ICommand BargeAndBoxOnCommand { get; }

        public BoxOnInfo BoxOnInfo { get; set; }

        /// <summary>
        /// Box-on defers to the wrapper and a link defers to the speed dial. An unsupervised
        /// appearance joined through another one stays out of activities. Otherwise membership is
        /// recomputed, and the float manager is told only when it changed and floating is allowed.
        /// </summary>
        public override void TryUpdateActivitiesList()
        {
            if (StateMachine == CloudDialToneStateMachine.BoxOn)
            {
                BoxedOnWrapper?.TryUpdateActivitiesList();
            }
            else if (_linked)
            {
                (SpeedDial as ICdtDialPadItem)?.TryUpdateActivitiesList();
            }
            else if (StateMachine == CloudDialToneStateMachine.Unsupervised) 
            {
                if (!JoinedUnsupervisedViaOther)
                {
                    var previousCanAddIntoActivity = CanAddIntoActivity;
                    var nextCanAddIntoActivity = State.IsInActivities(AllowRemoteActiveFloat);
                    CanAddIntoActivity = nextCanAddIntoActivity;
                    if (AllowFloat && previousCanAddIntoActivity != nextCanAddIntoActivity)
                    {
                        PaginationFloatManager.SetItem(this, nextCanAddIntoActivity);
                    }
                }
            }
            else
            {
                var previousCanAddIntoActivity = CanAddIntoActivity;
                var nextCanAddIntoActivity = State.IsInActivities(AllowRemoteActiveFloat);
                CanAddIntoActivity = nextCanAddIntoActivity;
                if (AllowFloat && previousCanAddIntoActivity != nextCanAddIntoActivity)
                {
                    PaginationFloatManager.SetItem(this, nextCanAddIntoActivity);
                }
            }
        }

        private void TryUpdateIsReady(CdtState oldState, CdtState newState)
        {
            // Notifies the button store only on the change from not ready to ready. Staying ready
            // or becoming not ready sends nothing.
            var oldIsReady = oldState.IsCallWellReady();
            var nextIsReady = newState.IsCallWellReady();
            if (oldIsReady != nextIsReady && nextIsReady)
            {
                ButtonStore.NotifyCallWellReady(this);
            }
        }

        private bool TrySetFarendInformation()
        {
            // Idle and offline reset every far-end field to the extension number. They return
            // false so this path alone causes no hub push.
            if (State.IsOffline || State.IsIdle)
            {
                FarendNumber = LegFarendNumber = null;
                FarendName = LegFarendName = null;
                ButtonContentString = ExtensionViewModel.ExtensionNumber;
                CallWellAppearanceInstanceLabel = ExtensionViewModel.ExtensionNumber;
                return false;
            }

            var farEndNumber = GetFarEndNumber();

            var userInformation = FarEndUserInformation ?? new CdtFarEndUserInformation();

            if (!State.IsIdle && !State.IsOffline)
            {
                // A call that starts from idle or offline clears the previous connected number
                // before the new one is applied.
                if ((PreviousState?.IsIdle ?? false) || (PreviousState?.IsOffline ?? false))
                {
                    userInformation.ConnectedNumber = string.Empty;
                }
            }

            if (!string.IsNullOrEmpty(farEndNumber))
            {
                userInformation.ConnectedNumber = farEndNumber;
            }

            LegFarendNumber = farEndNumber;
            // The contact name lookup gets the current and the previous gateway session names as
            // fallbacks.
            var name = CdtManager.GetContactNameByNumber(farEndNumber, GatewaySession?.Cname, _previousGatewaySession?.Cname);
            var displayName = SpeedDial != null ? SpeedDial.ButtonLabel :  name;

            // The channel counts as active only when Ch is "active". Otherwise the leg name shows
            // "Disconnected".
            IsGatewayActive = GatewaySession?.Ch == "active";
            LegFarendName = IsGatewayActive ? name : "Disconnected";
            userInformation.ContactName = displayName.FarendArContactName(farEndNumber);

            var contentString = displayName.ButtonContentString(farEndNumber, ExtensionViewModel.ExtensionNumber,
                IsPeerPrivate && State.IsPeerState());

            // A leg-one supervisor shows "multi" if any leg two belongs to a different extension,
            // and otherwise its bare extension number. Every other state machine shows the
            // extension-and-instance label, for example "4021x2".
            var instanceLabel = StateMachine != CloudDialToneStateMachine.Leg1Supervisor ?
                $@"{ExtensionViewModel.ExtensionNumber}x{InstanceId}" :
                ConferenceLegTwos.Any(x => x.ExtensionViewModel.ExtensionNumber != ExtensionViewModel.ExtensionNumber) ?
                    "multi" :
                    ExtensionViewModel.ExtensionNumber;

            // In any conference state machine the button shows "Conference" with no far-end
            // number, and N/A details while the gateway channel is not active.
            if (StateMachine == CloudDialToneStateMachine.Leg1Supervisor ||
                StateMachine == CloudDialToneStateMachine.Leg2Supervisor ||
                StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                if (!_isGatewayActive)
                {
                    userInformation.ConnectedNumber = "N/A";
                    userInformation.ContactName = "N/A";
                }
                displayName = contentString = "Conference";
                farEndNumber = string.Empty;
            }

            FarEndUserInformation = userInformation;

            // Compared against the current values before they are overwritten, so the result
            // reports whether any visible text changed.
            var changed = contentString != ButtonContentString
                            || farEndNumber != FarendNumber
                            || FarendName != displayName
                            || instanceLabel != CallWellAppearanceInstanceLabel;

            ButtonContentString = contentString;
            FarendNumber = farEndNumber;
            CallWellAppearanceInstanceLabel = instanceLabel;
            FarendName = displayName;

            return changed;
        }

        private string GetFarEndNumber()
        {
            // Prefers the caller id and falls back to the dialed number when the caller id is
            // empty.
            var farEndNumber = string.IsNullOrEmpty(GatewaySession?.CId)
                ? GatewaySession?.DialedNumber
                : GatewaySession?.CId;

            // The pre-connected number replaces it only in the initiated state and only when the
            // previous state was idle, i.e. on the first step of an outgoing call.
            if (!String.IsNullOrEmpty(_preConnectedFarendNumber) && State.IsInitiated)
            {
                // getting farend number from gmc from the postdial if preConnectedFarEndNumber is available.

                if (PreviousState?.IsIdle ?? false)
                {
                    farEndNumber = _preConnectedFarendNumber;
                }
            }

            return farEndNumber;
        }

        public void HandleError(int statusCode, string message)
        {
            // Shows the mapped error message through the manager and also a generic retry banner.
            CdtManager.DisplayError(statusCode.ToDisplayMessage(message));
            _cloudHubService.ShowBanner("Call failed. Unable to establish call, please retry.", NotificationLevel.Warning, true);
        }

        public void UpdateActivitiesOnFloat()
        {
            // Recomputes float membership from scratch and always pushes it. Linked appearances
            // and those joined through another appearance are kept out.
            var canAddIntoActivity = AllowFloat && !_linked && State.IsInActivities(AllowRemoteActiveFloat) && !JoinedUnsupervisedViaOther;
            PaginationFloatManager.SetItem(this, canAddIntoActivity);
        }

        public void UnSubscribe()
        {
            // The channel is unsubscribed and an offline status is sent to the remote controller
            // before the local state is cleared.
            GatewayService.UnsubscribeFromChannel(C9RefNum);

            _cdtRemoteStatusUploader.SendStatusUpdate(_remoteControllerManager, this, CdtExtensions.CdtStateToCdtCtiState(State, StateMachine), CdtState.Offline, true);

            _gatewayInitialized = false;
            _soundPlayer.StopNotification(C9RefNum);
            _soundPlayer.StopRingBack(C9RefNum);

            // The hold-recall loop and the transfer-hold timer are cancelled before State becomes
            // Offline, so the setter's helpers do not act on timers that are being torn down.
            _holdRecallTokenSource?.Cancel();
            _holdRecallTokenSource?.Dispose();
            _holdRecallTokenSource = null;
            StopTransferHoldTimer(false);
            _holdCancelTokenSource?.Dispose();

            State = CdtState.Offline;
            ClickHandlerMode = ClickHandlerMode.Disabled;
        }

        public bool CanSendRemoteStatus()
        {
            // Remote status is offered only during an active call. GetRemoteStatus returns null in
            // the same idle and offline cases.
            return !State.IsOffline && !State.IsIdle;
        }

        public CallStatus GetRemoteStatus()
        {
            if (State.IsOffline || State.IsIdle)
            {
                return null;
            }
            return _cdtRemoteStatusUploader.GenerateStatusUpdate(C9RefNum);
        }

        public void ApplySettings(CdtLineAppearanceSettings settings)
        {
            // Label and float changes go through the extension's update methods. The remaining
            // settings are assigned directly and one hub refresh follows.
            if (settings.Label != ButtonLabel)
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

            var priority = ExtensionViewModel.Priority;

            ExtensionViewModel.RingTone = settings.SelectedRingTone;
            ExtensionViewModel.RingCadence = settings.SelectedRingCadence;
            ExtensionViewModel.Priority = settings.Priority;
            ExtensionViewModel.IHoldRecallEnabled = settings.IHoldRecall;
            ExtensionViewModel.UHoldRecallEnabled = settings.UHoldRecall;
            ExtensionViewModel.RingToneVolume = settings.RingToneVolume;
            ExtensionViewModel.AllowPopup = settings.PopUp;
            UpdateCloudHub();

            // Priority is shown on every appearance of the extension, so a priority change also
            // refreshes each sibling appearance.
            if (priority != ExtensionViewModel.Priority)
            {
                foreach (var appearance in ExtensionViewModel.Appearances.OfType<CdtExtensionAppearanceModel>())
                {
                    if (appearance != this)
                    {
                        appearance.UpdateCloudHub();
                    }
                }
            }
        }
        #region TransferHold
        /// <summary>
        /// Any earlier timer is cancelled and replaced. The token is passed as the continuation's
        /// state, so the continuation runs whether the delay completes or is cancelled, and checks
        /// the token itself. For example, with the default of 15, a call still on transfer hold
        /// after 15 seconds is resumed.
        /// </summary>
        public void StartTransferHoldTimer(int transferHoldTimeSpan)
        {
            _holdCancelTokenSource?.Cancel();
            _holdCancelTokenSource?.Dispose();
            _holdCancelTokenSource = new CancellationTokenSource();
            try
            {
                _taskFactory.Delay(TimeSpan.FromSeconds(transferHoldTimeSpan), _holdCancelTokenSource.Token)
                    .ContinueWith((task, cancellationToken) =>
                    {
                        var localToken = (CancellationToken)cancellationToken;
                        // The check and the Resume request run on the gateway queue, so the state
                        // is read in order with other gateway work.
                        GatewayService.RunOnGatewayQueue(_ =>
                        {
                            // This should run on the Queue
                            if (!localToken.IsCancellationRequested && State.IsITransferHold)
                            {
                                _logService.Kpi("Transfer Hold Timed Out");
                                CdtManager.ButtonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtActionResult>(
                                    new CdtActionRequest(this, CloudDialToneInvokeMode.Resume, null, InvokeSource.SipState, iRingSplit: false));
                            }
                        });
                    }, _holdCancelTokenSource.Token);
            }
            catch
            {
                // ignored
            }
        }

        public void StopTransferHoldTimer(bool runOnGatewayThread)
        {
            // The true case runs the cancellation on the gateway queue, in order with other queued
            // gateway work. The false case cancels at once on the caller's thread.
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

        #endregion TransferHold

        private void UpdateTargetDevice()
        {
            // Only a device that is not in use is re-targeted. A resumable state keeps its device
            // when ShouldRememberDevice is set, and every other case picks the target device for
            // unsupervised calls.
            if (!DeviceInUse)
            {
                if (!State.CanResume() || !ShouldRememberDevice)
                {
                    AudioDeviceType = AudioDeviceManager.GetTargetDevice(CallType.Unsupervised);
                }
            }
        }

        [ExcludeFromCodeCoverage]
        protected override void Dispose(bool disposing)
        {
            // Stops this button's sounds and cancels both timers, as UnSubscribe does, but does
            // not unsubscribe the channel or change State.
            _soundPlayer.StopNotification(C9RefNum);
            _soundPlayer.StopRingBack(C9RefNum);

            _holdRecallTokenSource?.Cancel();
            _holdRecallTokenSource?.Dispose();
            StopTransferHoldTimer(false);
            _holdCancelTokenSource?.Dispose();
        }

        #region CloudHub
        public IConnectionState ToCdtConnectionState(ICdtManager cdtManager)
        {
            var ccs = new CallConnectionState();

            // With no call well selected, an idle or offline flag is set from registration. A
            // state flag may then also be set, so both can be true together.
            if (_cloudHubService.Storage.SelectedCallWell == CallWellType.None)
            {
                if (cdtManager.IsRegistered)
                {
                    ccs.IsConnectionStateIdle = true;
                }
                else
                {
                    ccs.IsConnectionStateOffline = true;
                }
            }

            // At most one state flag is set, checked in this order: any ringing, then any hold,
            // then UBusy, then AllBusy.
            if (State.IsPreRing || State.IsIRing || State.IsGRing || State.IsURing)
            {
                ccs.IsConnectionStateRing = true;
            }
            else if (State.IsAllHeld || State.IsAllHold || State.IsIHold)
            {
                ccs.IsConnectionStateIHold = true;
            }
            else if (State.IsUBusy)
            {
                ccs.IsConnectionStateUBusy = true;
            }
            else if (State.IsAllBusy)
            {
                ccs.IsConnectionStateAllBusy = true;
            }

            return ccs;
        }

        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            // Returns false on every path. A boxed-on appearance ignores presses, and otherwise
            // only key-down invokes.
            if (BoxedOnWrapper != null)
            {
                return false;
            }

            if (isKeyDown)
            {
                Invoke(CloudDialToneInvokeMode.Standard, audioDeviceTarget, hardwareType);
            }

            return false;
        }
        #endregion CloudHub

        #region RecordingChanges
        public bool RecordingOnDemandEnabled => RecordingOnDemandService.RecordingOnDemandEnabledForButton(this);

        public bool RecordingOnDemand
        {
            get => _recordingOnDemand;
            set => SetProperty(ref _recordingOnDemand, value);
        }

        /// <summary>
        /// Raises no change notification and acts on every assignment, even of the same value.
        /// Outside box-on mode, recording is updated while busy or in a hold state that can be
        /// resumed.
        /// </summary>
        public bool IsRecordingOn
        {
            get => _isRecordingOn;
            set
            {
                _isRecordingOn = value;

                if (StateMachine != CloudDialToneStateMachine.BoxOn)
                {
                    // Update Recording Here only for Connected and Not in BoxOn
                    // Update for Resume - (IHold, AllHold, TransferConfHold) for Resume
                    if (State.IsAllBusy || State.IsIHold || State.IsAllHold || State.IsTransferConferenceHold())
                    {
                        _cdtManager.UpdateRecording(this);
                    }
                }
            }
        }
        #endregion
    
        #region Manual Recording
        public bool CanToggleRecordingOnDemand()
        {
            // Needs both recording on demand enabled for this button and a state that allows
            // toggling.
            return RecordingOnDemandService.RecordingOnDemandEnabledForButton(this) &&

                   State.CanToggleRecordingOnDemand();
        }

        public void ToggleRecording(ToggleRecordingFrom? source, bool fromCloudHub)
        {
            if (CanToggleRecordingOnDemand())
            {
                // The inverse of the current flag is the requested value. For example, off becomes
                // on, and the KPI log names the source or "unknown".
                var recordingOnDemand = !RecordingOnDemand;

                _logService.Kpi($"Recording Toggle {(recordingOnDemand ? "on" : "off")} for CDT used from {(source != null ? Enum.GetName(typeof(ToggleRecordingFrom), source) : "unknown")}");

                // With push-to-talk the flag is set locally and sent to the gateway channel
                // directly. Otherwise the line appearance is invoked and carries the requested
                // flag.
                if (PushToTalk)
                {
                    SetRecordingOnDemand(recordingOnDemand);
                    GatewayService.EnableRecordingForChannel(C9RefNum, RecordingOnDemand);
                }
                else
                {
                    CdtManager.InvokeLineAppearance(this, fromCloudHub ? InvokeSource.CdtCallWell : InvokeSource.CdtButton, CloudDialToneInvokeMode.Standard, null, fromCloudHub, privacyActing: false, recordingOnDemand: recordingOnDemand);
                }
            }
        }

        public void RecordingOnDemandGlobalChanged(bool recordingEnabled)
        {
            // Runs on the gateway queue and applies the global value only in states that allow
            // toggling.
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
            RecordingOnDemand = enabled;
            // The linked speed dial is kept in step and written only when its value differs.
            if (SpeedDial != null && SpeedDial.RecordingOnDemand != RecordingOnDemand)
            {
                SpeedDial.RecordingOnDemand = RecordingOnDemand;
            }
        }
        #endregion
    }
}
