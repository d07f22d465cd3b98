/*
 * Drives one ad-hoc SIP intercom call button, either placed outgoing to an off-network user or
 * received incoming, from creation to teardown. Gateway socket updates enter through SoUpdated,
 * which reduces the sessions to flags for our side and the far end and passes them to
 * TransitionState. TransitionState asks SipIntercomStateMachine for the next state and actions,
 * then rings, connects, disconnects, labels the button and records activity, history and recents.
 * Connects, answers and disconnects are requested through ButtonStore.OnConnectionStrategyInvoke,
 * and the gateway work runs in each request's ExecuteResult callback. InitializeGateway starts the
 * call, BeginSelfDestruct arms a timeout for a button that stays offline, and Dispose ends the
 * call and removes the button on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DalbeDex.Common.Intercom.Dynamic;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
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
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.DynamicIntercom.Models;
using DrameNix.Common.DynamicIntercom.Models.SpeedDialCallStrategy;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Utils;
using DrameNix.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9StateMachine;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.DialBoard.Seizure;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using Newtonsoft.Json;
using Prism.Events;
using DrameNix.Common.Utils.Transition;
using QuabeVia.Components.DialBoard.Button;
using DrameNix.Common.DialPadState.UIClickMode;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using static DrameNix.Common.DialPadState.Models.ScreenTransitionHelper;

namespace QuabeVia.Components.DialBoard.Button
{
    /// <summary>
    /// One instance serves one call; once disposed, the _disposed flag keeps any later Dispose call
    /// from repeating the teardown.
    /// </summary>
    public class SipDynamicIntercomViewModel : IntercomViewModelBase, IDynamicIntercom, ISipDynamicIntercom
    {
        /// <summary>
        /// Seconds that BeginSelfDestruct waits before checking the button; a call still offline 10
        /// seconds after arming is torn down.
        /// </summary>
        private static readonly int ConnectionTimeOutInSeconds = 10;
        /// <summary>
        /// Value of a session's Mute field that means muted; SoUpdated compares with case-sensitive
        /// Equals, so only exactly "on" counts.
        /// </summary>
        private const string MuteOn = "on";
        private readonly IGatewayService _gatewayService;
        private readonly ITaskFactory _taskFactory;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IDynamicIntercomRecentsService _dynamicIntercomRecentsService;
        /// <summary>
        /// Owned by BeginSelfDestruct, which cancels and replaces it on every call; TransitionState
        /// cancels it once the call rings or goes idle, so the pending teardown is skipped.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private bool _disposed;
        /// <summary>
        /// Set the first time an outgoing call reaches idle; Dispose reads it to decide whether the
        /// caller hears the error tone and failure notice.
        /// </summary>
        private bool _roomEstablished;
        /// <summary>
        /// Far-end channel activity from the previous SoUpdated, kept so that a drop can be seen as
        /// active-then-inactive across two updates.
        /// </summary>
        private bool _lastFarendActive;
        private ClickHandlerMode _clickHandlerMode;
        private bool _linked;
        private ISipDynamicIntercomSpeedDialModel _speedDial;
        private IDynamicIntercomUser _offnetUser;

        /// <summary>
        /// User which is being called on Offnet
        /// For Incoming calls its the person who is calling
        /// </summary>
        public IDynamicIntercomUser OffnetUser
        {
            get
            {
                // Incoming calls return the caller stored by the setter. Outgoing calls read the
                // request's far end, so assigning this property on an outgoing button does not
                // change what the getter returns.
                if (!IsOutgoing)
                {
                    return _offnetUser;
                }

                return Request?.Farend;
            }
            set => _offnetUser = value;
        }

        /// <summary>
        /// Incoming call or outgoing call
        /// </summary>
        public ISipIntercomCallInfo Request { get; set; }

        public bool IsOutgoing { get; set; }

        /// <summary>
        /// For outgoing calls its  the OffNetUser, For incoming its the person who is calling
        /// </summary>
        public string FarEndNumber { get; private set; }
        /// <summary>
        /// Only incoming buttons may float.
        /// </summary>
        public override bool AllowFloat => !IsOutgoing;

        public override bool AllowMute => true;

        public override ClickHandlerMode ClickHandlerMode
        {
            get => _clickHandlerMode;

            protected set => SetProperty(ref _clickHandlerMode, value);
        }

        public SipDynamicIntercomViewModel(ILogService logService, IGatewayService gatewayService, IAudioControl audioControl, IButtonBoardService buttonBoardService,
            IApplicationSettingsCacheService applicationSettingsCacheService, IUserPreferenceCacheService userPreferenceCacheService,
            IRefreshLoginService refreshLoginService, IAssemblyService assemblyService, IButtonStore buttonStore, IWaveFileExpirationManager waveFileExpiringTimer,
            IAudioDeviceManager audioDeviceManager, IInvitationService invitationService, IDispatcherProvider dispatcherProvider,
            ITaskFactory taskFactory, IProtobufService protobufService, IEventAggregator eventAggregator, INotificationService notificationService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService, ICloudHubService cloudHubService, IPaginationFloatManager paginationFloatManager,
            IPaginationLayoutEditService paginationLayoutEditService, IIntercomService intercomService, IDynamicIntercomUserService dynamicIntercomUserService,
            IIntercomActivityRecordService intercomActivityRecordService, ICallHistoryService callHistoryService, ITranscriptionService transcriptionService,
            IDynamicIntercomRecentsService dynamicIntercomRecentsService, IUIClickModeService uiClickModeService) :
            base(logService, gatewayService, audioControl, buttonBoardService, applicationSettingsCacheService, userPreferenceCacheService, refreshLoginService,
                assemblyService, buttonStore, waveFileExpiringTimer, audioDeviceManager, invitationService, dispatcherProvider, taskFactory, protobufService, eventAggregator,
                notificationService, buttonBoardPreferenceCacheService, cloudHubService, paginationFloatManager, paginationLayoutEditService, intercomService,
                intercomActivityRecordService, callHistoryService, transcriptionService, uiClickModeService)
        {
            _gatewayService = gatewayService;
            _taskFactory = taskFactory;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _dynamicIntercomRecentsService = dynamicIntercomRecentsService;

            // Clicks arrive with an optional argument. An AudioDeviceTarget keeps Toggle mode with
            // that device, an IntercomInvokeMode uses that mode with no device, and anything else,
            // including null, becomes Toggle with no device.
            InvokeAction = o =>
            { 
                AudioDeviceTarget? _= null;
                IntercomInvokeMode __ = IntercomInvokeMode.Toggle;
                if (o is AudioDeviceTarget)
                {
                    var audioTarget = (AudioDeviceTarget)o;
                    _ = audioTarget;
                }
                else if (o is IntercomInvokeMode)
                {
                    var invokeMode = (IntercomInvokeMode)o;
                    __ = invokeMode;
                }

                Invoke(__, InvokeSource.Button, _);
            };
        }

        public void BeginSelfDestruct()
        {
            // Cancelling the previous source stops its pending timer from acting, so only the most
            // recent arming can tear the button down.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            // The callback checks this captured source, not the field, because the field may hold
            // a newer source by the time the delay ends.
            CancellationTokenSource localTokenSource = _cancellationTokenSource;
            _taskFactory.DelayAndContinue(TimeSpan.FromSeconds(ConnectionTimeOutInSeconds), __ =>
            {
                // The check runs on the gateway queue, in order with the socket updates that
                // change State. If the button is still offline, a disconnect is requested with an
                // empty result handler and the button is disposed.
                _gatewayService.RunOnGatewayQueue(_ =>
                {
                    if (localTokenSource.IsCancellationRequested) return;
                    if (State.IsOffline)
                    {
                        ButtonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(
                            new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.Disconnect)
                            {
                                ExecuteResult = r => { }
                            });

                        Dispose();
                    }
                });
            });
        }

        public override void InitializeUserInterface(UserInfo userInfo, ButtonArr buttonArr)
        {
            base.InitializeUserInterface(userInfo, buttonArr);
            
            // Clicks stay disabled until a state transition supplies a click action in
            // TransitionState.
            ClickHandlerMode = ClickHandlerMode.Disabled;

            // Only a concrete speed-dial target carries the device chosen for the call; other
            // requests keep the current device type.
            if (Request?.TargetSpeedDial is SipDynamicIntercomSpeedDialModel)
            {
                AudioDeviceType = Request.DeviceTarget;
            }

            if (string.IsNullOrEmpty(ButtonContentString))
            {
                // Falls back to the far end's last name only when no content is set, and to an
                // empty string when the last name is missing too.
                ButtonContentString = !string.IsNullOrEmpty(Request?.Farend.LastName) ? Request?.Farend.LastName : string.Empty;
            }
        }

        public bool Linked
        {
            get => _linked;
            protected set => SetProperty(ref _linked, value);
        }

        public ISipDynamicIntercomSpeedDialModel SpeedDial
        {
            get => _speedDial;
            private set => SetProperty(ref _speedDial, value);
        }

        /// <summary>
        /// SpeedDial is set before its Link call so that the speed dial sees this button. Linked is
        /// then raised, and RefreshCloudHub uses it to refresh the speed-dial button as well.
        /// </summary>
        public void Link(ISipDynamicIntercomSpeedDialModel speedDial)
        {
            SpeedDial = speedDial;
            SpeedDial.Link(this);
            Linked = true;
        }

        /// <summary>
        /// The flag is cleared first so that later refreshes stop touching the speed dial.
        /// Unlinking goes through the request's target speed dial, and SpeedDial is cleared last.
        /// </summary>
        public void UnLink()
        {
            Linked = false;
            (Request?.TargetSpeedDial as ISipDynamicIntercomSpeedDialModel)?.UnLink();
            SpeedDial = null;
        }

        public override void SoUpdated(SocketObject socketObject)
        {
            // Sessions whose Uname starts with C9_CONF are dropped. A null Uname gives null, which
            // also fails the == false test, so those sessions are dropped too.
            var mySessions = socketObject.Sessions.Where(x => x.Uname?.StartsWith(C9_CONF) == false).ToArray();
            var gatewaySession = mySessions.FirstOrDefault(x =>
                x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));

            // Without our own session in the update there is nothing to derive, so the update is
            // ignored and State stays as it is.
            if (gatewaySession == null) return;

            IsMuted = gatewaySession.Mute != null && gatewaySession.Mute.Equals(MuteOn);

            // The far end is the session whose Fname matches Gateway, compared case-insensitively.
            Session farendSession = mySessions.FirstOrDefault(x =>
                x.Fname.Equals(Gateway, StringComparison.InvariantCultureIgnoreCase));
            var est = string.Equals(farendSession?.Est, EstTrue);

            bool farendAny = farendSession != null;
            bool farendWasActive = _lastFarendActive;
            // This update's activity is stored for the next call and used now as well;
            // hasGatewayDropped below compares the old and new values.
            bool farendActive = _lastFarendActive = farendSession != null && farendSession.Ch.Equals(ChannelActive);
            bool farMicOn = farendActive && farendSession.Mic.Equals(MicActive);
            bool meActive = gatewaySession.Ch.Equals(ChannelActive);
            bool myMicOn = gatewaySession.Ch.Equals(ChannelActive) && gatewaySession.Mic.Equals(MicActive);
            IntercomState oldState = State;

            // True only on the update where the far end goes from active to inactive, for example
            // active last time and now missing or not on ChannelActive.
            bool hasGatewayDropped = farendWasActive && !_lastFarendActive;

            try
            {
                // Any exception from the transition or the steps after it is logged with every
                // derived flag and swallowed, so one bad update does not stop later ones.
                TransitionState(socketObject, oldState, farendActive, est, farMicOn, hasGatewayDropped, farendAny, myMicOn, meActive, farendSession);


                // Invoke sets DeviceToggling when it asks the gateway to switch device. The toggle
                // start is recorded on the first update in which the device type differs from
                // _previousDeviceTarget, and the flag is then cleared.
                if (DeviceToggling && _previousDeviceTarget != AudioDeviceType)
                {
                    IntercomActivityRecordService.ToggleDeviceStart(Button, AudioDeviceType, socketObject.RecFilename,
                        GetType(), EndUsers, socketObject.DeviceFailureFlag, ref UcId);
                    DeviceToggling = false;
                }

                // When a live call ends in offline or idle while muted, the channel is unmuted so
                // that the mute does not carry over.
                if ((State.IsOffline || State.IsIdle) && !oldState.IsOffline && !oldState.IsIdle && IsMuted && AllowMute)
                {
                    GatewayService.MuteChannel(C9RefNum, false);
                }

                // Teardown happens on the update where the button drops to offline from any other
                // state, or to idle from a state that was neither offline nor idle, such as a
                // talking call going idle.
                if (PreviousState.IsOffline == false && State.IsOffline ||
                    PreviousState.IsOffline == false && PreviousState.IsIdle == false && State.IsIdle)
                {
                    Dispose();
                }
            }
            catch (Exception exception)
            {
                var message = $"Sip Dynamic Intercom: Error while transitioning into state: oldState: {oldState}, farendActive: {farendActive}, " +
                              $"est: {est}, farMicOn: {farMicOn}, hasGatewayDropped:{hasGatewayDropped}, hasFarend:{farendAny}, " +
                              $"myMicOn:{myMicOn}, meActive:{meActive}";
                _logService.Error(exception, message);
            }
        }

        protected override void RefreshCloudHub(bool updateCallWell = false)
        {
            base.RefreshCloudHub(updateCallWell);

            // A linked speed-dial button mirrors this button, so its cloud hub entry is refreshed
            // with the same updateCallWell flag.
            if (Linked)
            {
                CloudHubService.UpdateButton(SpeedDial, updateCallWell);
            }
        }

        /// <summary>
        /// SoUpdated passes the far-end session as gatewaySession. The state machine returns the
        /// next state, a click action and a list of actions, which the steps below apply in order.
        /// The list decides rings, connect and disconnect requests, notifications, activity
        /// records, history and recents.
        /// </summary>
        private void TransitionState(
            SocketObject socketObject,
            IntercomState oldState,
            bool farendActive,
            bool est,
            bool farMicOn, bool hasGatewayDropped,
            bool hasFarend,
            bool myMicOn,
            bool meActive,
            Session gatewaySession)
        {
            // Handle state change for our button
            SipIntercomStateChange stateChange = SipIntercomStateMachine.GetState(new SipIntercomStatePreconditions(oldState,
                farendActive,
                est,
                farMicOn,
                hasGatewayDropped,
                hasFarend,
                IsOutgoing,
                myMicOn));

            // State changes before the actions run, so later checks such as State.IsIdle see the
            // new state while oldState keeps the prior one.
            State = stateChange.State;

            /////////////////////////
            ///// Intercom Start ///
            ///////////////////////
            ///
            if (IsOutgoing && !_roomEstablished && State.IsIdle)
            {
                // Marks the outgoing room as reached on its first idle state, so Dispose skips the
                // error tone from then on.
                _roomEstablished = true;
            }

            // Inherit keeps the current click mode; any other click action replaces it.
            ClickHandlerMode = stateChange.ClickAction.Equals(ClickHandlerMode.Inherit)
                ? ClickHandlerMode
                : stateChange.ClickAction;

            // An outgoing call reaching idle, or an incoming call ringing, counts as connected, so
            // the self-destruct timer is cancelled.
            if (stateChange.State.IsIdle && IsOutgoing || !IsOutgoing && stateChange.State.IsURing)
            {
                _cancellationTokenSource.Cancel();

                // Only the offline-to-idle step of an outgoing call connects to the far end. The
                // result links the target speed dial while the call is still idle, then dials the
                // far end's phone number on the returned device. If no connection is returned, the
                // button is disposed.
                if (IsOutgoing && oldState.IsOffline)
                {
                    ButtonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(
                        new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.Connect)
                        {
                            ExecuteResult = r =>
                            {
                                ISipDynamicIntercomSpeedDialModel speedDial = Request.TargetSpeedDial as ISipDynamicIntercomSpeedDialModel;
                                if (speedDial != null && State.IsIdle)
                                {
                                    Link(speedDial);
                                }
                                if (r != null && r.ToConnect != null)
                                {
                                    _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                    AudioDeviceType = r.ToConnect.Device;                    
                                    Request.Farend.SetupPhoneNumber();
                                    GatewayService.SipIntercomConnect(C9RefNum, Request.Farend.PhoneNumber, true, r.ToConnect.Device);
                                    CallDurationStartTime = DateTime.Now;
                                    IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                }
                                else
                                {
                                    Dispose();
                                }
                            }
                        });
                }
            }

            // With no valid transition, and our channel or mic still active, the state is forced
            // to idle (far end present) or offline and the call is disconnected, so the button
            // does not stay stuck. With our side inactive the update is only logged.
            if (stateChange.Actions.Contains(TransitionAction.Invalid))
            {
                if (meActive || myMicOn)
                {
                    State = hasFarend ? IntercomState.Idle : IntercomState.Offline;

                    ButtonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(
                        new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.Disconnect)
                        {
                            ExecuteResult = r => { }
                        });
                    _logService.Error($"Forced transition could be found from Intercom state: {State} with parameters: myCh:{meActive}, myMic:{myMicOn}, others:{hasFarend}, othCh:{farendActive}, othMic:{farMicOn}" + Environment.NewLine + "Auto recovery process starts");
                    IntercomActivityRecordService.UpdateIntercomActivityRecord(State, oldState, Button,
                        new[] { TransitionAction.ArStopAuto }, socketObject, GetType(), AudioDeviceType, EndUsers, false, ref AutoAnswerInvoked, ref UcId,
                        FarEndNumber, OffnetUser?.UserName ?? gatewaySession?.Cname);
                    // Returning skips ring handling, history and recents for this update, since
                    // the forced state was just recorded as an automatic stop.
                    return;
                }
                
                _logService.Error($"No transition could be found from Intercom state: {State} with parameters: myCh:{meActive}, myMic:{myMicOn}, others:{hasFarend}, othCh:{farendActive}, othMic:{farMicOn}");
                return;
            }
            
            // The flag is read now, but the disconnect request is sent only after the tones and
            // notifications for this update.
            bool hungUp = stateChange.Actions.Contains(TransitionAction.DropCall);
            // Each ring action is checked on its own, so one change can start one ring and stop
            // another.
            if (stateChange.Actions.Contains(TransitionAction.PlayRing))
            {
                IntercomService.IntercomCallIRing(C9RefNum, AudioDeviceType);
            }

            if (stateChange.Actions.Contains(TransitionAction.StopRing))
            {
                IntercomService.IntercomStopIRing(C9RefNum);
            }

            if (stateChange.Actions.Contains(TransitionAction.StopRung))
            {
                IntercomService.IntercomStopURing(C9RefNum);
            }

            // When a call first shows as busy coming from offline, the far-end user is looked up
            // so that the label is filled in early.
            if (oldState.IsOffline && State.IsAllBusy)
            {
                CalculateButtonLabel(gatewaySession);
            }

            if (stateChange.Actions.Contains(TransitionAction.ReceiveCall))
            {
                // Auto answer applies only when the mode is automatic, do-not-disturb is off and
                // the layout is not being edited; otherwise the call alerts and rings for the user
                // to answer.
                if (ReceiveCallState.IsAutoAction() && IntercomService.IsDnd == false && !PaginationLayoutEditService.IsEditingMode)
                {
                    AlertIncomingCall(AllowPopupNotification, true);
                    ButtonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(
                        new SipDynamicIntercomConnectionRequest(this, ReceiveCallState.ToIntercomInvokeMode())
                        {
                            ExecuteResult = r =>
                            {
                                // The connection is made on the gateway queue. If the strategy
                                // chose no connection, the call falls back to ringing as
                                // unanswered.
                                _gatewayService.RunOnGatewayQueue(eventGateway =>
                                {
                                    IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                    IntercomConnection connection = r.ToConnect;
                                    if (connection != null)
                                    {
                                        AudioDeviceType = connection.Device;
                                        eventGateway.ConnectToChannelOnHandset(Button.C9RefNum, true, connection.Device);
                                        AutoAnswerInvoked = true;
                                        CallDurationStartTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        IntercomService.IntercomCallURing(C9RefNum, Priority);
                                    }
                                });
                            }
                        });
                }
                else
                {
                    AlertIncomingCall(AllowPopupNotification);
                    IntercomService.IntercomCallURing(C9RefNum, Priority);
                    IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                }

                // The label is computed on both paths, so the caller's name shows whether or not
                // the call was answered automatically.
                CalculateButtonLabel(gatewaySession);
            }


            // Set only once: the request's far-end phone number, or the far-end session's caller
            // id when that is null. CalculateButtonLabel may later replace it with
            // DialPlan@SbcAddress.
            if (string.IsNullOrEmpty(FarEndNumber))
            {
                FarEndNumber = Request?.Farend.PhoneNumber ?? gatewaySession?.CId;
            }

            if (stateChange.Actions.Contains(TransitionAction.GatewayUnavailable))
            {
                CheckAndPlayErrorToneForGatewayReject(gatewaySession);
                // Status type 480 from the far-end session gets the peer-offline message; any
                // other or unparsable status gets the generic failure message.
                if (gatewaySession != null && int.TryParse(gatewaySession.Statustype, out var statusType) && statusType == 480)
                {
                    NotificationService.Publish("The intercom peer contact is offline.",
                        NotificationLevel.Error);
                }
                else
                {
                    NotificationService.Publish("Dynamic intercom call cannot be established. Please retry later.",
                        NotificationLevel.Error);
                }
            }

            TryPlayConfirmationTone(C9RefNum, true, farMicOn);

            if (hungUp)
            {
                ButtonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(
                    new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.Disconnect)
                    {
                        ExecuteResult = c => { }
                    });
            }

            // EndUsers is rebuilt on each update before the activity record uses it.
            EndUsers = SipEndUsersFromSo().ToList();
            IntercomActivityRecordService.UpdateIntercomActivityRecord(State, oldState, Button, stateChange.Actions,
                socketObject, GetType(), AudioDeviceType, EndUsers, false, ref AutoAnswerInvoked, ref UcId,
                FarEndNumber, OffnetUser?.UserName ?? gatewaySession?.Cname);

            // When recording stops, whether automatically or by the user, the target device is
            // refreshed.
            if (stateChange.Actions.Contains(TransitionAction.ArStopAuto) ||
                stateChange.Actions.Contains(TransitionAction.ArStopUser))
            {
                UpdateTargetDevice();
            }

            // The history name falls back from the off-net user name to the session Cname. The
            // label falls back from the speed-dial label to the button label, then to Cname, and
            // the last flag tells whether a speed dial is linked.
            CallHistoryService.UpdateSipDynamicIcmHistory(C9RefNum, stateChange.Actions, State, OffnetUser?.UserName ?? gatewaySession?.Cname,
                SpeedDial?.ButtonLabel ?? ButtonLabel ?? gatewaySession?.Cname, FarEndNumber, IsOutgoing, SpeedDial != null);

            if (stateChange.Actions.Contains(TransitionAction.HsStart))
            {
                // Only the part before '@' goes into recents, so "2001@host" gives "2001"; an
                // empty result skips the entry.
                var number = FarEndNumber.Split('@').FirstOrDefault();
                if (!string.IsNullOrEmpty(number))
                {
                    _dynamicIntercomRecentsService.CreateSipDynamicEntry(C9RefNum, OffnetUser?.UserName ?? gatewaySession?.Cname,
                        OffnetUser?.FullName ?? gatewaySession?.Cname, number);
                }
            }
        }

        /// <summary>
        /// Always yields exactly one entry, named after the off-net user's full name, or "Offnet"
        /// when there is none.
        /// </summary>
        public IEnumerable<FarEndUserInformation> SipEndUsersFromSo()
        {
            var user = new FarEndUserInformation
            {
                Name = OffnetUser?.FullName ?? "Offnet"
            };

            yield return user;
        }

        /// <summary>
        /// This button type has no advanced settings, stored settings, per-session users, state
        /// cache or privacy, so these overrides do nothing, return null or return false.
        /// </summary>
        public override void ShowAdvancedSettings()
        {
        }

        public override void ApplySettings(Settings settings)
        {

        }

        protected override ButtonUser GetButtonUser(Session session, BtnInfo info)
        {
            return null;
        }

        public override ITraderButtonStateCache GenerateStateCache()
        {
            return null;
        }

        public override bool GetPrivacy() => false;

        public override void UpdateActivitiesOnFloat()
        {

        }

        protected override void TryUpdateIsReady(IntercomState oldState, IntercomState newState)
        {
            //this function would not apply to dynamic intercom button    
        }

        public override IntercomType IntercomType => IntercomType.SipIntercom;

        /// <summary>
        /// Derived from the service's auto-answer flag on every read; the setter discards values,
        /// so assigning this property has no effect.
        /// </summary>
        public override ReceiveCallMode ReceiveCallState
        {
            get
            {
                if (IntercomService.IsSipDynamicAutoAnswer)
                {
                    return ReceiveCallMode.Auto;
                }

                return ReceiveCallMode.Normal;
            }
            set
            {
            }
        }

        /// <summary>
        /// The caller id must split on '@' into exactly two non-empty parts; for example
        /// "2001@host" queries user "2001". The lookup blocks this thread for up to 2500 ms. A
        /// timeout publishes an error and leaves the user unchanged, and a faulted lookup throws
        /// out of Wait.
        /// </summary>
        private void CalculateButtonLabel(Session gatewaySession)
        {
            string[] details = gatewaySession?.CId?.Split('@');
            if (details?.Length == 2 && details.All(p => !string.IsNullOrEmpty(p)))
            {
                Task<IDynamicIntercomUser> task = _dynamicIntercomUserService.GetSipIntercomUser(details[0]);
                if (task.Wait(2500))
                {
                    // For outgoing calls the getter returns the request's far end, so this
                    // assignment shows only on incoming calls. When a user is found, FarEndNumber
                    // is rebuilt as DialPlan@SbcAddress.
                    OffnetUser = task.Result;
                    ButtonContentString = OffnetUser?.LastName;
                    if (OffnetUser != null)
                        FarEndNumber = OffnetUser.DialPlan + "@" + OffnetUser.SbcAddress;
                }
                else
                {
                    NotificationService.Publish("SIP Dynamic Intercom Farend User information call timed out", NotificationLevel.Error);
                }
            }
            else
            {
                _logService.Error("Sip Dynamic Intercom: FarEndNumber not in the expected format, instead: '" + gatewaySession?.CId + "'");
            }

            // The label prefers the off-net user's full name, then the session Cname, then
            // "Offnet".
            ButtonLabel = OffnetUser?.FullName ?? (string.IsNullOrEmpty(gatewaySession?.Cname) ? "Offnet" : gatewaySession.Cname);
        }
       
        /// <summary>
        /// Fixed volume of 20, whatever the settings hold.
        /// </summary>
        protected override int GetVolumeFromSettings()
        {
            return 20;
        }
        /// <summary>
        /// Subscribes this one button on the gateway with the user's intercom mute preference and
        /// the given channel, mic and device state, then marks the gateway as initialized.
        /// </summary>
        private void SubscribeToButton(bool enableAudioHistory, bool channelActive, bool micOn, int device, string dialNum)
        {
            var muteIntercoms = UserPreferenceCacheService.General.IntercomMute;
            GatewayService.SubscribeMultipleAdhocIntercoms(
            new List<SubscribeItem> {
                new SubscribeItem
                {
                    C9Ref = C9RefNum,
                    ButtonGroupId = Button.GroupId,
                    DialNum = dialNum,
                    EnableAudioHistory = enableAudioHistory,
                    Volume = Volume,
                },
            },
            muteIntercoms,
            channelActive,
            micOn,
            device,
            InitiallyRecorded);

            GatewayInitialized = true;
        }

        public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudioHistory, bool initGateway = true)
        {
            // Volume is set even when initGateway is false; only the gateway work is skipped.
            Volume = GetVolumeFromSettings();
            if (initGateway)
            {
                // There are three start paths. An outgoing call requests a connect and subscribes
                // with channel and mic active toward the far-end number. An incoming call with
                // auto answer requests the answer mode. Otherwise the button subscribes inactive.
                if (IsOutgoing)
                {
                    _gatewayService.RunOnGatewayQueue(eventGateWay =>
                    {
                        // An Invalid device is passed as null so that the strategy picks the
                        // device.
                        ButtonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(
                            new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.Connect,
                                AudioDeviceType == AudioDeviceTarget.Invalid ? (AudioDeviceTarget?)null : AudioDeviceType)
                            {
                                ExecuteResult = r =>
                                {
                                    if (Request.TargetSpeedDial is ISipDynamicIntercomSpeedDialModel speedDial)
                                    {
                                        // The speed dial is linked here only if the call is
                                        // already busy or ringing when the result arrives;
                                        // TransitionState links it on reaching idle.
                                        if (State.IsAllBusy || State.IsIRing)
                                        {
                                            Link(speedDial);
                                        }
                                    }

                                    // Without a returned connection nothing is subscribed on this
                                    // path.
                                    if (r.ToConnect != null)
                                    {
                                        _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                        AudioDeviceType = r.ToConnect.Device;

                                        Request.Farend.SetupPhoneNumber();
                                        SubscribeToButton(enableAudioHistory, true, true, (int)r.ToConnect.Device, Request.Farend.PhoneNumber);
                                        CallDurationStartTime = DateTime.Now;
                                        IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                    }
                                }
                            });
                    });
                }
                else if (ReceiveCallState != ReceiveCallMode.Normal)
                {
                    _gatewayService.RunOnGatewayQueue(eventGateWay =>
                    {
                        ButtonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(
                            new SipDynamicIntercomConnectionRequest(this, ReceiveCallState.ToIntercomInvokeMode(),
                                AudioDeviceType == AudioDeviceTarget.Invalid ? (AudioDeviceTarget?)null : AudioDeviceType)
                            {
                                ExecuteResult = r =>
                                {
                                    if (r.ToConnect != null)
                                    {
                                        _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                        AudioDeviceType = r.ToConnect.Device;
                                        // Auto answer opens the channel, but the mic is on only in
                                        // Press intercom mode.
                                        SubscribeToButton(enableAudioHistory, true, r.ToConnect.IntercomMode == IntercomMode.Press, (int)r.ToConnect.Device, string.Empty);
                                        AutoAnswerInvoked = true;
                                        CallDurationStartTime = DateTime.Now;
                                        IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                    }
                                    else
                                    {
                                        // With no connection chosen, the button subscribes with
                                        // channel and mic off on device 0.
                                        SubscribeToButton(enableAudioHistory, false, false, 0, string.Empty);
                                    }
                                }
                            });
                    });
                }
                else
                {
                    SubscribeToButton(enableAudioHistory, false, false, 0, string.Empty);
                }
            }
        }

        #region IDisposable Support
        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose can be reached from SoUpdated, SetOffline, the self-destruct timer and
            // connect results, so repeated calls return here.
            if (_disposed)
                return;

            if (disposing)
            {
                IntercomService.IntercomStopIRing(C9RefNum);
                UnsubscribeFromChannel();
                _dynamicIntercomRecentsService.CloseRecentEntry(C9RefNum);
                // An outgoing call that never reached idle plays the error tone and shows the
                // failure notice on teardown.
                if (IsOutgoing && !_roomEstablished)
                {
                    _logService.Kpi("Intercom Error Tone Occurred on " + C9RefNum);
                    //they never were in a room so play the error tone
                    IntercomService.PlayErrorTone(AudioDeviceType, C9RefNum);
                    NotificationService.Publish("Dynamic intercom call cannot be established. Please retry later.", NotificationLevel.Error);
                }

                // Removal from the store and cloud hub, and the unlink, are queued with
                // BeginInvoke on the dispatcher rather than run inline.
                DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ButtonStore.RemoveButton(this);
                    CloudHubService.RemoveButton(this);
                    UnLink();
                }));
            }

            // Set even when disposing is false, so the teardown never runs afterwards.
            _disposed = true;
        }

        #endregion

        public override void SetOffline()
        {
            // Going offline ends this button for good.
            base.SetOffline();
            Dispose();
        }

        public override void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            // Clicks are dropped while the gateway reconnects or while the state machine has
            // disabled clicks.
            if (_gatewayService.Reconnecting || Equals(ClickHandlerMode, ClickHandlerMode.Disabled))
            {
                _logService.Info($"Button ignored clickHandlerMode={ClickHandlerMode})");
                return;
            }

            ButtonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(
                new SipDynamicIntercomConnectionRequest(this, invokeMode, audioDeviceTarget, invokeSource)
                {
                    ExecuteResult = r =>
                    {
                        if (r != null)
                        {
                            IntercomConnection connection = r.ToConnect;
                            if (connection != null)
                            {
                                // A device switch records the toggle stop now, and SoUpdated
                                // records the start once an update reports the new device.
                                if (r.IsSwitchingDevice)
                                {
                                    _logService.Info($"Calling GatewayService.SwitchDevice Device={r.ToConnect.Device}, C9RefNum={C9RefNum}");
                                    IntercomActivityRecordService.ToggleDeviceStop(Button, AudioDeviceType, GetType(), EndUsers);
                                    GatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
                                    DeviceToggling = true;
                                }
                                else
                                {
                                    // Without a device switch, the channel is connected with an
                                    // empty number on the chosen device.
                                    GatewayService.SipIntercomConnect(C9RefNum, string.Empty, true, connection.Device);
                                    CallDurationStartTime = DateTime.Now;
                                }
                            }
                        }
                    }
                });
        }

        public override bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null
            , bool fromFavorites = false)
        {
            // Only key-down toggles the call; key-up is ignored, and the method returns false in
            // both cases.
            if (isKeyDown)
            {
                Invoke(IntercomInvokeMode.Toggle, InvokeSource.HardWareKey, audioDeviceTarget);
            }
            return false;
        }
    }
}
