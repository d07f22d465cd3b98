/*
 * Drives a ring-down call button by turning each socket-object update from the gateway into a
 * RingDownState. SoUpdated pulls flags from the sessions and hands them to TransitionState, which
 * asks RingDownStateMachine for the new state and a list of actions. It then carries out those
 * actions: activity and call-history records, ring and ringback tones, button-board and cloud-hub
 * refreshes, and incoming-call events. UI, hardware, diagnostic and recording-toggle presses all
 * go through Invoke, which passes a RingDownConnectionRequest to ButtonStore and connects or
 * switches device in its ExecuteResult callback. Fields such as _canClickButton, _isRecordingOn,
 * _ucId and _previousDeviceTarget are written by the socket-update path and read by Invoke and the
 * activity-record calls, so presses are ignored until an update has enabled clicking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.RingDown.AdvancedSettings;
using C9CallTypes.RingDown.Connection;
using C9CallTypes.RingDown.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Services;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Contracts;
using Prism.Commands;
using Prism.Events;

namespace C9CallTypes.RingDown
{
    /// <summary>
    /// A latching button whose state changes only when the gateway reports sessions; user actions
    /// never set State directly.
    /// </summary>
    public class RingDownViewModel : ButtonViewModel, IRingDownViewModel, IRecordingOnDemandAware, IDiagnosticProcessorButtonPressAware, IPriorizable, IHardwareButtonPressAware
    {
        /// <summary>
        /// Also the value restored by MaxAttributeVolume, so "max" here means 50 rather than 100.
        /// </summary>
        public const float RingtoneVolumeDefault = 50.0f;
        /// <summary>
        /// The strings below are compared with Session fields: Active with Ch, HoldOn with Hold,
        /// MicOn with Mic, MuteOn with Mute, SignalOn with Sig and PrivacyOn with Pri.
        /// </summary>
        private const string Active = "active";
        private const string HoldOn = "on";
        private const string MicOn = "on";
        private const string MuteOn = "on";
        private const string SignalOn = "son";
        private const string PrivacyOn = "pon";
        private const string ChannelIdle = "idle";
        private const string Gateway = "GATEWAY";
        private const string RingBackTone = "RingBackTone";
        /// <summary>
        /// Matched as a substring of Session.Pid to pick out conference sessions.
        /// </summary>
        private const string C9_CONF = "c9conf";

        private readonly IEventAggregator _eventAggregator;
        private readonly IAudioPlayer _ringbackTonePlayer;
        private readonly IWarningToneService _warningToneService;
        private readonly ICallHistoryService _callHistoryService;
        private readonly ITranscriptionService _transcriptionService;
        public IRingdownAttributeService RingdownAttributeService { get; }
        public IPrivacyService PrivacyService { get; }
        private readonly IRingDownActivityRecordService _activityRecordService;
        private readonly IDialogService _dialogService;
        private readonly ISoundPlayer _soundPlayer;
        /// <summary>
        /// The device in use before the last push-to-talk switch in SetDeviceFromSo; passed to
        /// activity-record calls as the earlier device.
        /// </summary>
        private AudioDeviceTarget _previousDeviceTarget;
        private bool _privacy;
        private bool _showPrivacyLock;
        private RingDownState _state;

        private string _myGroupId;
        /// <summary>
        /// Starts false and is set only from the privacy state machine in TransitionState, so
        /// Invoke ignores every press until at least one socket update has been processed.
        /// </summary>
        private bool _canClickButton;
        private List<string> _farEndActiveUsers;
        /// <summary>
        /// Set when a transition carries UcidCreate and emptied on UcidClear; passed to every
        /// activity-record call in between.
        /// </summary>
        private string _ucId = string.Empty;
        private bool _overrideAttributes;
        private bool _canHold;
        private float _ringToneVolume;
        /// <summary>
        /// While true, RingToneVolume changes are not pushed to the throttled save, so loading or
        /// applying settings never sends a PUT back to the server.
        /// </summary>
        private bool _applyingSettings;
        private bool _isRememberDeviceOnHold;
        private DateTime _holdStartTime;

        /// <summary>
        /// The device the VDI tone was started on, kept so the stop request reaches the same device
        /// even if AudioDeviceType has changed since.
        /// </summary>
        private AudioDeviceTarget _ringbackTarget;
        /// <summary>
        /// Lets SetDeviceFromSo stop the ringback and start it again on the new device when
        /// push-to-talk switches device mid-ring.
        /// </summary>
        private bool _isRingback;
        private bool _recordingOnDemand;
        /// <summary>
        /// Whether the channel is being recorded. It comes from InitiallyRecorded, the connect
        /// result or the socket's RecFilename, and feeds warning tones and activity records.
        /// </summary>
        private bool _isRecordingOn;
        /// <summary>
        /// Feeds the one-second throttle that decides which volume change is saved.
        /// </summary>
        private readonly Subject<float> _ringToneVolumeObservable = new Subject<float>();
        private readonly IVdiModeService _vdiModeService;
        public IRecordingOnDemandService RecordingOnDemandService { get; }
        
        /// <summary>
        /// Stores the services that only this class uses and passes the rest to ButtonViewModel. It
        /// then sets up the commands and the throttled volume pipeline. The button starts Offline
        /// and stays there until the first socket update.
        /// </summary>
        public RingDownViewModel(ILogService logService, IEventAggregator eventAggregator, IRefreshLoginService refreshLoginService, IGatewayService gatewayService, IAudioControl audioControl, IButtonBoardService buttonBoardService, IApplicationSettingsCacheService applicationSettingsCacheService, IUserPreferenceCacheService userPreferenceCacheService, ISoundPlayer soundPlayer, IAssemblyService assemblyService, IWarningToneService warningToneService, ICallHistoryService callHistoryService, IAudioDeviceManager audioDeviceManager, IButtonStore buttonStore, IWaveFileExpirationManager waveFileExpiringTimer, ITranscriptionService transcriptionService, IRingdownAttributeService ringdownAttributeService, IRingDownActivityRecordService activityRecordService, IPrivacyService privacyService, IInvitationService invitationService, IDispatcherProvider dispatcherProvider, IDialogService dialogService, ITaskFactory taskFactory, IProtobufService protobufService, INotificationService notificationService, IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService, ICloudHubService cloudHubService, IPaginationFloatManager paginationFloatManager, IRecordingOnDemandService recordingOnDemandService, IUIClickModeService uiClickModeService, IVdiModeService vdiModeService, IAudioPlayerFactory audioPlayerFactory)
            : base(logService, gatewayService, audioControl, buttonBoardService, applicationSettingsCacheService,
                  userPreferenceCacheService, refreshLoginService, assemblyService, buttonStore,
                  waveFileExpiringTimer, audioDeviceManager, invitationService, dispatcherProvider, taskFactory, protobufService, eventAggregator, notificationService, buttonBoardPreferenceCacheService, cloudHubService, paginationFloatManager, uiClickModeService)
        {
            _eventAggregator = eventAggregator;
            _soundPlayer = soundPlayer;
            _warningToneService = warningToneService;
            _callHistoryService = callHistoryService;
            _transcriptionService = transcriptionService;
            RingdownAttributeService = ringdownAttributeService;
            PrivacyService = privacyService;
            _activityRecordService = activityRecordService;
            _dialogService = dialogService;
            RecordingOnDemandService = recordingOnDemandService;
            _vdiModeService = vdiModeService;
            // A separate player instance used only to check that the target device name is known
            // before a local ringback starts.
            _ringbackTonePlayer = audioPlayerFactory.Create();

            // Both states start Offline, so IsBusy, WasBusy and the first transition all compare
            // against Offline.
            State = RingDownState.Offline;
            PreviousState = RingDownState.Offline;

            // Mute only zeroes the ring-tone volume; the throttled save then persists 0 like any
            // other value.
            MuteAttributeVolume = new DelegateCommand(() => { RingToneVolume = 0.0f; });
            MaxAttributeVolume = new DelegateCommand(() => { RingToneVolume = RingtoneVolumeDefault; });
            IsLatching = true;
            ConnectButtonCommand = new DelegateCommand(Connect);
            // Any non-null argument means ForceConnect. If the argument is not an
            // AudioDeviceTarget, the cast gives a null device but the mode is still ForceConnect.
            InvokeAction = (o) => { Invoke((o != null) ? RingDownInvokeMode.ForceConnect : RingDownInvokeMode.Connect, InvokeSource.Ui, o as AudioDeviceTarget?); };

            // The HoldRingDown flag makes Invoke turn this Connect into Hold when CanHold is true.
            HoldCommand = new DelegateCommand(() =>
            {
                AudioDeviceManager.HoldRingDown = true;
                Invoke(RingDownInvokeMode.Connect, InvokeSource.Ui);
            });
            ReleaseCommand = new DelegateCommand(() =>
            {
                // Resets the click mode before the release so the UI does not stay in a special
                // mode after hang-up.
                UIClickModeService.ChangeMode(UIClickMode.Normal);
                Invoke(RingDownInvokeMode.ReleaseCall, InvokeSource.Ui);
            });
            InvokeSignalCommand = new DelegateCommand(
                () =>
                {
                    InvokeSignal(_soundPlayer);
                });

            // Only the last value of a burst is saved. For example, slider moves to 10, 20 and 30
            // within one second send a single PUT for 30, one second after the last move.
            _ringToneVolumeObservable
                .Throttle(TimeSpan.FromMilliseconds(1000.0))
                .Subscribe(ringToneVolume => UpdateRingToneVolume(ringToneVolume));

            ToggleRecordOnDemandCommand = new DelegateCommand<ToggleRecordingFrom?>(source => ToggleRecording(source, false));
        }

        /// <summary>
        /// Connects only from Idle, URing, PRing, UHold or UBusy; any other state ignores the
        /// button.
        /// </summary>
        private void Connect()
        {
            if (State.IsIdle || State.IsURing || State.IsPRing || State.IsUHold || State.IsUBusy)
                Invoke(RingDownInvokeMode.Connect, InvokeSource.Ui);
        }

        public DateTime HoldStartTime
        {
            get => _holdStartTime;
            set => SetProperty(ref _holdStartTime, value);
        }

        /// <summary>
        /// Sends the new volume for this button id through the V3Button user command. On success
        /// the stored Button value is updated so later setter comparisons match. On failure the
        /// property is set back to the stored value; because it then equals Button.RingToneVolume,
        /// the setter does not queue another save. For example, if stored is 50, the user picks 30
        /// and the PUT fails, the property returns to 50 and nothing more is sent.
        /// </summary>
        private async Task UpdateRingToneVolume(float ringToneVolume)
        {
            var request = new userButtonArr()
            {
                Id = Button.Id,
                RingToneVolume = ringToneVolume
            };

            var queryValues = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button" }
            };

            var response = await ProtobufService.PutAsync<userButtonArrList>(queryValues, request);

            LogSettingsResult(response);

            if (response.IsSuccessStatusCode)
            {
                Button.RingToneVolume = ringToneVolume;
            }
            else
            {
                RingToneVolume = Button.RingToneVolume;
            }
        }

        public ICommand ConnectButtonCommand { get; }
        public ICommand HoldCommand { get; }
        public override ICommand ReleaseCommand { get; }
        public ICommand InvokeSignalCommand { get; }
        public ICommand MuteAttributeVolume { get; }
        public ICommand MaxAttributeVolume { get; }

        /// <summary>
        /// The change reaches the gateway only after InitializeGateway has set GatewayInitialized.
        /// The first value set there goes out with SubscribeToChannel instead of SetPrivacy.
        /// </summary>
        public bool Privacy
        {
            get => _privacy;
            set
            {
                if (SetProperty(ref _privacy, value) && GatewayInitialized)
                {
                    GatewayService.SetPrivacy(Button, Privacy);
                    _logService.Kpi($"Privacy Toggle {(value ? "On" : "Off")} used");
                }
            }
        }

        /// <summary>
        /// Computed on each read from the service, so it follows service changes without a
        /// property-change event.
        /// </summary>
        public bool RecordingOnDemandEnabled => RecordingOnDemandService.RecordingOnDemandEnabledForButton(this);
        public bool RecordingOnDemand
        {
            get => _recordingOnDemand;
            set => SetProperty(ref _recordingOnDemand, value);
        }

        public bool IsRememberDeviceOnHold
        {
            get => _isRememberDeviceOnHold;
            set => SetProperty(ref _isRememberDeviceOnHold, value);
        }

        public bool OverrideAttributes
        {
            get => _overrideAttributes;
            set => SetProperty(ref _overrideAttributes, value);
        }

        /// <summary>
        /// Three conditions must all hold before a save is queued: the value changed, it differs
        /// from the value stored on Button, and settings are not being applied.
        /// </summary>
        public float RingToneVolume
        {
            get => _ringToneVolume;
            set
            {
                if (SetProperty(ref _ringToneVolume, value) && Button.RingToneVolume != value)
                {
                    _logService.Kpi($"Ring Volume adjusted");
                    if (!_applyingSettings)
                    {
                        _ringToneVolumeObservable.OnNext(value);
                    }
                }
            }
        }

        public string RingTone { get; set; }
        public string RingCadence { get; set; }

        public bool IsConnected { get; set; }
        public RingDownState PreviousState { get; set; }

        /// <summary>
        /// PreviousState, call-well readiness and the activity list update only on a real change.
        /// ConnectionState notification and the cloud-hub push happen on every assignment. The
        /// call-well and activity checks run before _state is written, so they see the old and new
        /// states as arguments, not through State.
        /// </summary>
        public RingDownState State
        {
            get => _state;
            set
            {
                if (!value.AreEqual(State))
                {
                    PreviousState = State;
                    TryUpdateIsReady(PreviousState, value);
                    TryUpdateActivitiesList(PreviousState, value);
                }

                if (value.IsIHold)
                {
                    // Falls back to false when the preference cache or its General section is
                    // missing.
                    IsRememberDeviceOnHold = UserPreferenceCacheService?.General?.RememberDeviceOnHeldCalls ?? false;
                    HoldStartTime = DateTime.Now;
                }

                SetProperty(ref _state, value);
                RaisePropertyChanged(nameof(ConnectionState));
                CloudHubService.UpdateButton(this);
            }
        }

        public override IConnectionState ConnectionState => State;

        public bool CanHold
        {
            get => _canHold;
            set => SetProperty(ref _canHold, value);
        }

        /// <summary>
        /// Pushes to the cloud hub only when the value actually changes.
        /// </summary>
        public bool ShowPrivacyLock
        {
            get => _showPrivacyLock;
            private set
            {
                if (SetProperty(ref _showPrivacyLock, value))
                {
                    CloudHubService.UpdateButton(this);
                }
            }
        }

        /// <summary>
        /// Holds the list FarEndActiveUsers had before its latest assignment; ActiveUsersChanged
        /// compares the two.
        /// </summary>
        public List<string> PreviousFarEndActiveUsers { get; private set; }

        public List<string> FarEndActiveUsers
        {
            get => _farEndActiveUsers;
            private set
            {
                // Moves the current list into PreviousFarEndActiveUsers before replacing it, so
                // each socket update shifts the pair forward by one.
                PreviousFarEndActiveUsers = FarEndActiveUsers;
                _farEndActiveUsers = value;
            }
        }

        /// <summary>
        /// GRing counts as busy as well as the busy states, so ring-in-progress calls are treated
        /// as in use.
        /// </summary>
        public override bool IsBusy => State.IsAllBusy || State.IsGRing;
        public override bool WasBusy => PreviousState.IsAllBusy || PreviousState.IsGRing;

        /// <summary>
        /// Settings are loaded with _applyingSettings set so that copying the volume from Button
        /// does not trigger a save. A missing tone or cadence, or the literal text "null" in any
        /// case, falls back to the attribute service defaults.
        /// </summary>
        public override void InitializeUserInterface(UserInfo userInfo, ButtonArr buttonArr)
        {
            _applyingSettings = true;

            base.InitializeUserInterface(userInfo, buttonArr);
            RingToneVolume = Button.RingToneVolume;

            RingTone = string.IsNullOrEmpty(Button.RingTone) ||
                       string.Equals(Button.RingTone?.ToLower(), "null")
                ? RingdownAttributeService.DefaultRingTone
                : Button.RingTone;

            RingCadence = string.IsNullOrEmpty(Button.RingCadence) ||
                          string.Equals(Button.RingCadence?.ToLower(), "null")
                ? RingdownAttributeService.DefaultRingCadence
                : Button.RingCadence;

            _applyingSettings = false;
        }

        /// <summary>
        /// Stops every tone this button may own: its ring notification, its ringback on the sound
        /// player, and any VDI ringback.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _soundPlayer.StopNotification(C9RefNum);
            _soundPlayer.StopRingBack(C9RefNum);
            StopRingbackTone();
        }

        public override IConnectionState GetCurrentState() => State;
        public override IConnectionState GetPreviousState() => PreviousState;
        public override bool GetPrivacy() => Privacy;

        /// <summary>
        /// A button is floated only when floating is allowed and its state belongs in the
        /// activities list; otherwise it is removed from the float.
        /// </summary>
        public override void UpdateActivitiesOnFloat()
        {
            var isInFloat = (AllowFloat && State.IsInActivities());
            PaginationFloatManager.SetItem(this, isInFloat);
        }

        /// <summary>
        /// Order matters here. Privacy is set before GatewayInitialized becomes true, so it does
        /// not send its own SetPrivacy. Volume, recording defaults and _isRecordingOn are ready
        /// before SubscribeToChannel uses them.
        /// </summary>
        public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true)
        {
            Privacy = privacy;
            Volume = GetVolumeFromSettings();
            RingtoneSilenced = (Volume == 0);
            RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
            _isRecordingOn = InitiallyRecorded;
            if (initGateway)
                GatewayService.SubscribeToChannel(Button, Volume, globalMute, privacy, enableAudiohistory, _isRecordingOn, false);
            GatewayInitialized = true;
        }

        /// <summary>
        /// Acts only on rollover files with the "sVC" prefix, for this button's current device,
        /// while the button is busy. Each rollover refreshes the transcription request and records
        /// a rollover activity with the current group, UCID and device-failure flag.
        /// </summary>
        public override void OnWaveFileExpired(object sender, WaveFileExpiredArgs args)
        {
            //Transcription only created for call recordings
            if (!args.FileName.StartsWith("sVC"))
                return;

            if (AudioDeviceType != args.AudioDeviceTarget || !IsBusy)
                return;
            
            _transcriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel, Path.GetFileNameWithoutExtension(args.FileName), EndUsers.Select(x => x.Name).ToList(), CallType.RingDown);

            _activityRecordService.RolloverRecordingFileNotification(
                Button,
                args.AudioDeviceTarget,
                args.FileName,
                EndUsers,
                _myGroupId,
                _ucId,
                LastReceivedSo.DeviceFailureFlag);
        }

        /// <summary>
        /// Entry point for each socket update. It finds this user's session by case-insensitive
        /// user name and drops the update if none is found, so the state cannot change without one.
        /// It derives the presence flags, runs the state transition, and then queues the presence
        /// and warning-tone refresh on the UI dispatcher.
        /// </summary>
        public override void SoUpdated(SocketObject socketObject)
        {
            var validSessions = socketObject.NonGatewaySessions().ToArray();
            var me = validSessions.FirstOrDefault(x => x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));

            if (me == null)
                return;

            // Other users' non-gateway sessions whose channel is active, listed by Uname.
            FarEndActiveUsers =
                validSessions.Where(x => (!x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase))
                && x.Ch.Equals(Active))
                .Select(m => m.Uname).ToList();
            // Must run after the FarEndActiveUsers assignment, which is what moves the old list
            // into PreviousFarEndActiveUsers.
            var farEndActiveChanged = ActiveUsersChanged();

            EndUsers = EndUsersFromSo(socketObject, UserInfo);
            _myGroupId = me.Gid;

            Signal = me.Sig != null && me.Sig.Equals(SignalOn);

            IsMuted = me.Mute != null && me.Mute.Equals(MuteOn);

            // Built from all sessions, gateway sessions included; it feeds only the local-privacy
            // flag written to the error log.
            var nonConferenceSessions = socketObject.Sessions.Where(x => !x.Pid.Contains(C9_CONF)).ToArray();

            var iAmActive = me.Ch.Equals(Active);
            // Hold counts only while this user's own channel is active.
            var onHold = iAmActive && me.Hold == HoldOn;

            var isSharedGateway = socketObject.IsSharedGateway(me);

            // A shared gateway picks its peers through PeersSharedGateway, otherwise Peers is
            // used; any active peer channel sets peerActive.
            var peerActive = (isSharedGateway
                    ? socketObject.PeersSharedGateway(me).ToList()
                    : socketObject.Peers(me).ToList())
                .Any(x => x.Ch.Equals(Active));
            var peerPrivate = socketObject.PeersPrivate(me);
            var peerHold = socketObject.PeersHold(me);

            var regularSessions = isSharedGateway
                ? socketObject.FarEndUserSharedGatewaySessions(me).ToList()
                : socketObject.FarEndUserSessions(me).ToList();

            // On a shared gateway a far end is assumed even when no far-end sessions are listed.
            var hasFarEnd = regularSessions.Any() || isSharedGateway;

            var regularActiveSessions = regularSessions.Where(s => s.Ch.Equals(Active)).ToList();
            var farActive = regularActiveSessions.Any();

            var hasNearEndLocalPrivacy = nonConferenceSessions.Any(x => (x.Gid != null) && x.Gid.Equals(me.Gid) && x.Fname.Equals(me.Fname) && x.Pri.Equals(PrivacyOn));
            var gatewaySession = socketObject.GatewaySession(me);

            var gatewayOnlyFarActive = false;
            var gatewayOnlyIsThirdParty = false;
            if (gatewaySession != null)
            {
                IsGatewayButton = true;
                // Example: exactly one active far-end session plus an active gateway channel gives
                // true. On a shared gateway the gateway mic must also be on; two active far-end
                // sessions always give false.
                gatewayOnlyFarActive = (regularActiveSessions.Count == 1 && gatewaySession.Ch.Equals(Active) &&
                                        (!isSharedGateway || gatewaySession.Mic.Equals(MicOn)));
                // The mic of the first "c9conf" session becomes the third-party flag that
                // TransitionState receives as c9ConfMicOn.
                var c9ConfSession = (validSessions.FirstOrDefault(x => x.Pid.Contains(C9_CONF)));
                if (c9ConfSession != null)
                    gatewayOnlyIsThirdParty = c9ConfSession.Mic.Equals(MicOn);
            }

            // Only exceptions thrown synchronously by TransitionState are caught here. The
            // dispatcher work runs later, outside this try.
            try
            {
                TransitionState(iAmActive, peerActive, hasFarEnd, farActive, onHold, peerHold, me, socketObject, peerPrivate, farEndActiveChanged, gatewayOnlyFarActive, gatewayOnlyIsThirdParty);

                // Presence text and warning tones are updated on the UI thread and read State when
                // the queued action runs.
                DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetPresence(State, socketObject, me);
                    IsWarningToneActivated = _warningToneService.UpdateSession(
                        C9RefNum,
                        State.IsIRing || State.IsGRing || State.IsAllBusy,
                        Volume > 0,
                        AudioDeviceType,
                        // Warning tone should not play for own session.
                        validSessions.Except(new List<Session> { me }).ToList().Where(x => x.Ch == Active).ToList(),
                        _isRecordingOn);
                }));
            }
            catch (Exception exception)
            {
                var moreInfo =
                    $"Broken State: {State}, OtherSide: {hasFarEnd}, MeActive:{iAmActive}, neighborActive:{peerActive}, farMic: {farActive}, nearPrivacy: {hasNearEndLocalPrivacy}";
                _logService.Error(exception, moreInfo);
            }
        }

        /// <summary>
        /// Runs the state machine on the flags from SoUpdated and carries out the returned actions
        /// in a fixed order. UCID creation comes before the activity record and UCID clearing after
        /// it. Device-in-use updates follow the activity record. Ringback stop comes before play.
        /// Button-board and call-history updates use both the old and the new state.
        /// </summary>
        private void TransitionState(bool selfActive, bool peerActive, bool hasFarEnd, bool farActive, bool selfHold, bool peerHold, Session mySession, SocketObject socketObject, bool peerPrivate, bool activeUserChanged, bool gatewayOnlyFarActive, bool c9ConfMicOn)
        {
            var privacyOn = mySession.Pri.Equals(PrivacyOn);

            RingDownStateChange retValue;
            var states = new RingDownStatePreconditions(State, c9ConfMicOn, farActive, gatewayOnlyFarActive, hasFarEnd, peerActive, peerHold, selfActive, selfHold);
            try
            {
                // If the state machine throws, the error is logged with every input and the method
                // returns, so State and every later effect are left as they were.
                retValue = RingDownStateMachine.GetState(states);
            }
            catch (Exception ex)
            {
                _logService.Error(ex,
                    $"RingDown State Machine CurState={State}, NewState=EXCEPTION, selfActive={selfActive}, peerActive={peerActive}, hasFarEnd={hasFarEnd}, farActive={farActive}, selfHold={selfHold}, peerHold={peerHold}, gatewayOnlyFarActive={gatewayOnlyFarActive}, c9ConfMicOn={c9ConfMicOn} c9RefNum={socketObject.SoName}");
                return;
            }

            var oldState = State;
            State = retValue.State;
            
            // Repeated Offline or Idle updates are logged as ignored; every other update logs the
            // preconditions together with the result.
            if (oldState.IsOffline && State.IsOffline || oldState.IsIdle && State.IsIdle)
                _logService.Info(socketObject.SocketObjectRecorder?.GenerateMessage(null, RecordedWhen.IdleOfflineIgnore), Loggers.Csv);
            else
                _logService.Info(socketObject.SocketObjectRecorder?.GenerateMessage(new { states, retValue }, RecordedWhen.StateMachineResult), Loggers.Csv);

            // Leaving an active state for Offline or Idle while muted unmutes the channel, so the
            // next call does not start muted. PreviousState here is whatever the State setter last
            // recorded.
            if (PreviousState.IsOffline == false && PreviousState.IsIdle == false)
                if (State.IsOffline || State.IsIdle)
                    if (IsMuted)
                        GatewayService.MuteChannel(C9RefNum, false);

            // Hold is offered only in a busy state with no peer active on the channel.
            CanHold = State.IsAllBusy && peerActive == false;
            var privacyResult = RingDownPrivacyStateMachine.GetPrivacy(new RingDownPrivacyPreconditions(selfActive, peerActive, privacyOn, peerPrivate));
            _canClickButton = privacyResult.CanClickButton;
            
            // Privacy goes back to its default, and recording on demand to its default and initial
            // recorded value, only on the transition into Idle or Offline, not on repeated idle
            // updates.
            if (State.IsIdle || State.IsOffline)
            {
                if (!oldState.IsIdle && !oldState.IsOffline)
                {
                    if (PrivacyService.IsPrivacyEnabled)
                        Privacy = PrivacyService.IsPrivacyDefaultOn;
                    if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(this))
                    {
                        RecordingOnDemand =
                            RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
                        _isRecordingOn = InitiallyRecorded;
                    }
                }
            }

            // When idle the lock mirrors the user's Privacy choice; in every other state the
            // privacy state machine decides.
            ShowPrivacyLock = State.IsIdle ? Privacy : privacyResult.DisplayLock;

            // Created before the activity record so the record for this transition already carries
            // the new id.
            if (retValue.Actions.Contains(RingDownTransitionAction.UcidCreate))
            {
                _ucId = _activityRecordService.SetGatewayUcId(Button.C9RefNum);
            }

            _activityRecordService.UpdateRingDownActivityRecord(
                State,
                Button,
                retValue.Actions,
                socketObject,
                _previousDeviceTarget,
                AudioDeviceType,
                socketObject.EndUsersAr(mySession),
                _ucId,
                activeUserChanged,
                _isRecordingOn);

            if (retValue.Actions.Contains(RingDownTransitionAction.ArStartInit))
            {
                UpdateTargetDevice();
            }

            // Any start, hold, barge or connect action marks the device in use, which stops
            // UpdateTargetDevice from moving it.
            if (retValue.Actions.Contains(RingDownTransitionAction.ArStartAccept) ||
                retValue.Actions.Contains(RingDownTransitionAction.ArStartHold) ||
                retValue.Actions.Contains(RingDownTransitionAction.ArStartBarge) ||
                retValue.Actions.Contains(RingDownTransitionAction.ArConnect))
            {
                DeviceInUse = true;
            }

            // Stop actions free the device first so UpdateTargetDevice can pick a new target.
            if (retValue.Actions.Contains(RingDownTransitionAction.ArStopAuto) ||
                retValue.Actions.Contains(RingDownTransitionAction.ArStopUser) ||
                retValue.Actions.Contains(RingDownTransitionAction.ArStopHold) ||
                retValue.Actions.Contains(RingDownTransitionAction.ArStopPeer))
            {
                DeviceInUse = false;
                UpdateTargetDevice();
            }

            // Cleared only after the activity record has been written, so the ending transition
            // still reports the id.
            if (retValue.Actions.Contains(RingDownTransitionAction.UcidClear))
            {
                _ucId = string.Empty;
            }
            
            var activeEndUsers = EndUsers.Select(x => x.Name).ToList();
            _callHistoryService.UpdateRingDownHistory(
                C9RefNum,
                CallHistoryLabel,
                oldState,
                State,
                GetCurrentSubscribers(socketObject),
                activeEndUsers,
                retValue.Actions,
                AllowPopupNotification,
                ButtonContentString
            );
            // && binds before ||, so IRing and GRing always refresh the transcription request,
            // while AllBusy does so only when RecFilename is non-empty.
            if (State.IsIRing || State.IsGRing || State.IsAllBusy && !string.IsNullOrEmpty(socketObject.RecFilename))
            {
                _transcriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel,
                    Path.GetFileNameWithoutExtension(socketObject.RecFilename), activeEndUsers, CallType.RingDown);
            }
            
            // Auto signal fires only on the move out of Idle into IRing, GRing or a busy state,
            // not on later updates in those states.
            if (oldState.IsIdle)
                if (State.IsIRing || State.IsGRing || State.IsAllBusy)
                {
                    if (AutoSignal)
                        InvokeAutoSignal(_soundPlayer);

                    if (IsGatewayButton)
                        _logService.Kpi($"Auto Signal {(AutoSignal ? "On" : "Off")} used");
                }

            // Any move from a non-idle, online state back to Idle or Offline stops the signal.
            if (!oldState.IsIdle && !oldState.IsOffline)
            {
                if (State.IsIdle || State.IsOffline)
                {
                    StopSignal(_soundPlayer, true);
                }
            }

            // Releases through ButtonStore with source Auto and no device, using the current
            // RecordingOnDemand value.
            if (retValue.Actions.Contains(RingDownTransitionAction.AutoDropButtonStore))
            {
                // CloudDialTone auto drop to avoid occupying line when a ringdown disconnect out of band, (G2 100778).
                ButtonStore.OnConnectionStrategyInvoke<IRingDownConnection, RingDownConnectionResult>(new RingDownConnectionRequest(
                    InvokeSource.Auto,
                    AudioDeviceManager,
                    this,
                    RingDownInvokeMode.ReleaseCall,
                    null,
                    recordingOnDemand: RecordingOnDemand));
            }

            // Sends the old state as well so the button board can react to the transition.
            ButtonBoardService.UpdateButton(
                C9RefNum,
                State,
                oldState,
                ButtonLabel,
                Volume,
                AudioDeviceType,
                Priority,
                ShowPrivacyLock);

            // Stop runs before play, so a result that carries both actions restarts the ringback.
            if (retValue.Actions.Contains(RingDownTransitionAction.StopRing))
            {
                StopRingbackTone();
            }

            if (retValue.Actions.Contains(RingDownTransitionAction.PlayRing))
            {
                PlayRingbackTone();
            }

            if (retValue.Actions.Contains(RingDownTransitionAction.PlayRung))
            {
                // The ring uses this button's tone, parsed cadence, ring volume and priority, and
                // starts silenced when the button volume is 0.
                _soundPlayer.PlayNotification(new RingDownURingTone(RingTone, RingCadence.Cadence(), RingToneVolume, C9RefNum, Priority, RingtoneSilenced));
            }

            if (retValue.Actions.Contains(RingDownTransitionAction.StopRung))
            {
                StopRung();
                // Stopping the ring also tells listeners to close the incoming-call toast for this
                // button.
                _eventAggregator.GetEvent<IncomingCallCloseToast>()
                    .Publish(new IncomingCallCloseToastInfo(C9RefNum));
            }

            if (retValue.Actions.Contains(RingDownTransitionAction.ReceiveCall))
            {
                // Uses the first active session that is not this user's, gateway sessions
                // included. The caller name falls back to ButtonContentString, then to an empty
                // string when both are null.
                var farEndSession = socketObject.Sessions.FirstOrDefault(x => x.Id != mySession.Id && x.Ch.Equals(Active));
                _eventAggregator.GetEvent<IncomingCall>()
                ?.Publish(new IncomingCallInfo(
                    CallType.RingDown,
                    C9RefNum,
                    ButtonLabel,
                    (farEndSession != null ? farEndSession.Uname : ButtonContentString) ?? "",
                    AllowPopupNotification,
                    isActionable: true));
                // An incoming call moves the device to the ring-down target unless the device is
                // in use or a remembered hold device applies.
                UpdateTargetDevice();
            }
        }

        private void StopRung()
        {
            _soundPlayer.StopNotification(C9RefNum);
        }

        /// <summary>
        /// Reports false on the first update, when either list is null, and when both lists are
        /// empty. Otherwise it compares counts, then the sorted names. For example, [b, a] against
        /// [a, b] is no change, while [a] against [a, c] is a change.
        /// </summary>
        private bool ActiveUsersChanged()
        {
            if (FarEndActiveUsers == null || PreviousFarEndActiveUsers == null)
                return false;

            if ((FarEndActiveUsers.Count == 0 && PreviousFarEndActiveUsers.Count == 0))
                return false;

            if (FarEndActiveUsers.Count != PreviousFarEndActiveUsers.Count)
                return true;

            if (!FarEndActiveUsers.OrderBy(t => t).SequenceEqual(PreviousFarEndActiveUsers.OrderBy(t => t)))
                return true;

            return false;
        }

        /// <summary>
        /// Every session with a user name other than this user's and its mic on, gateway sessions
        /// included. The group id is parsed with int.Parse, which throws for a Gid that is null or
        /// not an integer.
        /// </summary>
        public static List<FarEndUserInformation> EndUsersFromSo(SocketObject socketObject, UserInfo userInfo)
        {
            return socketObject.Sessions.Where(x => x.Uname != null &&
                !x.Unamef.Equals(userInfo.UserName, StringComparison.InvariantCultureIgnoreCase)
                && x.Mic.Equals(MicOn))
                .Select(e => new FarEndUserInformation
            {
                Name = e.Uname,
                GroupId = int.Parse(e.Gid),
                FirmName = e.Fname
            }).ToList();
        }

        /// <summary>
        /// Uses the button's first and last name when info is given, otherwise the session's first
        /// name and user name. The warning-tone flag depends on the current State.
        /// </summary>
        protected override C9CallTypes.CloudDialTone.Contracts.ButtonUser GetButtonUser(Session session,BtnInfo info)
        {
            return new C9CallTypes.CloudDialTone.Contracts.ButtonUser(
                info != null ? info.FirstName + " " + info.LastName : session.FirstName +" "+ session.Uname,
                session.Ch == Active,
                _warningToneService.IsRingDownSessionWarningToneActivated(session, State));
        }

        /// <summary>
        /// Rebuilds Participants and ButtonContentString from scratch on every update; when Offline
        /// both stay empty.
        /// </summary>
        private void SetPresence(RingDownState newState, SocketObject socketObject, Session me)
        {
            this.Participants.Clear();
            this.ButtonContentString = string.Empty;

            if (newState.IsOffline) return;

            var validSessions = socketObject.NonGatewaySessions().ToArray();
            // Participants leave out this user's own session by session id, compared
            // case-insensitively.
            this.Participants.AddRange(validSessions.Where(x => !x.Id.Equals(UserInfo.SessionId, StringComparison.InvariantCultureIgnoreCase)));
            IEnumerable<Session> agents = validSessions;
            // On a shared C9 the sessions whose CType is 4 or 5 are not counted as agents.
            if (socketObject.IsSharedC9(me))
            {
                agents = validSessions.Where(x => !x.CType.Equals(4) && !x.CType.Equals(5));
            }

            if (newState.IsIdle)
            {
                // Example: participants Ann and Bob show "Ann, Bob", while three participants show
                // "3 Subscribers".
                ButtonContentString = this.Participants.Count() <= 2
                    ? string.Join(", ", this.Participants.Take(2).Select(GetName))
                    : $"{this.Participants.Count()} Subscribers";
            }
            else if (newState.IsIRing || newState.IsGRing || newState.IsAllBusy || newState.IsIHold || newState.IsPRing)
            {
                // In active states the text lists at most two other agents whose mic is on.
                var agentsOnMic = agents.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MicOn)).ToList();
                ButtonContentString = agentsOnMic.Any()
                    ? string.Join(", ", agentsOnMic.Take(2).Select(GetName))
                    : string.Empty;
            }
            else if (newState.IsUBusy || newState.IsUHold)
            {
                //If there are more active users it means that three-way call was initiated
                var activeUsersOnTheCall = agents.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MicOn) && x.Pri.Equals(PrivacyOn) && x.Gid.Equals(me.Gid)).ToList().Any()
                    ? agents.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MicOn) && x.Gid.Equals(me.Gid)).ToList()
                    : agents.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MicOn)).ToList();

                // Example: two users show their names joined by a comma, while four show "4 on
                // Group call".
                ButtonContentString = activeUsersOnTheCall.Count <= 2
                    ? string.Join(", ", activeUsersOnTheCall.Select(x => x.Uname))
                    : $"{activeUsersOnTheCall.Count} on Group call";
            }
            else if (newState.IsURing)
            {
                // Shows the first agent with the mic on, which may be this user's own session; if
                // none matches, the text stays empty.
                var agentOnHold = agents.FirstOrDefault(x => x.Mic.Equals(MicOn));
                if (agentOnHold != null) ButtonContentString = agentOnHold.Uname;
            }
        }

        /// <summary>
        /// In VDI work-from-home mode the gateway plays the tone on the remote device and the
        /// target is remembered for the stop. Otherwise the local sound player plays a continuous
        /// tone at volume 100. An unknown device name is only logged, and playing still goes ahead.
        /// </summary>
        private void PlayRingbackTone()
        {
            if (_vdiModeService.VdiMode == VdiMode.VdiWorkFromHome)
            {
                GatewayService.StartPlayToneOnVDI(0, 0, AudioDeviceType);
                _ringbackTarget = AudioDeviceType;
            }
            else
            {
                var deviceName = AudioDeviceManager.GetDeviceName(AudioDeviceType);
                if (!_ringbackTonePlayer.AudioDeviceNames.Contains(deviceName))
                {
                    _logService.Warn($"{deviceName} can not be found in ring back tone player list.");
                }
                _soundPlayer.PlayRingBack(AudioDeviceType, new RingBackTone(RingBackTone, DrameNix.Common.Components.Ringer.RingCadence.Continuous, 100.0f, C9RefNum, AudioDeviceType));
            }
            _isRingback = true;
        }

        /// <summary>
        /// Clears the ringback flag first, then stops on the same path that playback used for the
        /// current VDI mode.
        /// </summary>
        public void StopRingbackTone()
        {
            _isRingback = false;
            if (_vdiModeService.VdiMode == VdiMode.VdiWorkFromHome)
            {
                GatewayService.StopPlayToneOnVDI(_ringbackTarget);
                _ringbackTarget = AudioDeviceType;
            }
            else
            {
                _soundPlayer.StopRingBack(C9RefNum);
            }
        }

        /// <summary>
        /// Shows a RingDownSettings dialog that wraps this button; its results come back through
        /// ApplySettings.
        /// </summary>
        public override void ShowAdvancedSettings()
        {
            var settingsViewModel = new RingDownSettings(this, _logService, CloudHubService);
            _logService.Kpi($"Ringdown Advanced Settings used");
            _dialogService.ShowDialog("AdvancedSettings", "settings", settingsViewModel);
        }

        public override bool GetIsReadyForCallWell()
        {
            return State.IsCallWellReady();
        }

        /// <summary>
        /// Ignores settings of any other type. A blank label or an unchanged label leaves the label
        /// as it is. Values are copied with _applyingSettings set, so the ring volume is not saved
        /// through the throttle; one cloud-hub update follows at the end.
        /// </summary>
        public override void ApplySettings(Settings settings)
        {
            if (!(settings is RingDownSettings s))
                return;

            _applyingSettings = true;
            if (!string.IsNullOrWhiteSpace(s.Label) && s.Label != ButtonLabel)
            {
                ButtonLabel = s.Label;
                Button.ButtonLabel = ButtonLabel;
                ButtonLabelChanged();
            }
            RingTone = s.RingTone;
            RingCadence = s.RingCadence;
            RingToneVolume = s.RingToneVolume;
            // A volume of 0 or less also stops any ring already playing for this button.
            if (RingToneVolume <= 0.0f)
            {
                StopRung();
            }
            AutoSignal = s.AutoSignal;
            AllowFloat = s.Float;
            AllowPopupNotification = s.PopUp;
            Priority = s.Priority;
            _applyingSettings = false;
            CloudHubService.UpdateButton(this);
        }

        /// <summary>
        /// Notifies ButtonStore only when the state becomes call-well ready, not when it stops
        /// being ready.
        /// </summary>
        private void TryUpdateIsReady(RingDownState oldState, RingDownState newState)
        {
            var oldStateIsReady = oldState.IsCallWellReady();
            var newStateIsReady = newState.IsCallWellReady();
            if (oldStateIsReady != newStateIsReady && newStateIsReady)
                ButtonStore.NotifyCallWellReady(this);
        }

        /// <summary>
        /// CanAddIntoActivity always follows the new state, but the float list changes only when
        /// floating is allowed and membership actually flips.
        /// </summary>
        private void TryUpdateActivitiesList(RingDownState oldState, RingDownState newState)
        {
            var oldStateIsInActivities = oldState.IsInActivities();
            var newStateIsInActivities = newState.IsInActivities();
            CanAddIntoActivity = newStateIsInActivities;
            if (AllowFloat && oldStateIsInActivities != newStateIsInActivities)
                PaginationFloatManager.SetItem(this, newStateIsInActivities);
        }

        /// <summary>
        /// A real change refreshes the button board and cloud hub and silences or unsilences the
        /// ring. Warning tones are recomputed only when the volume crosses zero. For example, 0 to
        /// 40 unsilences and refreshes warnings, while 40 to 60 does neither.
        /// </summary>
        protected override void VolumeChanged(int oldVolume, int newVolume)
        {
            if (oldVolume != newVolume)
            {
                ButtonBoardService.UpdateButton(
                    C9RefNum,
                    State,
                    PreviousState,
                    ButtonLabel,
                    newVolume,
                    AudioDeviceType,
                    Priority,
                    ShowPrivacyLock);
                CloudHubService.UpdateButton(this);
                CloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);

                RingtoneSilenced = (newVolume == 0);
                if (newVolume == 0)
                {
                    _soundPlayer.Silence(C9RefNum);
                }
                else if (oldVolume == 0)
                {
                    _soundPlayer.UnSilence(C9RefNum, RingToneVolume);
                }
            }

            if ((oldVolume == 0 && newVolume == 0) || (oldVolume != 0 && newVolume != 0))
                return;

            var participants = Participants.ToList();

            IsWarningToneActivated = _warningToneService.UpdateSession(
                C9RefNum,
                State.IsIRing || State.IsGRing || State.IsAllBusy,
                Volume > 0,
                AudioDeviceType,
                participants.Where(x => x.Ch == Active).ToList(),
                _isRecordingOn);
        }

        /// <summary>
        /// Device changes reported by the gateway apply only with push-to-talk and not while this
        /// session is on hold. "mic", "lhs" and "rhs" map to devices, and any other value keeps the
        /// current device.
        /// </summary>
        protected override void SetDeviceFromSo(Session me)
        {
            if (me.Hold == HoldOn)
            {
                return;
            }

            if (PushToTalk)
            {
                DeviceInUse = true;
                var deviceTarget = AudioDeviceType;
                if (me.Dev == "mic")
                    deviceTarget = AudioDeviceTarget.Microphone;
                else if (me.Dev == "lhs")
                    deviceTarget = AudioDeviceTarget.LeftHandset;
                else if (me.Dev == "rhs")
                    deviceTarget = AudioDeviceTarget.RightHandset;

                // Records the device in use before the switch, even when the reported device is
                // the same.
                _previousDeviceTarget = AudioDeviceType;
                if (deviceTarget != AudioDeviceType)
                {
                    // The ringback is stopped on the old device and started on the new one, so it
                    // follows the switch.
                    var restartRingback = _isRingback;
                    if (restartRingback)
                    {
                        StopRingbackTone();
                    }
                    AudioDeviceType = deviceTarget;
                    if (restartRingback)
                    {
                        PlayRingbackTone();
                    }
                }
            }
        }

        /// <summary>
        /// Picks the ring-down target device only when no device is in use. A held call keeps its
        /// device when the remember-on-hold preference was on at hold time.
        /// </summary>
        private void UpdateTargetDevice()
        {
            if (!DeviceInUse)
            {
                if (!State.IsIHold || !IsRememberDeviceOnHold)
                {
                    AudioDeviceType = AudioDeviceManager.GetTargetDevice(CallType.RingDown);
                }
            }
        }

        /// <summary>
        /// Mute toggling is ignored while this user holds the call.
        /// </summary>
        protected override void ToggleMuteChannel()
        {
            if (!State.IsIHold)
            {
                base.ToggleMuteChannel();
            }
        }

        public override CallType CallType => CallType.RingDown;
        public override int SortPriority => 1;

        /// <summary>
        /// Maps no value to Connect, true to ForceConnect and false to ReleaseCall.
        /// </summary>
        public override void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null)
        {
            Invoke(connect.HasValue ? connect.Value ? RingDownInvokeMode.ForceConnect : RingDownInvokeMode.ReleaseCall : RingDownInvokeMode.Connect, InvokeSource.DiagnosticProcessor, device);
        }

        /// <summary>
        /// A null State counts as offline.
        /// </summary>
        public override bool IsOffline => State?.IsOffline ?? true;

        public ICommand ToggleRecordOnDemandCommand { get; }
        /// <summary>
        /// Runs on the gateway queue and is skipped during IRing, so recording on an in-progress
        /// call is not changed from the global setting.
        /// </summary>
        public void RecordingOnDemandGlobalChanged(bool recordingEnabled)
        {
            GatewayService.RunOnGatewayQueue(gw =>
            {
                if (!State.IsIRing)
                {
                    RecordingOnDemand = recordingEnabled;
                    gw.EnableRecordingForChannel(Button.C9RefNum, RecordingOnDemand);
                }
            });
        }

        /// <summary>
        /// Sets privacy first so the connect that follows uses it; Connect still connects only from
        /// its allowed states.
        /// </summary>
        public void ApplyPrivacySettings(bool privacy)
        {
            Privacy = privacy;
            Connect();
        }

        /// <summary>
        /// Forces Offline after the base reset, which also triggers the usual State-setter side
        /// effects.
        /// </summary>
        public override void SetOffline()
        {
            base.SetOffline();
            State = RingDownState.Offline;
        }

        /// <summary>
        /// Only key-down connects; key-up is ignored. The method always returns false.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isKeyDown)
            {
                Invoke(RingDownInvokeMode.Connect, InvokeSource.Hardware, audioDeviceTarget);
            }

            return false;
        }

        /// <summary>
        /// Ignores the press when clicking is not allowed, the button is offline, or the gateway is
        /// reconnecting. With the hold flag set, Connect becomes Hold when CanHold is true. In a
        /// busy state that cannot hold, the flag is cleared and nothing is sent.
        /// </summary>
        public void Invoke(RingDownInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            _logService.Info($"Button pressed state={State}");
            if (!_canClickButton || State.IsOffline || GatewayService.Reconnecting)
            {
                _logService.Info($"Button ignored state={State} _canClickButton={_canClickButton}");
                return;
            }

            if (invokeMode == RingDownInvokeMode.Connect && AudioDeviceManager.HoldRingDown)
            {
                if (CanHold)
                {
                    invokeMode = RingDownInvokeMode.Hold;
                    _logService.Info($"Invoke mode=Hold");
                }
                else if (State.IsAllBusy)
                {
                    AudioDeviceManager.HoldRingDown = false;
                    _logService.Info($"HoldRingDown=False");
                    return;
                }
            }
            // ButtonStore's connection strategy decides what to do; the callback acts only when it
            // returns a device to connect.
            ButtonStore.OnConnectionStrategyInvoke<IRingDownConnection, RingDownConnectionResult>(new RingDownConnectionRequest(
                invokeSource,
                AudioDeviceManager,
                this,
                invokeMode,
                audioDeviceTarget,
                RecordingOnDemand)
            {
                ExecuteResult = (r) =>
                {
                    if (r.ToConnect != null)
                    {
                        // A device switch only moves the audio; the connect path also sets
                        // recording, privacy and unmute and starts the call timer.
                        if (r.IsSwitchingDevice)
                        {
                            _logService.Info($"Calling GatewayService.SwitchDevice Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                            GatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
                        }
                        else
                        {
                            _logService.Info($"Calling GatewayService.RingDownConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                            // Recording is set on the channel before the connect, and the same
                            // value is kept in _isRecordingOn for warning tones.
                            if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(this))
                            {
                                GatewayService.EnableRecordingForChannel(Button.C9RefNum, r.RecordingOnDemand);
                                _isRecordingOn = r.RecordingOnDemand;
                            }
                            GatewayService.RingdownConnect(
                                Button.C9RefNum,
                                true,
                                Privacy,
                                HoldTypeEnum.HoldOff,
                                r.ToConnect.Device);
                            // A new connection always starts unmuted.
                            if (IsMuted) 
                            {
                                GatewayService.MuteChannel(Button.C9RefNum, false);
                            }
                            CallDurationStartTime = DateTime.Now;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Records the recording change with the current UCID and earlier device. _isRecordingOn
        /// then follows whether the socket has a recording file name, and warning tones are
        /// refreshed on the UI dispatcher.
        /// </summary>
        public void RecordingOnDemandChanged(SocketObject socketObject)
        {
            var validSessions = socketObject.NonGatewaySessions().ToArray();
            var mySession = validSessions.FirstOrDefault(x => x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));

            _activityRecordService.RecordingOnDemandChanged(
                Button,
                _previousDeviceTarget,
                socketObject,
                socketObject.EndUsersAr(mySession),
                _ucId
            );

            _isRecordingOn = !string.IsNullOrEmpty(socketObject.RecFilename);

            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsWarningToneActivated = _warningToneService.UpdateSession(
                    C9RefNum,
                    State.IsIRing || State.IsGRing || State.IsAllBusy,
                    Volume > 0,
                    AudioDeviceType,
                    // Warning tone should not play for own session.
                    validSessions.Except(new List<Session> { mySession }).ToList().Where(x => x.Ch == Active).ToList(),
                    _isRecordingOn);
            }));
        }

        /// <summary>
        /// Toggling needs recording on demand enabled for this button and a state that is neither
        /// IRing nor Offline.
        /// </summary>
        public bool CanToggleRecordingOnDemand() => RecordingOnDemandService.RecordingOnDemandEnabledForButton(this) && !State.IsIRing && !State.IsOffline;

        /// <summary>
        /// In an idle or unconnected state the toggle connects with the new recording choice.
        /// Otherwise it only changes recording on the live channel. Presses from the cloud hub are
        /// reported as hardware presses.
        /// </summary>
        public void ToggleRecording(ToggleRecordingFrom? source, bool fromCloudHub)
        {
            if (CanToggleRecordingOnDemand())
            {
                RecordingOnDemand = !RecordingOnDemand;
                _logService.Kpi($"Recording Toggle {(RecordingOnDemand ? "on" : "off")} for Ringdown used from {(source.HasValue ? Enum.GetName(typeof(ToggleRecordingFrom), source) : "unknown")}");
                if (State.IsIdle || State.IsURing || State.IsPRing || State.IsUHold || State.IsUBusy)
                {
                    Invoke(RingDownInvokeMode.Connect, fromCloudHub ? InvokeSource.Hardware : InvokeSource.Ui);
                }
                else
                {
                    GatewayService.EnableRecordingForChannel(Button.C9RefNum, RecordingOnDemand);
                }
            }
        }

        /// <summary>
        /// Builds end users from the last received socket object, so it depends on at least one
        /// update having arrived.
        /// </summary>
        public void OnLogOff()
        {
            _activityRecordService.TryAddLogOffActivityRecord(Button, AudioDeviceType, LastReceivedSo, EndUsersFromSo(LastReceivedSo, UserInfo));
        }

        /// <summary>
        /// Exposes the base class recording option through the interface without adding a public
        /// member.
        /// </summary>
        ButtonRecordingOption IRecordingOnDemandAware.ButtonRecordingOption => base.ButtonRecordingOption;
    }
}
