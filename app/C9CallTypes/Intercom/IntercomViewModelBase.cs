/*
 * Shared base for intercom button view models: it holds the intercom connection state and reacts
 * to each state change. A change updates readiness, activity-list membership and pagination
 * floats, raises change notifications and pushes the button to the cloud hub. Subclasses supply
 * the state transitions through Invoke and HardwarePress. The busy and idle states drive a
 * confirmation or error tone workflow. That workflow shares request flags and a cancellation
 * source with AudioConnected, and its callbacks run on the gateway queue. Volume, mute and audio
 * device changes are turned into gateway, intercom service and cloud hub calls.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using C9CloudHub.Contracts.Services;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace C9CallTypes.Intercom
{
    public abstract class IntercomViewModelBase : FocusableButtonViewModel, IIntercomViewModelBase
    {
        public abstract IntercomType IntercomType { get; }

        public IIntercomService IntercomService { get; }

        public override ICommand ReleaseCommand { get; }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override CallType CallType => CallType.Intercom;

        public IntercomState PreviousState { get; private set; }

        private IntercomState _state;

        /// <summary>
        /// State changes are detected with IConnectionState.AreEqual, so an equal state object does
        /// nothing. On a real change, PreviousState is recorded before the hooks run, and _state is
        /// still the old value while they run. ConnectionState and ClickHandlerMode are re-raised
        /// because both are derived from the new state.
        /// </summary>
        public IntercomState State
        {
            get => _state;
            protected set
            {
                if (!((IConnectionState)value).AreEqual(State))
                {
                    PreviousState = State;
                    TryUpdateIsReady(PreviousState, value);
                    TryUpdateActivitiesList(PreviousState, value);
                    SetProperty(ref _state, value);
                    RaisePropertyChanged(nameof(ConnectionState));
                    RaisePropertyChanged(nameof(ClickHandlerMode));
                    RefreshCloudHub();
                }
            }
        }

        public override IConnectionState GetCurrentState() => State;

        public override IConnectionState GetPreviousState() => PreviousState;

        public const string MicOn = "on";
        public const string MicMuted = "muted";
        public const string ChannelActive = "active";
        public const string ChannelIdle = "idle";
        public const string EstTrue = "true";
        protected const string C9_CONF = "c9conf";
        protected const string Gateway = "GATEWAY";
        protected bool IsPressedDown;

        private bool _hasConfirmationToneRequested;
        private bool _hasConfirmationOrErrorTonePlayed;
        private CancellationTokenSource _confirmationToneRequestTokenSource;
        protected AudioDeviceTarget _previousDeviceTarget;
        protected bool AutoAnswerInvoked;

        protected readonly ICallHistoryService CallHistoryService;
        protected readonly ITranscriptionService TranscriptionService;

        protected bool DeviceToggling;

        protected string UcId = string.Empty;

        protected IntercomViewModelBase(
                                        ILogService logService,
                                        IGatewayService gatewayService,
                                        IAudioControl audioControl,
                                        IButtonBoardService buttonBoardService,
                                        IApplicationSettingsCacheService applicationSettingsCacheService,
                                        IUserPreferenceCacheService userPreferenceCacheService,
                                        IRefreshLoginService refreshLoginService,
                                        IAssemblyService assemblyService,
                                        IButtonStore buttonStore,
                                        IWaveFileExpirationManager waveFileExpiringTimer,
                                        IAudioDeviceManager audioDeviceManager,
                                        IInvitationService invitationService,
                                        IDispatcherProvider dispatcherProvider,
                                        ITaskFactory taskFactory,
                                        IProtobufService protobufService,
                                        IEventAggregator eventAggregator,
                                        INotificationService notificationService,
                                        IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
                                        ICloudHubService cloudHubService,
                                        IPaginationFloatManager paginationFloatManager,
                                        IIntercomService intercomService,
                                        ICallHistoryService callHistoryService,
                                        ITranscriptionService transcriptionService,
                                        IUIClickModeService uiClickModeService)
            : base(logService,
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
            // Going through the State setter runs the change hooks. It leaves PreviousState
            // holding the prior unset value, so the next line explicitly resets PreviousState to
            // Offline.
            State = IntercomState.Offline;
            PreviousState = IntercomState.Offline;
            IntercomService = intercomService;
            CallHistoryService = callHistoryService;
            TranscriptionService = transcriptionService;
            // The list starts empty so GlobalMicMuteUsers is never null before something assigns
            // it.
            _globalMicMuteUsers = new List<string>();
            ReleaseCommand = new DelegateCommand(() => Invoke(IntercomInvokeMode.Release, InvokeSource.Ui));
        }

        public abstract ReceiveCallMode ReceiveCallState { get; set; }

        public abstract C9StateMachine.ClickHandlerMode ClickHandlerMode { get; protected set; }

        public abstract bool AllowMute { get; }

        public abstract void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null);

        protected abstract void TryUpdateIsReady(IntercomState oldState, IntercomState newState);

        /// <summary>
        /// Builds a session filter for one socket object: conference sessions, whose Uname starts
        /// with "c9conf", are excluded. A null or empty Uname is logged together with the socket
        /// object, but the predicate still returns true, so such sessions are kept.
        /// </summary>
        protected Func<Session, bool> FilterSoPredicate(SocketObject socketObject)
        {
            return x =>
            {
                // A null Uname makes the comparison null rather than true, so it falls through to
                // the empty-name check.
                if (x.Uname?.StartsWith(C9_CONF) == true) return false;

                if (string.IsNullOrEmpty(x.Uname))
                {
                    _logService.Warn($"Received a fake SO session with Uname=\"{x.Uname}\" and Uid=\"{x.Uid}\"");
                    _logService.Warn($"Affected SocketObject: {socketObject}");
                }

                return true;
            };
        }

        protected virtual void RefreshCloudHub(bool updateCallWell = false)
        {
            CloudHubService.UpdateButton(this, updateCallWell);
        }

        /// <summary>
        /// A null State counts as offline.
        /// </summary>
        public override bool IsOffline => State?.IsOffline ?? true;

        public override bool IsBusy => State.IsAllBusy || State.IsUBusy || State.IsIBusy;

        /// <summary>
        /// Null-guarded because PreviousState is unset until the first state change.
        /// </summary>
        public override bool WasBusy => PreviousState != null && (PreviousState.IsAllBusy || PreviousState.IsUBusy || PreviousState.IsIBusy);

        public override bool GetIsReadyForCallWell() => State.IsCallWellReady();

        /// <summary>
        /// CanAddIntoActivity is refreshed on every state change. The pagination float manager is
        /// told only when membership flips and floating is allowed. _previousInActivity is updated
        /// either way, so a flip that happens while AllowFloat is false is never reported later.
        /// </summary>
        private void TryUpdateActivitiesList(IntercomState oldState, IntercomState newState)
        {
            var isInActivity = newState.IsInActivities(IsPressedDown);
            CanAddIntoActivity = isInActivity;
            if (AllowFloat && _previousInActivity != isInActivity)
            {
                PaginationFloatManager.SetItem(this, isInActivity);
            }
            _previousInActivity = isInActivity;
        }

        /// <summary>
        /// RingtoneSilenced follows a volume of zero. The service is only told on edges: 5→0
        /// silences, 0→5 un-silences, and 3→5 makes neither call.
        /// </summary>
        protected override void VolumeChanged(int oldVolume, int newVolume)
        {
            if (oldVolume != newVolume)
            {
                CloudHubService.UpdateButton(this);
                CloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);
                RingtoneSilenced = newVolume == 0;
                if (newVolume == 0)
                {
                    IntercomService.IntercomSilenceURing(C9RefNum);
                }
                else if (oldVolume == 0)
                {
                    IntercomService.IntercomUnSilenceURing(C9RefNum);
                }
            }
        }

        /// <summary>
        /// Only applies to push-to-talk. DeviceInUse is set and the old target saved even when the
        /// session is null or its Dev is not "mic", "lhs" or "rhs". In that case AudioDeviceType
        /// keeps its value.
        /// </summary>
        protected override void SetDeviceFromSo(Session me)
        {
            if (PushToTalk)
            {
                DeviceInUse = true;
                _previousDeviceTarget = AudioDeviceType;
                switch (me?.Dev)
                {
                    case "mic":
                        AudioDeviceType = AudioDeviceTarget.Microphone;
                        break;
                    case "lhs":
                        AudioDeviceType = AudioDeviceTarget.LeftHandset;
                        break;
                    case "rhs":
                        AudioDeviceType = AudioDeviceTarget.RightHandset;
                        break;
                }
            }
        }

        public override IConnectionState ConnectionState => State;

        private bool _isIntercomMute;
        public bool IsIntercomMute
        {
            get => _isIntercomMute;
            set
            {
                // SetProperty returns true only on an actual change, so repeated assignments of
                // the same value do not refresh the cloud hub.
                if (SetProperty(ref _isIntercomMute, value))
                {
                    RefreshCloudHub();
                }
            }
        }

        private bool _isIntercomMuteExcluded;
        public bool IsIntercomMuteExcluded
        {
            get => _isIntercomMuteExcluded;
            set
            {
                if (SetProperty(ref _isIntercomMuteExcluded, value))
                {
                    RefreshCloudHub();
                }
            }
        }

        private List<string> _globalMicMuteUsers;
        /// <summary>
        /// Notification fires only when a different list reference is assigned. Adding to or
        /// removing from the existing list raises nothing.
        /// </summary>
        public List<string> GlobalMicMuteUsers
        {
            get => _globalMicMuteUsers;
            set => SetProperty(ref _globalMicMuteUsers, value);
        }

        public override int SortPriority => 2;

        protected override void ToggleMuteChannel()
        {
            if (AllowMute)
            {
                // Asks the gateway for the opposite of the current IsMuted value. IsMuted itself
                // is not changed here.
                GatewayService.MuteChannel(C9RefNum, !IsMuted);
            }
        }

        public override void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null)
        {
            // A null connect means a click, true a press and false a release, all tagged as coming
            // from the diagnostic processor.
            Invoke(
                (connect == null) ? IntercomInvokeMode.Click : (bool)connect ? IntercomInvokeMode.Press : IntercomInvokeMode.Release,
                InvokeSource.DiagnosticProcessor,
                device);
        }

        /// <summary>
        /// Lists far-end users from a socket object. Sessions with a null Uname are skipped.
        /// Sessions whose Unamef equals the local user name, compared case-insensitively, are also
        /// skipped. int.Parse throws if a remaining session's Gid is null or not numeric.
        /// </summary>
        public static List<FarEndUserInformation> EndUsersFromSo(SocketObject socketObject, UserInfo userInfo)
        {
            return socketObject.Sessions
               .Where((x) => x.Uname != null && !string.Equals(x.Unamef, userInfo.UserName, StringComparison.InvariantCultureIgnoreCase))
               .Select(e => new FarEndUserInformation
               {
                   Name = e.Uname,
                   GroupId = int.Parse(e.Gid),
                   FirmName = e.Fname,
               }).ToList();
        }

        protected void AlertIncomingCall(bool popUpEnabled, bool autoAnswer)
        {
            // Publication is queued on the UI dispatcher with BeginInvoke, so the caller does not
            // wait for subscribers. The last argument is true when the call will not be
            // auto-answered.
            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                EventAggregator.GetEvent<IgnorableIncomingCall>()?
                    .Publish(new IncomingCallInfo(CallType.Intercom,
                                                                    Button.C9RefNum,
                                                                    ButtonLabel,
                                                                    ButtonContentString,
                                                                    popUpEnabled,
                                                                    !autoAnswer));
            }));
        }

        /// <summary>
        /// The parameter C9RefNum hides the member of the same name, so every bare C9RefNum in this
        /// method is the argument. Button.C9RefNum is the button's own value. The
        /// _hasConfirmationToneRequested flag allows one request per busy period.
        /// </summary>
        protected void TryPlayConfirmationTone(string C9RefNum, bool isSipIntercom, bool gatewayPtt)
        {
            //play confirmation tone during PTT intercom to gateway
            if (isSipIntercom && State.IsAllBusy && gatewayPtt && !_hasConfirmationToneRequested)
            {
                _hasConfirmationToneRequested = true;
                _hasConfirmationOrErrorTonePlayed = false;
                // Any earlier request's source is cancelled before being replaced, so its
                // still-queued callback sees cancellation and plays nothing.
                _confirmationToneRequestTokenSource?.Cancel();
                _confirmationToneRequestTokenSource?.Dispose();
                _confirmationToneRequestTokenSource = new CancellationTokenSource();
                // Each callback captures its own source, so replacing the field later does not
                // change which cancellation this callback checks.
                var localToken = _confirmationToneRequestTokenSource;
                GatewayService.RunOnGatewayQueue(eventGateway =>
                {
                    if (localToken.IsCancellationRequested is false)
                    {
                        _logService.Kpi(($"Intercom Confirmation Tone Occurred on " + C9RefNum));
                        IntercomService.PlayConfirmationTone(C9RefNum, AudioDeviceType);
                    }
                    // Marked as played even if cancelled, so AudioConnected will not play a second
                    // tone for this request.
                    _hasConfirmationOrErrorTonePlayed = true;
                });
            }
            else if (State.IsAllBusy || State.IsIBusy)
            {
                // Reached for all-busy or I-busy whenever the gateway PTT conditions above do not
                // all hold. That includes a repeat call after the first branch already requested.
                // The flag then blocks it, so nothing happens.
                if (!_hasConfirmationToneRequested)
                {
                    _logService.Kpi(($"TryPlayConfirmationTone on " + Button.C9RefNum));
                    _hasConfirmationToneRequested = true;
                    _hasConfirmationOrErrorTonePlayed = false;
                    _confirmationToneRequestTokenSource?.Cancel();
                    _confirmationToneRequestTokenSource?.Dispose();
                    _confirmationToneRequestTokenSource = new CancellationTokenSource();
                    var localToken = _confirmationToneRequestTokenSource;
                    // Waits 6000 ms, then plays the error tone only if the request was not
                    // cancelled and the gateway reports no audio for the reference. Example: if
                    // audio connects after 2 s, AudioConnected cancels this source and plays the
                    // confirmation tone instead. If nothing connects, the error tone plays at
                    // about 6 s.
                    TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(6000), _confirmationToneRequestTokenSource.Token, _ =>
                    {
                        GatewayService.RunOnGatewayQueue(eventGateway =>
                        {
                            if (localToken.IsCancellationRequested is false)
                            {
                                if (!GatewayService.IsAnyAudioConnected(C9RefNum))
                                {
                                    _hasConfirmationOrErrorTonePlayed = true;
                                    _logService.Kpi($"Intercom Error Tone Occurred on " + C9RefNum);
                                    IntercomService.PlayErrorTone(AudioDeviceType, C9RefNum);
                                }
                            }
                        }
                        );
                    });
                }
            }
            else if (State.IsOffline || State.IsIdle || State.IsURing || State.IsIRing)
            {
                // Returning to offline, idle or a ringing state cancels any pending tone and
                // clears the flag, so the next busy period can request again.
                if (_hasConfirmationToneRequested)
                {
                    _confirmationToneRequestTokenSource?.Cancel();
                    _hasConfirmationToneRequested = false;
                }
            }
        }

        /// <summary>
        /// Plays the error tone when the gateway session's Statustype parses as an integer from 400
        /// to 599. For example, "486" plays it, while "200", "600" or non-numeric text do not.
        /// </summary>
        protected void CheckAndPlayErrorToneForGatewayReject(Session gatewaySession)
        {
            if (gatewaySession != null &&
                int.TryParse(gatewaySession.Statustype, out var eventNum) &&
                eventNum >= 400 && eventNum < 600
            )
            {
                _logService.Kpi($"Intercom Error Tone Occurred on " + C9RefNum);
                IntercomService.PlayErrorTone(AudioDeviceType, C9RefNum);
            }
        }

        protected void UpdateTargetDevice()
        {
            // A device taken from the session by SetDeviceFromSo is kept. The audio device
            // manager's default target is used only while no device is marked in use.
            if (!DeviceInUse)
            {
                AudioDeviceType = AudioDeviceManager.GetTargetDevice(CallType.Intercom);
            }
        }

        /// <summary>
        /// Completes a pending tone request when audio arrives before any tone has played.
        /// Cancelling the source stops both the delayed error tone and a still-queued confirmation
        /// callback, so only this confirmation tone plays.
        /// </summary>
        public override void AudioConnected()
        {
            if (_hasConfirmationToneRequested)
            {
                if (!_hasConfirmationOrErrorTonePlayed)
                {
                    _logService.Kpi(($"Intercom Confirmation Tone Occurred on " + C9RefNum));
                    _confirmationToneRequestTokenSource?.Cancel();
                    IntercomService.PlayConfirmationTone(C9RefNum, AudioDeviceType);
                    _hasConfirmationOrErrorTonePlayed = true;
                }
            }
        }

        public override void SetOffline()
        {
            base.SetOffline();
            // Assigning through the setter runs the change hooks only if the state was not already
            // offline.
            State = IntercomState.Offline;
        }

        /// <summary>
        /// Last activity membership that was checked; it lets TryUpdateActivitiesList act only on
        /// flips.
        /// </summary>
        private bool _previousInActivity = false;
        /// <summary>
        /// Acts on this button's own state. A release from the UI is sent only while U-busy, and
        /// otherwise nothing happens.
        /// </summary>
        public void IgnoreCallFromPopup(string c9Ref)
        {
            if (State.IsUBusy)
            {
                Invoke(IntercomInvokeMode.Release, InvokeSource.Ui);
            }
        }

        public abstract bool HardwarePress(bool isKeyDown,
                                                HardwareType hardwareType,
                                                bool isLatching = false,
                                                AudioDeviceTarget? audioDeviceTarget = null,
                                                bool fromFavorites = false);
    }
}
