/*
 * Base view model for an intercom button, built on the focusable button model; derived classes
 * supply the intercom type, the invoke and hardware-press behaviour, readiness rules and mute
 * permission. Every change of State flows through one setter that records the previous state,
 * updates readiness and the activities and float lists, raises change notices and pushes the
 * button to the cloud hub. Three fields are shared by TryPlayConfirmationTone and AudioConnected
 * so that a busy call gets at most one confirmation or error tone per request. Expired recording
 * files are routed to the transcription and activity record services while the button is busy on
 * the matching device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MineTra.Contracts;
using MineTra.Contracts.Gateway;
using MineTra.Contracts.Gateway.Models;
using QuabeVia.Components.ApiAnalytics;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using C9CallTypes.Intercom.Contracts.Services;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Concurrency;
using DrameNix.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using QuabeVia.Components.Transcription;
using C9StateMachine;
using Prism.Commands;
using Prism.Events;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts;

namespace QuabeVia.Components.DialBoard.Button
{
    public abstract class IntercomViewModelBase : FocusableButtonViewModel, IIntercomViewModelBase, IIgnorable
    {
        public const string MicOn    = "on";
        public const string MicMuted = "muted";
        public const string ChannelActive = "active";
        public const string ChannelIdle = "idle";
        public const string EstTrue = "true";

        protected const string C9_CONF = "c9conf";
        protected const string Gateway = "GATEWAY";

        private IntercomState _state;
        public abstract IntercomType IntercomType { get; }

        /// <summary>
        /// Set when a tone is requested for the current busy period and cleared when the state
        /// drops back to offline, idle or ringing, so the next busy period can request again.
        /// </summary>
        private bool _hasConfirmationToneRequested;
        /// <summary>
        /// Reset to false on each new request; set once a confirmation or error tone has played, so
        /// AudioConnected does not play a second tone.
        /// </summary>
        private bool _hasConfirmationOrErrorTonePlayed;
        /// <summary>
        /// Cancels the pending tone work of the current request; it is replaced on every new
        /// request, and its token is read when the delayed or queued work runs.
        /// </summary>
        private CancellationTokenSource _confirmationToneRequestTokenSource;

        /// <summary>
        /// Saved by SetDeviceFromSo before it overrides the device for push-to-talk.
        /// </summary>
        protected AudioDeviceTarget _previousDeviceTarget;

        protected readonly IPaginationLayoutEditService PaginationLayoutEditService;
        protected readonly IIntercomActivityRecordService IntercomActivityRecordService;
        protected readonly ICallHistoryService  CallHistoryService;
        protected readonly ITranscriptionService TranscriptionService;
        public IIntercomService IntercomService { get; }

        protected bool AutoAnswerInvoked;
        protected abstract void TryUpdateIsReady(IntercomState oldState, IntercomState newState);
        public override ICommand ReleaseCommand { get; }

        public abstract ReceiveCallMode ReceiveCallState { get; set; }

        public abstract ClickHandlerMode ClickHandlerMode { get; protected set; }

        public abstract void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null);

        public abstract bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false);

        /// <summary>
        /// Passed by ref to the rollover notification, so the value the service writes back is kept
        /// for the next expired file.
        /// </summary>
        protected string UcId = string.Empty;

        protected bool DeviceToggling;
        private bool _isIntercomMute;
        private List<string> _globalMicMuteUsers;
        private bool _isIntercomMuteExcluded;


        protected IntercomViewModelBase( ILogService logService,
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
                                         IPaginationLayoutEditService paginationLayoutEditService,
                                         IIntercomService intercomService,
                                         IIntercomActivityRecordService intercomActivityRecordService,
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
            State                  = IntercomState.Offline;
            // Assigned after State because the setter, when it applies a change, copies the
            // earlier value into PreviousState; this makes both start at Offline.
            PreviousState          = IntercomState.Offline;
            PaginationLayoutEditService = paginationLayoutEditService;
            IntercomService        = intercomService;
            IntercomActivityRecordService = intercomActivityRecordService;
            CallHistoryService    = callHistoryService;
            TranscriptionService   = transcriptionService;

            _globalMicMuteUsers = new List<string>();

            // Releasing always turns the intercom off and reports the UI as the source, whatever
            // the current state.
            ReleaseCommand         = new DelegateCommand(() =>
            {
                Invoke(IntercomInvokeMode.TurnOff, InvokeSource.Ui);
            });
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override CallType CallType => CallType.Intercom;

        public IntercomState PreviousState { get; private set; }
        public bool Dropping { get; set; }
        public IntercomState State
        {
            get => _state;
            protected set
            {
                // Assigning an equal state does nothing, so no hooks, notices or cloud hub updates
                // run.
                if (!value.AreEqual(State))
                {
                    // PreviousState is updated before the hooks and the backing field only after
                    // them, so while TryUpdateIsReady and TryUpdateActivitiesList run, State still
                    // returns the old value.
                    PreviousState = State;
                    TryUpdateIsReady(PreviousState, value);
                    TryUpdateActivitiesList(PreviousState, value);
                    SetProperty(ref _state, value);
                    // ConnectionState and ClickHandlerMode have no fields of their own here, so
                    // their notices are raised by hand after the field changes.
                    RaisePropertyChanged(nameof(ConnectionState));

                    RaisePropertyChanged(nameof(ClickHandlerMode));
                    RefreshCloudHub();
                }
            }
        }


        public override IConnectionState GetCurrentState()
        {
            return State;
        }

        public override IConnectionState GetPreviousState()
        {
            return PreviousState;
        }

        protected virtual void RefreshCloudHub(bool updateCallWell = false)
        {
            CloudHubService.UpdateButton(this, updateCallWell);
        }

        /// <summary>
        /// An unset state counts as offline.
        /// </summary>
        public override bool IsOffline => State?.IsOffline ?? true;
        public override bool IsBusy    => State.IsAllBusy || State.IsUBusy || State.IsIBusy;
        /// <summary>
        /// False when there is no previous state.
        /// </summary>
        public override bool WasBusy   => PreviousState != null && (PreviousState.IsAllBusy || PreviousState.IsUBusy || PreviousState.IsIBusy);
        public override bool GetIsReadyForCallWell() => State.IsCallWellReady();

        private void TryUpdateActivitiesList(IntercomState oldState, IntercomState newState)
        {
            var oldValue = oldState.IsInActivities();
            var newValue = newState.IsInActivities();

            // CanAddIntoActivity follows the new state on every change, but the float manager is
            // only told when activities membership flips and floating is allowed; for example,
            // moving between two states that are both in the activities list leaves the float
            // manager untouched.
            CanAddIntoActivity = newValue;

            if (AllowFloat && oldValue != newValue)
            {
                PaginationFloatManager.SetItem(this, newValue);
            }
        }

        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            // The cache is synced with the service before it is returned, so callers get an item
            // that already reflects this button.
            var result = new IntercomCloudHubButtonCache(this, DispatcherProvider);
            result.Sync(cloudHubService);
            return result;
        }

        protected override void VolumeChanged(Int32 oldVolume, Int32 newVolume)
        {
            // An equal old and new volume sends no cloud hub update; otherwise the button and the
            // call well volume display both get the new value.
            if (oldVolume != newVolume)
            {
                CloudHubService.UpdateButton(this);
                CloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);
            }
        }

        protected override void SetDeviceFromSo(Session me)
        {
            // Only push-to-talk takes the device from the session; otherwise AudioDeviceType is
            // left as it is.
            if (PushToTalk)
            {
                // DeviceInUse stops UpdateTargetDevice from replacing the device chosen here.
                DeviceInUse = true;
                _previousDeviceTarget = AudioDeviceType;

                //Use the SO from the call so that no headset usage is required.
                switch (me?.Dev)
                {
                    // A null session or a Dev value other than these three leaves AudioDeviceType
                    // unchanged, though DeviceInUse is still set and the previous device still
                    // saved.
                    case "mic":
                        AudioDeviceType = AudioDeviceTarget.SpeakerPhone;
                        break;
                    case "lhs":
                        AudioDeviceType = AudioDeviceTarget.Left;
                        break;
                    case "rhs":
                        AudioDeviceType = AudioDeviceTarget.Right;
                        break;
                }
            }
        }

        public override IConnectionState ConnectionState
        {
            get => State;
        }

        public bool IsIntercomMute
        {
            get => _isIntercomMute;
            set
            {
                // The cloud hub is refreshed only when SetProperty reports a real change.
                var result = SetProperty(ref _isIntercomMute, value);
                if(result)
                {
                    RefreshCloudHub();
                }
            }
        }

        public bool IsIntercomMuteExcluded
        {
            get => _isIntercomMuteExcluded;
            set
            {
                var result = SetProperty(ref _isIntercomMuteExcluded, value);
                if (result)
                {
                    RefreshCloudHub();
                }
            }
        }

        public List<string> GlobalMicMuteUsers
        {
            get => _globalMicMuteUsers;
            set => SetProperty(ref _globalMicMuteUsers, value);
        }

        public override int SortPriority => 2;

        public abstract bool AllowMute { get; }
        /// <summary>
        /// When AllowMute is false the call does nothing; otherwise the gateway is asked for the
        /// opposite of the current IsMuted.
        /// </summary>
        protected override void ToggleMuteChannel()
        {
            if (AllowMute)
            {
                GatewayService.MuteChannel(C9RefNum, !IsMuted);
            }
        }

        public override void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null)
        {
            // Maps null to Toggle, true to TurnOn and false to TurnOff.
            Invoke(connect != null 
                       ? ((bool)connect ? IntercomInvokeMode.TurnOn : IntercomInvokeMode.TurnOff) 
                       : IntercomInvokeMode.Toggle, 
                   InvokeSource.DiagnosticProcessor, device);
        }

        public override void OnWaveFileExpired( object sender, WaveFileExpiredArgs args )
        {
            // If is not intercom button exits.
            if ( !args.FileName.StartsWith( "iCM" ) ) return;

            // Expiries for another device, or while the button is not busy, are ignored.
            if ( AudioDeviceType != args.AudioDeviceTarget || !IsBusy ) return;


            // The request is keyed on the file name without its extension and lists the names of
            // the current far-end users.
            TranscriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel,
                                                                         Path.GetFileNameWithoutExtension(args.FileName),
                                                                         EndUsers.Select(x => x.Name).ToList(),
                                                                         CallType.Intercom);

            IntercomActivityRecordService.RolloverRecordingFileNotification(Button,
                                                                                  args.AudioDeviceTarget,
                                                                                  args.FileName,
                                                                                  GetType(),
                                                                                  EndUsers,
                                                                                  LastReceivedSo.DeviceFailureFlag,
                                                                                  ref UcId);
        }

        public static List<FarEndUserInformation> EndUsersFromSo(SocketObject socketObject, UserInfo userInfo )
        {
            // Sessions with a null Uname are dropped, as is any session whose Unamef equals the
            // local user name in any letter case; each remaining session's Gid goes through
            // int.Parse, which throws on a null or non-numeric value.
            return socketObject.Sessions
                .Where(x => x.Uname != null && !string.Equals(x.Unamef, userInfo.UserName, StringComparison.InvariantCultureIgnoreCase))
                .Select(e => new FarEndUserInformation {Name = e.Uname, GroupId = int.Parse(e.Gid), FirmName = e.Fname})
                .ToList();
        }

        protected void AlertIncomingCall( bool popUpEnabled, bool autoAnswer )
        {
            // BeginInvoke queues the publish on the UI dispatcher and returns without waiting; the
            // event's last argument is the inverse of autoAnswer.
            DispatcherProvider.Dispatcher.BeginInvoke( new Action( () => {
                EventAggregator.GetEvent<IgnorableIncomingCall>()?.Publish( new IncomingCallInfo( CallType.Intercom, 
                                 Button.C9RefNum, ButtonLabel, ButtonContentString, popUpEnabled, !autoAnswer ) );
            } ) );
        }

        /// <summary>
        /// Three cases in order: a SIP intercom with gateway push-to-talk that is fully busy queues
        /// a confirmation tone on the gateway queue; any other fully busy or IBusy state arms a
        /// 6000 ms error-tone timer; offline, idle or ringing cancels any pending request and
        /// clears the flag.
        /// </summary>
        protected void TryPlayConfirmationTone(string C9RefNum, bool isSipIntercom, bool gatewayPtt)
        {
            if (isSipIntercom && State.IsAllBusy && gatewayPtt && !_hasConfirmationToneRequested)
            {
                _hasConfirmationToneRequested = true;
                _hasConfirmationOrErrorTonePlayed = false;

                // A previous request's pending work is cancelled before its source is replaced.
                _confirmationToneRequestTokenSource?.Cancel();
                _confirmationToneRequestTokenSource?.Dispose();
                _confirmationToneRequestTokenSource = new CancellationTokenSource();
                // The closure keeps its own token source, so a later request replacing the field
                // cannot let older work act.
                var localToken = _confirmationToneRequestTokenSource;
                GatewayService.RunOnGatewayQueue(gw =>
                {
                    // The tone is skipped if AudioConnected already played it and cancelled this
                    // token, but the played flag is set either way, so the request is treated as
                    // finished.
                    if (!localToken.IsCancellationRequested)
                    {
                        _logService.Kpi($"Intercom Confirmation Tone Occurred on {C9RefNum}");
                        IntercomService.PlayConfirmationTone(C9RefNum, AudioDeviceType);
                    }
                    _hasConfirmationOrErrorTonePlayed = true;
                });

                return;
            }

            // Reached for a non-SIP busy call, or for a SIP one after a tone has already been
            // requested.
            if (State.IsAllBusy || State.IsIBusy)
            {
                if (!_hasConfirmationToneRequested)
                {
                    _logService.Kpi($"TryPlayConfirmationTone on {Button.C9RefNum}");
                    _hasConfirmationToneRequested = true;
                    _hasConfirmationOrErrorTonePlayed = false;

                    _confirmationToneRequestTokenSource?.Cancel();
                    _confirmationToneRequestTokenSource?.Dispose();
                    _confirmationToneRequestTokenSource = new CancellationTokenSource();
                    var localToken = _confirmationToneRequestTokenSource;
                    // Example: the state turns IBusy at 0 ms; if audio connects at 2000 ms,
                    // AudioConnected plays the confirmation tone and cancels the token, so the
                    // error tone is skipped; if no audio is connected on this reference by 6000
                    // ms, the error tone plays instead.
                    TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(6000),
                                                 _confirmationToneRequestTokenSource.Token, _ =>
                    {
                        GatewayService.RunOnGatewayQueue(gw =>
                        {
                            // Checked on the gateway queue, so the audio state is read in the same
                            // order as other gateway work.
                            if (!localToken.IsCancellationRequested && 
                                !GatewayService.IsAnyAudioConnected(C9RefNum))
                            {
                                _hasConfirmationOrErrorTonePlayed = true;
                                _logService.Kpi($"Intercom Error Tone Occurred on {C9RefNum}");

                                IntercomService.PlayErrorTone(AudioDeviceType, C9RefNum);
                            }
                        });
                    });
                    return;
                }
            }

            if (State.IsOffline || State.IsIdle || State.IsURing || State.IsIRing)
            {
                // Only the requested flag is cleared; the played flag is reset by the next
                // request.
                if (_hasConfirmationToneRequested)
                {
                    _confirmationToneRequestTokenSource?.Cancel();
                    _hasConfirmationToneRequested = false;
                }
            }
        }

        protected void CheckAndPlayErrorToneForGatewayReject(Session gatewaySession)
        {
            // Only a numeric status from 400 to 599 plays the error tone; for example "486" does,
            // while "200", a non-numeric status or a null session does nothing.
            if (gatewaySession != null &&
                int.TryParse(gatewaySession.Statustype, out var statusCode) &&
                statusCode >= 400 && 
                statusCode < 600)
            {
                _logService.Kpi($"Intercom Error Tone Occurred on {C9RefNum}");
                IntercomService.PlayErrorTone(AudioDeviceType, C9RefNum);
            }
        }

        protected void UpdateTargetDevice()
        {
            // A device fixed by SetDeviceFromSo is kept; only otherwise does the device manager
            // choose the intercom target.
            if (!DeviceInUse)
            {
                AudioDeviceType = AudioDeviceManager.GetTargetDevice(CallType.Intercom);
            }
        }

        public override void AudioConnected()
        {
            // Plays the confirmation tone only if a request is pending and no tone has played yet,
            // and cancels the token so the pending error tone or queued confirmation tone does not
            // also play.
            if (_hasConfirmationToneRequested && !_hasConfirmationOrErrorTonePlayed)
            {
                _logService.Kpi($"Intercom Confirmation Tone Occurred on {C9RefNum}");
                _confirmationToneRequestTokenSource?.Cancel();
                IntercomService.PlayConfirmationTone(C9RefNum, AudioDeviceType);
                _hasConfirmationOrErrorTonePlayed = true;
            }
        }

        public override void SetOffline()
        {
            // The base handling runs before the state change, so the setter's hooks run after the
            // base has gone offline.
            base.SetOffline();
            State = IntercomState.Offline;
        }

        public void IgnoreCallFromPopup(string c9Ref)
        {
            // The popup's reference is not consulted; only a UBusy button is turned off, and any
            // other state leaves the call as it is.
            if (State.IsUBusy)
            {
                Invoke(IntercomInvokeMode.TurnOff, InvokeSource.Ui);
            }
        }
    }
}
