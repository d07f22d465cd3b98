namespace QuabeVia.Components.DialBoard.Button
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using MineTra.Contracts;
    using MineTra.Contracts.Gateway.Models;
    using DrariRia.Dto;
    using C9ButtonBoard.Contracts;
    using C9ButtonBoard.Contracts.Services;
    using DrameNix.Common;
    using DrameNix.Common.Components.ActivityRecord;
    using DrameNix.Common.Components.ApplicationConfiguration;
    using DrameNix.Common.Components.Audio;
    using DrameNix.Common.Components.CallHistory;
    using DrameNix.Common.Components.ButtonBoardConfiguration;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.Components.Ringer;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Components.RestCall;
    using DrameNix.Common.Components.Pagination;
    using DrameNix.Contracts.Pagination;
    using DrameNix.Common.Components.WarningTone;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Common.DialPadState.UIClickMode;
    using DrameNix.Common.Events;
    using DrameNix.Common.Models;
    using DrameNix.Common.Models.Groups;
    using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
    using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Common.Concurrency;
    using DrameNix.Contracts;
    using QuabeVia.Components.ApiAnalytics;
    using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
    using QuabeVia.Components.RequestInvitation;
    using QuabeVia.Components.Transcription;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Services.Dialogs;
    using C9StateMachine;
    using QuabeVia.Components.DialBoard.ConnectionStrategy;
    using C9Logging.Contracts;

    public class RingDownViewModel : ButtonViewModel,
        DrameNix.Common.DialPadState.Models.IRingDownViewModel,
        IConnectionUnderlying,
        IIdSpecific,
        ICallType,
        IDialPadItem,
        System.ComponentModel.INotifyPropertyChanged,
        INotifiable,
        IDisposable,
        ISearchResult,
        IMultiActionSearchToggle,
        IUiButtonPressAware,
        IPendingAware,
        IHardwareButtonPressAware,
        IInvokable<RingDownInvokeMode>,
        IRecordingOnDemandAwareButton,
        IButtonDialPadItem,
        IStateAware,
        IActivityDialPadItem,
        IPushToTalk,
        IDeviceStatus,
        IVolumeControl,
        IForceLatchable,
        IPriorizable,
        IDiagnosticProcessorButtonPressAware,
        IRecordingOnDemandAware,
        ILogOffActivityAwareButton
    {
        #region Constants

        private const string Active = "active";
        private const string HoldOn = "on";
        private const string MicOn = "on";
        private const string MuteOn = "on";
        private const string SignalOn = "son";
        private const string PrivacyOn = "pon";
        private const string ChannelIdle = "idle";
        private const string Gateway = "GATEWAY";
        private const string RingBackTone = "RingBackTone";
        private const string C9_CONF = "c9conf";

        #endregion

        #region Fields

        private readonly IEventAggregator _eventAggregator;
        private readonly IWarningToneService _warningToneService;
        private readonly IAudioPlayer _ringbackTonePlayer = new AudioPlayer();

        private readonly ICallHistoryService _callHistoryService;
        private readonly ITranscriptionService _transcriptionService;
        private readonly IRingDownActivityRecordService _activityRecordService;
        private readonly IDialogService _dialogService;
        private readonly ISoundPlayer _soundPlayer;
        private AudioDeviceTarget _previousDeviceTarget;

        private bool _privacy;
        private bool _showPrivacyLock;
        private RingDownState _state;
        private string _myGroupId;
        private bool _canClickButton;
        private List<string> _farEndActiveUsers;
        private bool _overrideAttributes;
        private bool _canHold;
        private float _ringToneVolume;
        private bool _applyingSettings;
        private bool _isRememberDeviceOnHold;
        private DateTime _holdStartTime;

        private AudioDeviceTarget _ringbackTarget;
        private bool _isRingback;
        private bool _recordingOnDemand;
        private bool _isRecordingOn;
        private readonly IVdiModeService _vdiModeService;

        private string _ucId = string.Empty;
        private readonly Subject<float> _ringToneVolumeObservable = new Subject<float>();

        #endregion

        #region Services

        public IRingdownAttributeService RingdownAttributeService { get; }
        public IPrivacyService PrivacyService { get; }
        public IRecordingOnDemandService RecordingOnDemandService { get; }

        #endregion

        public RingDownViewModel(
            ILogService logService,
            IEventAggregator eventAggregator,
            IRefreshLoginService refreshLoginService,
            IGatewayService gatewayService,
            IAudioControl audioControl,
            IButtonBoardService buttonBoardService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ISoundPlayer soundPlayer,
            IAssemblyService assemblyService,
            IWarningToneService warningToneService,
            ICallHistoryService callHistoryService,
            IAudioDeviceManager audioDeviceManager,
            IButtonStore buttonStore,
            IWaveFileExpirationManager waveFileExpiringTimer,
            ITranscriptionService transcriptionService,
            IRingdownAttributeService ringdownAttributeService,
            IRingDownActivityRecordService activityRecordService,
            IPrivacyService privacyService,
            IInvitationService invitationService,
            IDispatcherProvider dispatcherProvider,
            IDialogService dialogService,
            ITaskFactory taskFactory,
            IProtobufService protobufService,
            INotificationService notificationService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            ICloudHubService cloudHubService,
            IPaginationFloatManager paginationFloatManager,
            IRecordingOnDemandService recordingOnDemandService,
            IUIClickModeService uiClickModeService,
            IVdiModeService vdiModeService)
            : base(
                logService,
                gatewayService,
                audioControl,
                buttonBoardService,
                applicationSettingsCacheService,
                userPreferenceCacheService,
                refreshLoginService,
                assemblyService,
                buttonStore,
                waveFileExpiringTimer,
                audioDeviceManager,
                invitationService,
                dispatcherProvider,
                taskFactory,
                protobufService,
                eventAggregator,
                notificationService,
                buttonBoardPreferenceCacheService,
                cloudHubService,
                paginationFloatManager,
                uiClickModeService)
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

            State = RingDownState.Offline;
            PreviousState = RingDownState.Offline;

            MuteAttributeVolume = new DelegateCommand(() => RingToneVolume = 0);
            MaxAttributeVolume = new DelegateCommand(() => RingToneVolume = RingtoneVolumeDefault);

            IsLatching = true;
            ConnectButtonCommand = new DelegateCommand(Connect);

            InvokeAction = o => Invoke(o == null ? RingDownInvokeMode.Normal : RingDownInvokeMode.Modified, InvokeSource.Internal, o as AudioDeviceTarget?);

            HoldCommand = new DelegateCommand(() =>
            {
                AudioDeviceManager.HoldRingDown = true;
                Invoke(RingDownInvokeMode.Normal, InvokeSource.Internal);
            });

            ReleaseCommand = new DelegateCommand(() =>
            {
                UIClickModeService.ChangeMode(UIClickMode.Primary);
                Invoke(RingDownInvokeMode.Release, InvokeSource.Internal);
            });

            InvokeSignalCommand = new DelegateCommand(() => InvokeSignal(_soundPlayer));

            // Volume changes are throttled to one second, so dragging a slider sends one update to
            // the server with the last value, not one per step.
            _ringToneVolumeObservable.Throttle(TimeSpan.FromMilliseconds(1000))
                .Subscribe(ringToneVolume =>
                {
                    UpdateRingToneVolume(ringToneVolume);
                });

            ToggleRecordOnDemandCommand = new DelegateCommand<ToggleRecordingFrom?>(source =>
            {
                ToggleRecording(source, false);
            });
        }

        private void Connect()
        {
            if (State.IsIdle || State.IsURing || State.IsPRing || State.IsUHold || State.IsUBusy)
            {
                Invoke(RingDownInvokeMode.Normal, InvokeSource.Internal);
            }
        }

        public DateTime HoldStartTime
        {
            get => _holdStartTime;
            set => SetProperty(ref _holdStartTime, value);
        }

        /// <summary>
        /// If the server rejects the new volume, RingToneVolume goes back to the stored button
        /// value; the button value changes only on success.
        /// </summary>
        private async Task UpdateRingToneVolume(float ringToneVolume)
        {
            var userbutton = new userButtonArr
            {
                Id = this.Button.Id,
                RingToneVolume = ringToneVolume
            };

            var query = new Dictionary<string, string>
            {
                {"action", "user"},
                {"cmd", "V3Button" }
            };

            var result = await ProtobufService.PutAsync<userButtonArrList>(query, userbutton);
            LogSettingsResult(result);

            if (result.IsSuccessStatusCode)
            {
                this.Button.RingToneVolume = ringToneVolume;
            }
            else
            {
                RingToneVolume = this.Button.RingToneVolume;
            }
        }

        #region Commands

        public ICommand ConnectButtonCommand { get; }
        public ICommand HoldCommand { get; }
        public override ICommand ReleaseCommand { get; }
        public ICommand InvokeSignalCommand { get; }
        public ICommand MuteAttributeVolume { get; }
        public ICommand MaxAttributeVolume { get; }

        #endregion

        #region Properties

        public const float RingtoneVolumeDefault = 50;

        public bool Privacy
        {
            get => _privacy;
            set
            {
                if (SetProperty(ref _privacy, value))
                {
                    if (GatewayInitialized)
                    {
                        GatewayService.SetPrivacy(this.Button, Privacy);
                        _logService.Kpi($"Privacy Toggle {(value ? "On" : "Off")} used");
                    }
                }
            }
        }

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
        /// Changes made while settings are applied, or equal to the stored button value, are not
        /// sent to the server.
        /// </summary>
        public float RingToneVolume
        {
            get => _ringToneVolume;
            set
            {
                if (SetProperty(ref _ringToneVolume, value))
                {
                    if (Button.RingToneVolume != value)
                    {
                        _logService.Kpi($"Ring Volume adjusted");
                        if (!_applyingSettings)
                        {
                            _ringToneVolumeObservable.OnNext(value);
                        }
                    }
                }
            }
        }

        public string RingTone { get; set; }

        public string RingCadence { get; set; }

        public bool IsConnected { get; set; }

        public RingDownState PreviousState { get; set; }

        /// <summary>
        /// PreviousState, call-well readiness and the activities list change only when the state
        /// really changes; the hold start time and the board update run on every set, even with the
        /// same value.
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
                    // Each set of an inbound hold state reloads the remember-device preference and
                    // resets the hold start time.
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

        public List<string> PreviousFarEndActiveUsers { get; private set; }
        /// <summary>
        /// Each set moves the old list into PreviousFarEndActiveUsers, so the two lists always hold
        /// the last two updates.
        /// </summary>
        public List<string> FarEndActiveUsers
        {
            get => _farEndActiveUsers;

            private set
            {
                PreviousFarEndActiveUsers = FarEndActiveUsers;
                _farEndActiveUsers = value;
            }
        }

        public override bool IsBusy => State.IsAllBusy;

        public override bool WasBusy => PreviousState != null && PreviousState.IsAllBusy;

        #endregion

        /// <summary>
        /// _applyingSettings stops the volume loaded here from being sent back to the server. A
        /// ring tone or cadence that is empty or the text "null" falls back to the service default.
        /// </summary>
        public override void InitializeUserInterface(UserInfo userInfo, ButtonArr buttonArr)
        {
            _applyingSettings = true;
            base.InitializeUserInterface(userInfo, buttonArr);
            RingToneVolume = Button.RingToneVolume;
            RingTone = !string.IsNullOrEmpty(Button.RingTone) && !string.Equals(Button.RingTone?.ToLower(), "null") ? Button.RingTone : RingdownAttributeService.DefaultRingTone;
            RingCadence = !string.IsNullOrEmpty(Button.RingCadence) && !string.Equals(Button.RingCadence?.ToLower(), "null") ? Button.RingCadence : RingdownAttributeService.DefaultRingCadence;
            _applyingSettings = false;
        }

        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            var cache = new RingDownCloudHubButtonCache(this);
            cache.Sync(cloudHubService);
            return cache;
        }

        public override void Dispose()
        {
            base.Dispose();
            _soundPlayer.StopNotification(C9RefNum);
            _soundPlayer.StopRingBack(C9RefNum);
            StopRingbackTone();
        }

        #region Transition Related

        public override ITraderButtonStateCache GenerateStateCache()
        {
            return new TraderButtonStateCache<RingDownState>(State, State, ButtonLabel, GetVolume(), AudioDeviceType, ShowPrivacyLock, Priority, this, false);
        }

        public override IConnectionState GetCurrentState()
        {
            return State;
        }

        public override IConnectionState GetPreviousState()
        {
            return PreviousState;
        }

        public override bool GetPrivacy()
        {
            return Privacy;
        }

        public override void UpdateActivitiesOnFloat()
        {
            var shouldShow = AllowFloat && State.IsInActivities();
            PaginationFloatManager.SetItem(this, shouldShow);
        }

        public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true)
        {
            Privacy = privacy;
            Volume = GetVolumeFromSettings();
            RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
            _isRecordingOn = InitiallyRecorded;
            if (initGateway)
                GatewayService.SubscribeToChannel(this.Button, Volume, globalMute, privacy, enableAudiohistory, _isRecordingOn);

            GatewayInitialized = true;
        }

        /// <summary>
        /// Only files whose name starts with "sVC", on this button's device and while busy, start a
        /// new transcription request and activity record.
        /// </summary>
        public override void OnWaveFileExpired(object sender, WaveFileExpiredArgs args)
        {
            if (!args.FileName.StartsWith("sVC"))
                return;

            if (AudioDeviceType != args.AudioDeviceTarget || !IsBusy)
                return;

            // Transcription Records
            _transcriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel,
                Path.GetFileNameWithoutExtension(args.FileName),
                EndUsers.Select(x => x.Name).ToList(),
                CallType.RingDown);

            // Activity Records.
            _activityRecordService.RolloverRecordingFileNotification(Button,
                args.AudioDeviceTarget,
                args.FileName,
                EndUsers,
                _myGroupId,
                _ucId,
                LastReceivedSo.DeviceFailureFlag);
        }

        /// <summary>
        /// Runs on every socket update for this line. Updates from a session set that does not
        /// include this user are ignored.
        /// </summary>
        public override void SoUpdated(SocketObject socketObject)
        {
            var validSessions = socketObject.NonGatewaySessions().ToArray();
            var me = validSessions.FirstOrDefault(x => x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));

            if (me == null)
            {
                return;
            }

            // The far-end user list must be set before ActiveUsersChanged, which compares it with
            // the list it replaces.
            FarEndActiveUsers = validSessions.Where(x => !x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase) && x.Ch.Equals(Active)).Select(m => m.Uname).ToList();
            var activeUsersChanged = ActiveUsersChanged();

            EndUsers = EndUsersFromSo(socketObject, UserInfo);

            _myGroupId = me.Gid;

            Signal = me.Sig != null && me.Sig.Equals(SignalOn);
            IsMuted = me.Mute != null && me.Mute.Equals(MuteOn);

            // Conference sessions are left out of the set used for the gateway-only privacy check.
            var sessionsToProcess = socketObject.Sessions.Where(x => !x.Pid.Contains(C9_CONF)).ToArray();

            var selfActive = me.Ch.Equals(Active);
            var selfHold = selfActive && (me.Hold == HoldOn);
            var sharedgw = socketObject.IsSharedGateway(me);
            var peerActive = (sharedgw ? socketObject.PeersSharedGateway(me).ToList() : socketObject.Peers(me).ToList()).Any(x => x.Ch.Equals(Active));
            var peerPrivate = socketObject.PeersPrivate(me);
            var peerHold = socketObject.PeersHold(me);

            var farSessions = (sharedgw ? socketObject.FarEndUserSharedGatewaySessions(me).ToList() : socketObject.FarEndUserSessions(me).ToList());
            // On a shared gateway the far end is taken as present even with no far sessions
            // counted.
            var hasFarEnd = farSessions.Any() || sharedgw; //if the socket hub is sharedgateway, just marked non-gateway connections exist until we can count them.

            var farActiveSessions = farSessions.Where(s => s.Ch.Equals(Active)).ToList();
            var farActive = farActiveSessions.Any();

            var gatewayOnlyFarActive = sessionsToProcess.Any(x => x.Gid != null && x.Gid.Equals(me.Gid) && x.Fname.Equals(me.Fname) && x.Pri.Equals(PrivacyOn));
            var gatewaySession = socketObject.GatewaySession(me);

            bool isGatewayOnlyIRing = false;
            bool c9ConfHasOneActiveFarSession = false;
            if (gatewaySession != null)
            {
                IsGatewayButton = true;
                // The gateway-only ring needs exactly one active far session and an active gateway
                // channel; on a shared gateway the gateway mic must be on as well.
                isGatewayOnlyIRing = farActiveSessions.Count == 1 && gatewaySession.Ch.Equals(Active) &&
                                    (!sharedgw || gatewaySession.Mic.Equals(MicOn));

                var c9ConfSession = validSessions.FirstOrDefault(x => x.Pid.Contains(C9_CONF));
                if (c9ConfSession != null)
                {
                    c9ConfHasOneActiveFarSession = c9ConfSession.Mic.Equals(MicOn);
                }
            }

            try
            {
                TransitionState(selfActive, peerActive, hasFarEnd, farActive, selfHold, peerHold, me, socketObject, peerPrivate, activeUsersChanged, isGatewayOnlyIRing, c9ConfHasOneActiveFarSession);

                // Presence and the warning tone run later on the dispatcher, so they read the
                // State that TransitionState set.
                DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Make sure to set presence after the state has been transitioned.
                    SetPresence(State, socketObject, me);
                    //Warning Tone Session Dependent
                    this.IsWarningToneActivated = _warningToneService.UpdateSession(C9RefNum, State.IsIRing || State.IsGRing || State.IsAllBusy, Volume > 0, AudioDeviceType,
                        validSessions.Except(new List<Session>(){me}).ToList().Where(x => x.Ch == Active).ToList(), _isRecordingOn);
                })); // Directly update the ui, don't have to wait until the next cycle.
            }
            catch (Exception ex)
            {
                // Errors from the transition are logged with the flags that led to them, and the
                // update is dropped.
                var message = $"Broken State: {State}, OtherSide: {hasFarEnd}, MeActive:{selfActive}, neighborActive:{peerActive}, farMic: {farActive}, nearPrivacy: {gatewayOnlyFarActive}";
                _logService.Error(ex, message);
            }
        }

        private void TransitionState(bool selfActive, bool peerActive, bool hasFarEnd, bool farActive, bool selfHold, bool peerHold, Session mySession, SocketObject socketObject, bool peerPrivate, bool activeUserChanged, bool gatewayOnlyFarActive, bool c9ConfMicOn)
        {
            var myPrivacyState = mySession.Pri.Equals(PrivacyOn);

            RingDownStateChange change;
            try
            {
                // The state machine decides the next state from the current State plus the session
                // flags; if it throws, the method returns before any side effect, so State, tones,
                // records and boards stay as they were for this update.
                change = RingDownStateMachine.GetState(new RingDownStatePreconditions(State, c9ConfMicOn, farActive, gatewayOnlyFarActive, hasFarEnd, peerActive, peerHold, selfActive, selfHold));
            }
            catch (Exception e)
            {
                _logService.Error(e, $"RingDown State Machine CurState={State}, NewState=EXCEPTION, selfActive={selfActive}, peerActive={peerActive}, hasFarEnd={hasFarEnd}, farActive={farActive}, selfHold={selfHold}, peerHold={peerHold}, gatewayOnlyFarActive={gatewayOnlyFarActive}, c9ConfMicOn={c9ConfMicOn} c9RefNum={socketObject.SoName}");
                return;
            }

            var oldState = State;

            // State is assigned before anything else so that PreviousState, the call-well
            // notification and the activities list are updated through the setter before the
            // checks below read them.
            State = change.State;

            // A muted channel is unmuted when the line drops back to offline or idle from any
            // other state, so the next call does not start muted.
            if (!PreviousState.IsOffline && !PreviousState.IsIdle)
            {
                if (State.IsOffline || State.IsIdle)
                {
                    if (IsMuted)
                    {
                        GatewayService.MuteChannel(C9RefNum, false);
                    }
                }
            }

            CanHold = State.IsAllBusy && !peerActive;

            var privacyState = RingDownPrivacyStateMachine.GetPrivacy(
                new RingDownPrivacyPreconditions(selfActive, peerActive, myPrivacyState, peerPrivate));

            _canClickButton = privacyState.CanClickButton;

            // Privacy and recording on demand are reset to their defaults only on the step from a
            // non-idle, non-offline state into idle or offline, not on every idle update.
            if (State.IsIdle || State.IsOffline)
            {
                if (!oldState.IsIdle && !oldState.IsOffline)
                {
                    if (PrivacyService.IsPrivacyEnabled)
                    {
                        Privacy = PrivacyService.IsPrivacyDefaultOn;
                    }

                    if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(this))
                    {
                        RecordingOnDemand = RecordingOnDemandService.RecordingOnDemandDefaultOnForButton(this);
                        _isRecordingOn = InitiallyRecorded;
                    }
                }
            }

            // When idle the lock shows the user's own privacy choice; in every other state it
            // follows the privacy state machine.
            ShowPrivacyLock = State.IsIdle ? Privacy : privacyState.DisplayLock;

            if (change.Actions.Contains(RingDownTransitionAction.UcidCreate))
            {
                _ucId = _activityRecordService.SetGatewayUcId(Button.C9RefNum);
            }

            // The activity record is updated on every session update, not only on a transition, so
            // it always gets the action list, even when that list is empty.
            _activityRecordService.UpdateRingDownActivityRecord(State, Button, change.Actions, socketObject, _previousDeviceTarget,
                AudioDeviceType, socketObject.EndUsersAr(mySession), _ucId, activeUserChanged, _isRecordingOn);

            //this condition should occur on a transition and not on every so update.
            if (change.Actions.Contains(RingDownTransitionAction.ArStartInit))
            {
                UpdateTargetDevice();
            }

            if (change.Actions.Contains(RingDownTransitionAction.ArStartAccept) ||
                change.Actions.Contains(RingDownTransitionAction.ArStartHold) ||
                change.Actions.Contains(RingDownTransitionAction.ArStartBarge) ||
                change.Actions.Contains(RingDownTransitionAction.ArConnect))
            {
                DeviceInUse = true;
            }

            // Releasing the device has to clear DeviceInUse before UpdateTargetDevice runs,
            // because UpdateTargetDevice returns early while the device is in use.
            if (change.Actions.Contains(RingDownTransitionAction.ArStopAuto) ||
                change.Actions.Contains(RingDownTransitionAction.ArStopUser) ||
                change.Actions.Contains(RingDownTransitionAction.ArStopHold) ||
                change.Actions.Contains(RingDownTransitionAction.ArStopPeer))
            {
                DeviceInUse = false;
                // Update the target device to the current audio settings when the device is released.
                UpdateTargetDevice();
            }

            if (change.Actions.Contains(RingDownTransitionAction.UcidClear))
            {
                _ucId = string.Empty;
            }

            // These names come from EndUsers, which SoUpdated sets before this method runs, so
            // history and transcription see this update's far end.
            List<string> farEndActiveUsers = this.EndUsers.Select(x => x.Name).ToList();
            _callHistoryService.UpdateRingDownHistory(C9RefNum, CallHistoryLabel, oldState, State, GetCurrentSubscribers(socketObject), farEndActiveUsers, change.Actions, AllowPopupNotification, ButtonContentString);

            if (State.IsIRing || State.IsGRing ||
                (State.IsAllBusy && !string.IsNullOrEmpty(socketObject.RecFilename)))
            {
                _transcriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel, Path.GetFileNameWithoutExtension(socketObject.RecFilename),
                    farEndActiveUsers, CallType.RingDown);
            }

            // Auto signal only fires on the first step out of idle into a ringing or busy state,
            // so repeated updates in the same state do not signal again.
            if (oldState.IsIdle)
            {
                if (State.IsIRing || State.IsGRing || State.IsAllBusy)
                {
                    if (AutoSignal)
                    {
                        InvokeAutoSignal(_soundPlayer);
                    }

                    if (IsGatewayButton)
                    {
                        _logService.Kpi($"Auto Signal {(AutoSignal ? "On" : "Off")} used");
                    }
                }
            }

            if (!oldState.IsIdle && !oldState.IsOffline)
            {
                if (State.IsIdle || State.IsOffline)
                {
                    StopSignal(_soundPlayer, true);
                }
            }

            // An automatic release is sent through the button store with no device, as if the user
            // had released the line.
            if (change.Actions.Contains(RingDownTransitionAction.AutoDropButtonStore))
            {
                ButtonStore.OnConnectionStrategyInvoke<RingDownConnection, RingDownConnectionResult>(new RingDownConnectionRequest(
                    InvokeSource.Automatic,
                    AudioDeviceManager,
                    this, RingDownInvokeMode.Release, null, RecordingOnDemand));
            }

            ButtonBoardService.UpdateButton(this.C9RefNum, State, oldState, this.ButtonLabel, this.Volume, this.AudioDeviceType, this.Priority, ShowPrivacyLock);

            // Stopping runs before playing so that when both actions come in one change the
            // ringback ends up playing.
            if (change.Actions.Contains(RingDownTransitionAction.StopRing))
            {
                StopRingbackTone();
            }

            if (change.Actions.Contains(RingDownTransitionAction.PlayRing))
            {
                PlayRingbackTone();
            }

            if (change.Actions.Contains(RingDownTransitionAction.PlayRung))
            {
                _soundPlayer.PlayNotification(new RingDownURingTone(RingTone, RingCadenceExtensions.Cadence(RingCadence), RingToneVolume, C9RefNum, Priority));
            }

            // The incoming-call toast is closed together with the ring, so it does not stay on
            // screen after the call is answered or dropped.
            if (change.Actions.Contains(RingDownTransitionAction.StopRung))
            {
                StopRung();
                _eventAggregator.GetEvent<IncomingCallCloseToast>().Publish(new IncomingCallCloseToastInfo(C9RefNum));
            }

            if (change.Actions.Contains(RingDownTransitionAction.ReceiveCall))
            {
                // The caller shown is the first active session other than mine; with none, the
                // button text is used, and an empty string if that is null too.
                var farUser = socketObject.Sessions.FirstOrDefault(x => x.Id != mySession.Id && x.Ch.Equals(Active));
                _eventAggregator.GetEvent<IncomingCall>()?.Publish(new IncomingCallInfo(CallType.RingDown, C9RefNum, ButtonLabel, (farUser != null ? farUser.Uname : ButtonContentString) ?? "", AllowPopupNotification, true));

                UpdateTargetDevice();
            }
        }

        private void StopRung()
        {
            _soundPlayer.StopNotification(C9RefNum);
        }

        /// <summary>
        /// Returns true only when the far-end user set differs from the last update, in count or in
        /// names, ignoring order. Either list being null, for example on the first update, counts
        /// as no change.
        /// </summary>
        private bool ActiveUsersChanged()
        {
            if (FarEndActiveUsers == null || PreviousFarEndActiveUsers == null)
            {
                return false;
            }

            if (FarEndActiveUsers.Count == 0 && PreviousFarEndActiveUsers.Count == 0)
            {
                return false;
            }

            if (FarEndActiveUsers.Count != PreviousFarEndActiveUsers.Count)
            {
                return true;
            }

            if (!FarEndActiveUsers.OrderBy(t => t).SequenceEqual(PreviousFarEndActiveUsers.OrderBy(t => t)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists the other users whose mic is on. Gid must parse as an int or int.Parse throws.
        /// </summary>
        public static List<FarEndUserInformation> EndUsersFromSo(SocketObject socketObject, UserInfo userInfo)
        {
            return socketObject.Sessions
                .Where(x => x.Uname != null && !x.Unamef.Equals(userInfo.UserName, StringComparison.InvariantCultureIgnoreCase) && x.Mic.Equals(MicOn))
                .Select(e => new FarEndUserInformation () { Name = e.Uname, GroupId = int.Parse(e.Gid), FirmName = e.Fname }).ToList();
        }

        protected override ButtonUser GetButtonUser(Session session, BtnInfo info)
        {
            return new ButtonUser(info != null ? $@"{info.FirstName} {info.LastName}" : $@"{session.FirstName} {session.Uname}", session.Ch == Active, _warningToneService.IsRingDownSessionWarningToneActivated(session, State), false, false, false);
        }

        /// <summary>
        /// Participants and the button text are rebuilt from nothing on every call; when offline
        /// they stay empty.
        /// </summary>
        private void SetPresence(RingDownState newState, SocketObject socketObject, Session me)
        {
            // Update presence.
            Participants.Clear();
            ButtonContentString = string.Empty;

            if (newState.IsOffline)
            {
                return;
            }

            var nonGatewaySessions = socketObject.NonGatewaySessions().ToArray();

            Participants.AddRange(nonGatewaySessions.Where(x => !x.Id.Equals(UserInfo.SessionId, StringComparison.InvariantCultureIgnoreCase)));

            // On a shared line, sessions with connection type 4 or 5 are left out of the names
            // shown on the button.
            var peerEnduserSessions = socketObject.IsSharedC9(me) ? nonGatewaySessions.Where(x => !x.CType.Equals(4) && !x.CType.Equals(5)) : nonGatewaySessions;

            if (newState.IsIdle)
            {
                // Up to two subscribers are named; with three or more only the count is shown,
                // e.g. 5 gives "5 Subscribers".
                this.ButtonContentString = Participants.Count() <= 2
                    ? string.Join(", ", Participants.Take(2).Select(GetName))
                    : $@"{Participants.Count()} Subscribers";
            }
            else if (newState.IsIRing || newState.IsGRing || newState.IsAllBusy || newState.IsIHold || newState.IsPRing)
            {
                var sessions = peerEnduserSessions.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MicOn)).ToList();
                ButtonContentString = sessions.Count > 0 ? string.Join(", ", sessions.Take(2).Select(GetName)) : string.Empty;
            }
            else if (newState.IsUBusy || newState.IsUHold)
            {
                // If any peer in my group is private and on mic, only my group's mic-on sessions
                // are shown; otherwise all mic-on peers.
                var allPeerGroupSessions = peerEnduserSessions.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MicOn) && x.Pri.Equals(PrivacyOn) && x.Gid.Equals(me.Gid)).ToList();
                var peerGroupSessions = allPeerGroupSessions.Count > 0 ? peerEnduserSessions.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MicOn) && x.Gid.Equals(me.Gid)).ToList() : peerEnduserSessions.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MicOn)).ToList();
                ButtonContentString = peerGroupSessions.Count <= 2 ? string.Join(", ", peerGroupSessions.Select(x => x.Uname)) : $"{peerGroupSessions.Count} on Group call";
            }
            else if (newState.IsURing)
            {
                var farEnd = peerEnduserSessions.FirstOrDefault(x => x.Mic.Equals(MicOn));
                if (farEnd != null)
                {
                    ButtonContentString = farEnd.Uname;
                }
            }
        }

        /// <summary>
        /// In standard VDI the tone is played by the gateway and the device is kept so the same
        /// device can be stopped later; otherwise the local sound player plays it.
        /// </summary>
        private void PlayRingbackTone()
        {
            if (_vdiModeService.VdiMode == VdiMode.StandardVdi)
            {
                this.GatewayService.StartPlayToneOnVDI(0, 0, this.AudioDeviceType);
                _ringbackTarget = AudioDeviceType;
            }
            else
            {
                var deviceName = this.AudioDeviceManager.GetDeviceName(AudioDeviceType);

                if (!this._ringbackTonePlayer.AudioDeviceNames.Contains(deviceName))
                {
                    _logService.Warn($"{deviceName} can not be found in ring back tone player list.");
                }

                this._soundPlayer.PlayRingBack(AudioDeviceType, new RingBackTone(RingBackTone, DrameNix.Common.Components.Ringer.RingCadence.OneTwo, 100, C9RefNum, AudioDeviceType));
            }

            _isRingback = true;
        }

        /// <summary>
        /// Clears the ringback flag first, so SetDeviceFromSo sees no tone playing even if stopping
        /// fails.
        /// </summary>
        public void StopRingbackTone()
        {
            _isRingback = false;
            if (_vdiModeService.VdiMode == VdiMode.StandardVdi)
            {
                this.GatewayService.StopPlayToneOnVDI(_ringbackTarget);
                _ringbackTarget = AudioDeviceType;
            }
            else
            {
                this._soundPlayer.StopRingBack(C9RefNum);
            }
        }

        public override void ShowAdvancedSettings()
        {
            var settings = new RingDownSettings(this, this._logService, CloudHubService);
            DialogParameters p = new DialogParameters { { "settings", settings } };

            this._logService.Kpi("Ringdown Advanced Settings used");
            this._dialogService.ShowDialog("AdvancedSettings", p, null);
        }

        public override bool GetIsReadyForCallWell() => State.IsCallWellReady();

        public override void ApplySettings(Settings settings)
        {
            if (!(settings is RingDownSettings s))
                return;

            _applyingSettings = true;

            if (s.Label != ButtonLabel)
            {
                ButtonLabel = s.Label;
                Button.ButtonLabel = ButtonLabel;
                ButtonLabelChanged();
            }
                
            RingTone = s.RingTone;
            RingCadence = s.RingCadence;
            RingToneVolume = s.RingToneVolume;

            if (RingToneVolume <= 0)
                StopRung();

            AutoSignal = s.AutoSignal;
            AllowFloat = s.Float;
            AllowPopupNotification = s.PopUp;
            Priority = s.Priority;

            _applyingSettings = false;

            CloudHubService.UpdateButton(this);
        }

        private void TryUpdateIsReady(RingDownState oldState, RingDownState newState)
        {
            var oldIsCallWellReady = oldState.IsCallWellReady();
            var newIsCallWellReady = newState.IsCallWellReady();

            if (oldIsCallWellReady != newIsCallWellReady && newIsCallWellReady)
            {
                ButtonStore.NotifyCallWellReady(this);
            }
        }

        private void TryUpdateActivitiesList(RingDownState oldState, RingDownState newState)
        {
            var wasInActivities = oldState.IsInActivities();
            var isInActivities = newState.IsInActivities();
            CanAddIntoActivity = isInActivities;

            // Update activities at the rule level.
            if (AllowFloat && wasInActivities != isInActivities)
            {
                PaginationFloatManager.SetItem(this, isInActivities);
            }
        }

        protected override void VolumeChanged(int oldVolume, int newVolume)
        {
            if (oldVolume != newVolume)
            {
                ButtonBoardService.UpdateButton(this.C9RefNum, State, PreviousState, this.ButtonLabel, newVolume, this.AudioDeviceType, this.Priority, ShowPrivacyLock);
                CloudHubService.UpdateButton(this);
                CloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);
            }

            // The warning tone is only updated when the volume goes from zero to non-zero or back,
            // e.g. 0 to 30, not 30 to 40.
            if (oldVolume == 0 && newVolume == 0 || oldVolume != 0 && newVolume != 0)
                return;

            //Warning Tone Device Volume
            var sessions = this.Participants.ToList();
            this.IsWarningToneActivated = _warningToneService.UpdateSession(this.C9RefNum, State.IsIRing || State.IsGRing || State.IsAllBusy, this.Volume > 0, this.AudioDeviceType,
                sessions.Where(x => x.Ch == Active).ToList(), _isRecordingOn);
        }

        /// <summary>
        /// With push-to-talk the device is taken from the session's device code; an unknown code
        /// keeps the current device.
        /// </summary>
        protected override void SetDeviceFromSo(Session me)
        {
            // When on hold, don't do anything, keep the current device.
            if (me.Hold == HoldOn)
                return;

            if (PushToTalk)
            {
                DeviceInUse = true;

                var deviceTarget = AudioDeviceType;
                if (me.Dev == "mic")
                {
                    deviceTarget = AudioDeviceTarget.Mic;
                }
                else if (me.Dev == "lhs")
                {
                    deviceTarget = AudioDeviceTarget.Speaker;
                }
                else if (me.Dev == "rhs")
                {
                    deviceTarget = AudioDeviceTarget.Headphone;
                }

                _previousDeviceTarget = AudioDeviceType;

                // Ringback is stopped on the old device and started again on the new one, so the
                // tone follows the switch.
                if (deviceTarget != AudioDeviceType)
                {
                    var playingTone = _isRingback;
                    if (playingTone)
                        StopRingbackTone();

                    AudioDeviceType = deviceTarget;

                    if (playingTone)
                        PlayRingbackTone();
                }
            }
        }

        /// <summary>
        /// The device is not changed while in use, or on inbound hold when the user chose to keep
        /// the device on hold.
        /// </summary>
        private void UpdateTargetDevice()
        {
            if (this.DeviceInUse)
            {
                return;
            }

            // Keep the ring down on the currently selected device if keep ring down on hold is enabled.
            if (State.IsIHold && IsRememberDeviceOnHold)
            {
                return;
            }

            AudioDeviceType = AudioDeviceManager.GetTargetDevice(CallType);
        }

        protected override void ToggleMuteChannel()
        {
            // Do not toggle if in hold
            if (!State.IsIHold)
            {
                base.ToggleMuteChannel();
            }
        }

        #endregion

        #region Connection Controller

        public override CallType CallType => CallType.RingDown;

        public override int SortPriority => 1;

        #endregion

        #region Button Store

        public override void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null)
        {
            Invoke(connect == null ? RingDownInvokeMode.Normal : (connect.Value ? RingDownInvokeMode.Modified : RingDownInvokeMode.Release), InvokeSource.Diagnostic, device);
        }

        public override bool IsOffline => State?.IsOffline ?? true;

        public ICommand ToggleRecordOnDemandCommand { get; }

        /// <summary>
        /// Runs on the gateway queue and makes no change while the line rings inbound.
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

        public void ApplyPrivacySettings(bool privacy)
        {
            Privacy = privacy;
            Connect();
        }

        public override void SetOffline()
        {
            base.SetOffline();
            State = RingDownState.Offline;
        }

        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isKeyDown)
            {
                Invoke(RingDownInvokeMode.Normal, InvokeSource.Hardware, audioDeviceTarget);
            }

            return false;
        }


        /// <summary>
        /// Presses are ignored while offline, while the gateway reconnects, or when privacy does
        /// not allow clicking.
        /// </summary>
        public void Invoke(RingDownInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            _logService.Info($"Button pressed state={State}");

            if (!_canClickButton || State.IsOffline || GatewayService.Reconnecting)
            {
                _logService.Info($"Button ignored state={State} _canClickButton={_canClickButton}");
                return;
            }

            // With hold armed, a normal press becomes a hold if allowed; if busy and hold is not
            // allowed, the hold flag is cleared and the press is dropped.
            if (invokeMode == RingDownInvokeMode.Normal && AudioDeviceManager.HoldRingDown)
            {
                if (CanHold)
                {
                    invokeMode = RingDownInvokeMode.Hold;
                    _logService.Info($"Invoke mode=Hold");
                }
                else if (State.IsAllBusy)
                {
                    AudioDeviceManager.HoldRingDown = false;
                    _logService.Info("HoldRingDown=False");
                    return;
                }
            }

            ButtonStore.OnConnectionStrategyInvoke<RingDownConnection, RingDownConnectionResult>(new RingDownConnectionRequest(
                invokeSource,
                AudioDeviceManager,
                this, invokeMode, audioDeviceTarget, RecordingOnDemand)
            {
                ExecuteResult = r =>
                {
                    if (r.ToConnect != null)
                    {
                        if (r.IsSwitchingDevice)
                        {
                            _logService.Info($"Calling GatewayService.SwitchDevice Device={r.ToConnect.Device}, C9RefNum={this.Button.C9RefNum}");
                            GatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
                        }
                        else
                        {
                            _logService.Info($"Calling GatewayService.RingDownConnect Device={r.ToConnect.Device}, C9RefNum={this.Button.C9RefNum}");

                            // Recording is set on the channel before connecting, so the call
                            // starts with the chosen recording state.
                            if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(this))
                            {
                                GatewayService.EnableRecordingForChannel(Button.C9RefNum, r.RecordingOnDemand);
                                _isRecordingOn = r.RecordingOnDemand;
                            }

                            GatewayService.RingdownConnect(Button.C9RefNum, true, Privacy, HoldTypeEnum.BargeGw, r.ToConnect.Device);

                            // A muted channel is unmuted when connecting, so a new call is not
                            // muted.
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

        public void RecordingOnDemandChanged(SocketObject socketObject)
        {
            var validSessions = socketObject.NonGatewaySessions().ToArray();
            var mySession = validSessions.FirstOrDefault(x => x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));
            _activityRecordService.RecordingOnDemandChanged(Button, _previousDeviceTarget,
                socketObject, socketObject.EndUsersAr(mySession), _ucId);

            _isRecordingOn = !string.IsNullOrEmpty(socketObject.RecFilename);

            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                //Warning Tone Device Volume
                this.IsWarningToneActivated = _warningToneService.UpdateSession(C9RefNum, State.IsIRing || State.IsGRing || State.IsAllBusy, Volume > 0,AudioDeviceType,
                validSessions.Except(new List<Session>(){mySession}).ToList().Where(x => x.Ch == Active).ToList(), _isRecordingOn);
            })); // Directly update the ui, don't have to wait until the next cycle.
        }

        public bool CanToggleRecordingOnDemand()
        {
            return RecordingOnDemandService.RecordingOnDemandEnabledForButton(this) && !State.IsIRing && !State.IsOffline;
        }

        /// <summary>
        /// When not connected, toggling recording connects the line with the new setting; when
        /// connected, only channel recording changes.
        /// </summary>
        public void ToggleRecording(ToggleRecordingFrom? source, bool fromCloudHub)
        {
            if (!CanToggleRecordingOnDemand())
            {
                return;
            }

            RecordingOnDemand = !RecordingOnDemand;

            _logService.Kpi($"Recording Toggle {(RecordingOnDemand ? "on" : "off")} for Ringdown used from {(source.HasValue ? Enum.GetName(typeof(ToggleRecordingFrom), source) : "unknown")}");

            if (State.IsIdle || State.IsURing || State.IsPRing || State.IsUHold || State.IsUBusy)
            {
                Invoke(RingDownInvokeMode.Normal, fromCloudHub ? InvokeSource.Hardware : InvokeSource.Internal);
            }
            else
            {
                GatewayService.EnableRecordingForChannel(Button.C9RefNum, RecordingOnDemand);
            }
        }

        public void OnLogOff()
        {
            _activityRecordService.TryAddLogOffActivityRecord(this.Button, this.AudioDeviceType, LastReceivedSo,
                EndUsersFromSo(LastReceivedSo, UserInfo));
        }

        #endregion
    }
}
