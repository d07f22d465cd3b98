/*
 * Drives one SIP dynamic intercom button. Each socket object from the gateway is reduced to
 * session flags, the flags go through SipIntercomStateMachine, and the resulting state and actions
 * become gateway calls, ring control, activity records, call history and recents entries. Outgoing
 * calls start in InitializeGateway, which asks the button store's connection strategy for a device
 * and subscribes with the far-end number; incoming calls subscribe and then either ring or
 * auto-answer. BeginSelfDestruct arms a ten-second offline check, which TransitionState cancels
 * once an outgoing call reaches Idle or an incoming call starts ringing. Dispose tears the button
 * down once, finishing its UI removal on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.ActivityRecord;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Audio;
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
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.DialPadState.UIClickMode;
using IIntercomService = C9CallTypes.Intercom.Contracts.Services.IIntercomService;
using Prism.Events;

namespace C9CallTypes.Intercom;

public class SipDynamicIntercomViewModel : IntercomViewModelBase, ISipDynamicIntercomViewModel
{
    private readonly IGatewayService _gatewayService;
    private readonly ITaskFactory _taskFactory;
    private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
    private readonly IDynamicIntercomRecentsService _dynamicIntercomRecentsService;
    protected readonly IIntercomActivityRecordService _intercomActivityRecordService;

    /// <summary>
    /// Seconds BeginSelfDestruct waits before checking whether the button is still offline.
    /// </summary>
    private static readonly int ConnectionTimeOutInSeconds = 10;

    /// <summary>
    /// Token for the pending self-destruct check. BeginSelfDestruct replaces it on each call, and
    /// TransitionState cancels it when an outgoing call goes Idle or an incoming call rings.
    /// </summary>
    private CancellationTokenSource? _cancellationTokenSource;
    /// <summary>
    /// Set at the end of Dispose(bool) so teardown runs at most once, although SoUpdated,
    /// SetOffline, TransitionState callbacks and the self-destruct timer can all call Dispose.
    /// </summary>
    private bool _disposed;
    /// <summary>
    /// Becomes true the first time an outgoing call reaches Idle. If Dispose runs while it is still
    /// false, the error tone and the "cannot be established" notification are issued.
    /// </summary>
    private bool _roomEstablished;
    /// <summary>
    /// Gateway channel activity seen in the previous socket object; SoUpdated compares it with the
    /// current one to detect that the far end dropped.
    /// </summary>
    private bool _lastFarendActive;

    /// <summary>
    /// Value the gateway sends in the Mute and Mic session fields when they are on.
    /// </summary>
    private const string MuteOn = "on";
    private ClickHandlerMode _clickHandlerMode;

    private bool _linked;
    private ISipDynamicIntercomSpeedDialModel? _speedDial;
    /// <summary>
    /// Far-end user for incoming calls, filled by CalculateButtonLabel; outgoing calls read the far
    /// end from Request instead (see OffnetUser).
    /// </summary>
    private IDynamicIntercomUser? _offnetUser;

    public SipDynamicIntercomViewModel(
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
        IDynamicIntercomUserService dynamicIntercomUserService,
        IIntercomActivityRecordService intercomActivityRecordService,
        ICallHistoryService callHistoryService,
        ITranscriptionService transcriptionService,
        IDynamicIntercomRecentsService dynamicIntercomRecentsService,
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
            intercomService,
            callHistoryService,
            transcriptionService,
            uiClickModeService)
    {
        _gatewayService = gatewayService;
        _taskFactory = taskFactory;
        _dynamicIntercomUserService = dynamicIntercomUserService;
        _dynamicIntercomRecentsService = dynamicIntercomRecentsService;
        _intercomActivityRecordService = intercomActivityRecordService;

        // Hardware handler. An AudioDeviceTarget argument keeps Toggle and targets that device, an
        // IntercomInvokeMode argument replaces Toggle, and any other object invokes Toggle with no
        // device target.
        InvokeAction = o =>
        {
            AudioDeviceTarget? audioDeviceTarget = null;
            var invocationMode = IntercomInvokeMode.Toggle;

            if (o is AudioDeviceTarget aDT) audioDeviceTarget = aDT;
            else if (o is IntercomInvokeMode action) invocationMode = action;

            Invoke(invocationMode, InvokeSource.Hardware, audioDeviceTarget);
        };
    }

    /// <summary>
    /// Outgoing calls report Request's far end and ignore the stored value; incoming calls report
    /// what the setter stored.
    /// </summary>
    public IDynamicIntercomUser? OffnetUser
    {
        get => IsOutgoing ? Request?.Farend : _offnetUser;
        set => _offnetUser = value;
    }

    public ISipIntercomCallInfo? Request { get; set; }
    public bool IsOutgoing { get; set; }
    public string FarEndNumber { get; private set; }

    /// <summary>
    /// Only incoming calls may float.
    /// </summary>
    public override bool AllowFloat => !IsOutgoing;
    public override bool AllowMute => true;
    public override ClickHandlerMode ClickHandlerMode
    {
        get => _clickHandlerMode;
        protected set => SetProperty(ref _clickHandlerMode, value);
    }

    /// <summary>
    /// The previous token is cancelled and disposed, so only the most recent timer can act. After
    /// ConnectionTimeOutInSeconds the check runs on the gateway queue; if the state is still
    /// Offline, the call is dropped through DropOrPower and the button is disposed. The drop result
    /// is ignored.
    /// </summary>
    public void BeginSelfDestruct()
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = new CancellationTokenSource();

        // The timer captures this local copy, so a later BeginSelfDestruct that replaces the field
        // cannot revive or cancel the wrong check.
        var localTokenSource = _cancellationTokenSource;
        _taskFactory.DelayAndContinue(TimeSpan.FromSeconds(ConnectionTimeOutInSeconds), _ =>
        {
            _gatewayService.RunOnGatewayQueue(_ =>
            {
                if (localTokenSource.IsCancellationRequested) return;

                if (State.IsOffline)
                {
                    ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>(
                        new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.DropOrPower, null)
                        {
                            ExecuteResult = r => { }
                        });
                    Dispose();
                }
            });
        });
    }

    /// <summary>
    /// The button starts Disabled; only a state machine result can enable clicks. The device type
    /// is copied from the request only when its target speed dial is the concrete
    /// SipDynamicIntercomSpeedDialModel. An empty label content falls back to the far end's last
    /// name, or to empty when there is none.
    /// </summary>
    public override void InitializeUserInterface(UserInfo userInfo, ButtonArr buttonArr)
    {
        base.InitializeUserInterface(userInfo, buttonArr);

        ClickHandlerMode = ClickHandlerMode.Disabled;
        if (Request?.TargetSpeedDial is SipDynamicIntercomSpeedDialModel) AudioDeviceType = Request.DeviceTarget;

        if (string.IsNullOrEmpty(ButtonContentString))
            ButtonContentString = !string.IsNullOrEmpty(Request?.Farend.LastName)
                ? Request?.Farend.LastName
                : string.Empty;
    }

    /// <summary>
    /// Handles only expiring files whose name starts with "iCM", and only for this button's device
    /// while it is busy. A transcription request keyed by the file name without its extension is
    /// created first, and then the recording rollover is recorded under the offnet user's name or
    /// the gateway session's Cname.
    /// </summary>
    public override void OnWaveFileExpired(object sender, WaveFileExpiredArgs args)
    {
        if (!args.FileName.StartsWith("iCM")) return;
        
        if (!AudioDeviceType.Equals(args.AudioDeviceTarget) || !IsBusy) return;
                
        TranscriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel,
            System.IO.Path.GetFileNameWithoutExtension(args.FileName),
            EndUsers.Select(x => x.Name).ToList(),
            CallType.Intercom);
        
        // The gateway participant is the session whose Fname is "GATEWAY", matched
        // case-insensitively; when there is none, the name argument falls through to null.
        var session = LastReceivedSo.Sessions.FirstOrDefault(x => x.Fname.Equals("GATEWAY", StringComparison.InvariantCultureIgnoreCase));
        
        _intercomActivityRecordService.RolloverRecordingFileNotification(Button, args.AudioDeviceTarget,
            args.FileName, GetType(), EndUsers, LastReceivedSo, ref UcId, FarEndNumber, OffnetUser?.UserName ?? session?.Cname);
    }

    #region implementation ISipDynamicIntercomViewModel

    public bool Linked
    {
        get => _linked;
        protected set => SetProperty(ref _linked, value);
    }

    public ISipDynamicIntercomSpeedDialModel? SpeedDial
    {
        get => _speedDial;
        private set => SetProperty(ref _speedDial, value);
    }

    /// <summary>
    /// SpeedDial is stored before the speed dial is told to link back to this view model, and
    /// Linked is raised last, so observers of Linked already see SpeedDial set.
    /// </summary>
    public void Link(ISipDynamicIntercomSpeedDialModel speedDial)
    {
        SpeedDial = speedDial;
        SpeedDial.Link(this);
        Linked = true;
    }

    /// <summary>
    /// The speed dial that gets unlinked is Request's target speed dial, cast to the interface; the
    /// SpeedDial field is cleared afterwards whatever it held.
    /// </summary>
    public void UnLink()
    {
        Linked = false;
        (Request?.TargetSpeedDial as ISipDynamicIntercomSpeedDialModel)?.UnLink();
        SpeedDial = null;
    }

    #endregion implementation ISipDynamicIntercomViewModel

    /// <summary>
    /// Socket objects with no matching session for the logged-in user are ignored entirely,
    /// including the state machine. All remaining flags come from this user's session and the
    /// gateway session among the sessions that pass FilterSoPredicate.
    /// </summary>
    public override void SoUpdated(SocketObject socketObject)
    {
        var matchingSessions = socketObject.Sessions.Where(FilterSoPredicate(socketObject)).ToArray();

        var mySession = matchingSessions.FirstOrDefault(x => x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));
        if (mySession is null) return;
        // A missing Mute value counts as unmuted.
        IsMuted = mySession.Mute != null && mySession.Mute.Equals(MuteOn);
        
        var gatewaySession = matchingSessions.FirstOrDefault(x => x.Fname.Equals("GATEWAY", StringComparison.InvariantCultureIgnoreCase));
        // Established only when a gateway session exists and its Est matches EstTrue.
        var est = string.Equals(gatewaySession?.Est, EstTrue);
        var hasFarend = gatewaySession is not null;

        var oldFarendActive = _lastFarendActive;
        // _lastFarendActive is updated inside this expression, so the next update compares against
        // this one even if the transition below throws.
        var farendActive = _lastFarendActive = gatewaySession is not null && gatewaySession.Ch.Equals(ChannelActive);
        // The far mic counts only while the far channel is active; for example, Ch not active with
        // Mic "on" gives false.
        var farMicOn = farendActive && gatewaySession.Mic.Equals(MuteOn);

        var meActive = mySession.Ch.Equals(ChannelActive);
        var myMicOn = mySession.Ch.Equals(ChannelActive) && mySession.Mic.Equals(MuteOn);

        var oldState = State;
        // Example: previous update farend active and this one inactive (or gateway session gone)
        // gives hasGatewayDropped true; two inactive updates in a row give false.
        var hasGatewayDropped = oldFarendActive && !farendActive;
        
        try
        {
            TransitionState(socketObject, oldState, farendActive, est, farMicOn, hasGatewayDropped, hasFarend, myMicOn,
                meActive, gatewaySession);

            // Invoke sets DeviceToggling when it switches device. The toggle start is recorded
            // once a socket object arrives with AudioDeviceType different from
            // _previousDeviceTarget, and the flag is then cleared so it is recorded only once.
            if (DeviceToggling && _previousDeviceTarget != AudioDeviceType)
            {
                _intercomActivityRecordService.ToggleDeviceStart(Button, AudioDeviceType,
                    socketObject.RecFilename, GetType(), EndUsers, socketObject, ref UcId, FarEndNumber, OffnetUser?.UserName ?? gatewaySession?.Cname);
                DeviceToggling = false;
            }

            // When a call leaves an active state for Offline or Idle while muted, the channel mute
            // is cleared on the gateway.
            if (State.IsOffline || State.IsIdle)
            {
                if (!oldState.IsOffline && !oldState.IsIdle && IsMuted && AllowMute)
                {
                    GatewayService.MuteChannel(C9RefNum, false);
                }
            }

            // Disposal follows PreviousState, which this class does not set. Any state except
            // Offline going to Offline disposes; an active state going to Idle disposes; Offline
            // to Idle does not, so an outgoing call can wait in Idle.
            if ((!PreviousState.IsOffline && State.IsOffline) ||
                (!PreviousState.IsOffline && !PreviousState.IsIdle && State.IsIdle))
            {
                Dispose();
            }
        }
        catch (Exception e)
        {
            // The exception is logged with every input flag and not rethrown, so one failed
            // transition does not stop later socket updates.
            var message =
                $"Sip Dynamic Intercom: Error while transitioning into state: oldState: {oldState}, farendActive: {farendActive}, est: {est}, farMicOn: {farMicOn}, hasGatewayDropped:{hasGatewayDropped}, hasFarend:{hasFarend}, myMicOn:{myMicOn}, meActive:{meActive}";
            _logService.Error(e, message);
        }
    }

    /// <summary>
    /// A linked speed dial button is refreshed too, so it mirrors this call's cloud hub state.
    /// </summary>
    protected override void RefreshCloudHub(bool updateCallWell = false)
    {
        base.RefreshCloudHub(updateCallWell);

        if (Linked)
            CloudHubService.UpdateButton(SpeedDial, updateCallWell);
    }

    /// <summary>
    /// Order matters here. The new state is set first, then the click mode is set and the
    /// self-destruct timer is handled. An Invalid result returns early. Otherwise ring actions run,
    /// then incoming-call handling, far-end number, gateway errors, the confirmation tone and any
    /// drop, and finally activity records, call history and recents, all of which see the updated
    /// State, EndUsers and FarEndNumber.
    /// </summary>
    private void TransitionState(SocketObject socketObject, IntercomState oldState, bool farendActive, bool est,
        bool farMicOn, bool hasGatewayDropped, bool hasFarend, bool myMicOn, bool meActive,
        Session? gatewaySession)
    {
        // The preconditions combine the old state, gateway and user flags with IsOutgoing; the
        // state machine maps them to a new state, a click action and a list of actions.
        var preConditions = new SipIntercomStatePreconditions(oldState, farendActive, est, farMicOn,
            hasGatewayDropped, hasFarend, IsOutgoing, myMicOn);
        var sipIntercomStateChange = SipIntercomStateMachine.GetState(preConditions);
        
        State = sipIntercomStateChange.State;
        
        // Updates that stay Offline or stay Idle log only the received message; every other update
        // also logs the preconditions and the state machine result.
        if (oldState.IsOffline && State.IsOffline || oldState.IsIdle && State.IsIdle)
            _logService.Info(socketObject.SocketObjectRecorder?.GenerateMessage(null, RecordedWhen.SocketObjectReceived), Loggers.SocketObject);
        else
            _logService.Info(socketObject.SocketObjectRecorder?.GenerateMessage(new { preConditions, sipIntercomStateChange }, RecordedWhen.StateMachineResult), Loggers.SocketObject);

        if (IsOutgoing && !_roomEstablished && State.IsIdle)
            _roomEstablished = true;

        // Inherit keeps the current click mode; any other click action replaces it.
        ClickHandlerMode = sipIntercomStateChange.ClickAction.Equals(ClickHandlerMode.Inherit)
            ? ClickHandlerMode
            : sipIntercomStateChange.ClickAction;

        // Cancels the self-destruct timer. An outgoing call that was still Offline then requests a
        // Play connection. Its result links the target speed dial only if the call is still Idle,
        // then connects the SIP call to the far-end phone number; a null result or no connection
        // disposes the button.
        if (sipIntercomStateChange.State.IsIdle && IsOutgoing || !IsOutgoing && sipIntercomStateChange.State.IsURing)
        {
            _cancellationTokenSource!.Cancel();
            if (IsOutgoing && oldState.IsOffline)
            {
                ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>(
                    new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.Play, null)
                    {
                        ExecuteResult = r =>
                        {
                            if (Request.TargetSpeedDial is ISipDynamicIntercomSpeedDialModel speedDial && State.IsIdle)
                                Link(speedDial);

                            if (r is not null && r.ToConnect is not null)
                            {
                                _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                AudioDeviceType = r.ToConnect.Device;

                                // SetupPhoneNumber runs before PhoneNumber is read, so the connect
                                // call gets the prepared number.
                                Request.Farend.SetupPhoneNumber();
                                GatewayService.SipIntercomConnect(C9RefNum, Request.Farend.PhoneNumber, true, r.ToConnect.Device);
                                CallDurationStartTime = DateTime.Now;
                                _intercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                            }
                            else
                            {
                                Dispose();
                            }
                        }
                    });
            }
        }

        // Invalid result: if this user's channel or mic is active, the state is forced to Idle
        // when a gateway session exists, or Offline when none does; the call is dropped, the
        // recovery is logged, and ArStopAuto is recorded. Otherwise the missing transition is only
        // logged. Both paths return before any ringing, history or recents work.
        if (sipIntercomStateChange.Actions is not null &&
            sipIntercomStateChange.Actions.Contains(TransitionAction.Invalid))
        {
            if (meActive || myMicOn)
            {
                State = hasFarend ? IntercomState.Idle : IntercomState.Offline;
                ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>(
                    new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.DropOrPower, null)
                    {
                        ExecuteResult = r => { }
                    }
                );

                _logService.Error($"Forced transition could be found from Intercom state: {State} with parameters: myCh:{meActive}, myMic:{myMicOn}, others:{hasFarend}, othCh:{farendActive}, othMic:{farMicOn}" 
                                  + Environment.NewLine + "Auto recovery process starts");
                _intercomActivityRecordService.UpdateIntercomActivityRecord(State,
                    oldState, Button, new[] { TransitionAction.ArStopAuto }, socketObject, GetType(), AudioDeviceType, EndUsers,
                    false, ref AutoAnswerInvoked, ref UcId, FarEndNumber, OffnetUser?.UserName ?? gatewaySession?.Cname);
            }
            else
            {
                _logService.Error(
                    $"No transition could be found from Intercom state: {State} with parameters: myCh:{meActive}, myMic:{myMicOn}, others:{hasFarend}, othCh:{farendActive}, othMic:{farMicOn}");
            }

            return;
        }

        // The drop is only noted here and issued after notifications and the confirmation tone.
        var shouldDrop = sipIntercomStateChange.Actions.Contains(TransitionAction.DropCall);
        if (sipIntercomStateChange.Actions.Contains(TransitionAction.PlayRing))
            IntercomService.IntercomCallIRing(C9RefNum, AudioDeviceType);

        if (sipIntercomStateChange.Actions.Contains(TransitionAction.StopRing))
            IntercomService.IntercomStopIRing(C9RefNum);

        if (sipIntercomStateChange.Actions.Contains(TransitionAction.StopRung))
            IntercomService.IntercomStopURing(C9RefNum);

        // Entering AllBusy straight from Offline resolves the far-end label from the gateway's
        // caller id.
        if (oldState.IsOffline && State.IsAllBusy)
            CalculateButtonLabel(gatewaySession);

        // Auto-answer happens only in auto mode and when neither do-not-disturb nor editing mode
        // is on. The connection result is handled on the gateway queue: a connection joins the
        // channel on the chosen device and marks the call auto-answered, while no connection falls
        // back to ringing. Every other case rings directly. The label is resolved in both cases.
        if (sipIntercomStateChange.Actions.Contains(TransitionAction.ReceiveCall))
        {
            if (ReceiveCallState.IsAutoAction() && !IntercomService.IsDnd && !IntercomService.IsEditingMode)
            {
                AlertIncomingCall(AllowPopupNotification, true);

                ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>(
                    new SipDynamicIntercomConnectionRequest(this, ReceiveCallState.ToIntercomInvokeMode(), null)
                    {
                        ExecuteResult = r =>
                        {
                            GatewayService.RunOnGatewayQueue(eventGateway =>
                            {
                                _intercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                
                                if (r.ToConnect is IntercomConnection c)
                                {
                                    AudioDeviceType = c.Device;
                                    eventGateway.ConnectToChannelOnHandset(Button.C9RefNum, true, c.Device);
                                    AutoAnswerInvoked = true;
                                    CallDurationStartTime = DateTime.Now;
                                }
                                else
                                {
                                    IntercomService.IntercomCallURing(C9RefNum, Priority, RingtoneSilenced);
                                }
                            });
                        }
                    });
            }
            else
            {
                AlertIncomingCall(AllowPopupNotification, false);
                IntercomService.IntercomCallURing(C9RefNum, Priority, RingtoneSilenced);
                _intercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
            }

            CalculateButtonLabel(gatewaySession);
        }

        // FarEndNumber is filled only while empty, so a value set by CalculateButtonLabel or an
        // earlier update is kept. The request's phone number (outgoing) wins over the gateway
        // caller id.
        if (string.IsNullOrEmpty(FarEndNumber))
        {
            FarEndNumber = Request?.Farend.PhoneNumber ?? gatewaySession?.CId;
        }

        if (sipIntercomStateChange.Actions.Contains(TransitionAction.GatewayUnavailable))
        {
            CheckAndPlayErrorToneForGatewayReject(gatewaySession);

            // Only a Statustype that parses to 480 gets the "peer offline" message; a missing
            // session, an unparsable value or any other code gets the generic retry message.
            if (gatewaySession is not null && int.TryParse(gatewaySession.Statustype, out var errorCode) && errorCode == 480)
            {
                NotificationService.Publish("The intercom peer contact is offline.", NotificationLevel.Error);
            }
            else
            {
                NotificationService.Publish("Dynamic intercom call cannot be established. Please retry later.", NotificationLevel.Error);
            }
        }

        TryPlayConfirmationTone(C9RefNum, true, farMicOn);
        
        if (shouldDrop)
        {
            ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>(
                new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.DropOrPower, null)
                {
                    ExecuteResult = c => { }
                }
            );
        }
        
        // EndUsers is rebuilt before the activity record, so the record always lists the single
        // far-end entry.
        EndUsers = SipEndUsersFromSo().ToList();
        _intercomActivityRecordService.UpdateIntercomActivityRecord(State,
            oldState, Button, sipIntercomStateChange.Actions, socketObject, GetType(), AudioDeviceType, EndUsers,
            false, ref AutoAnswerInvoked, ref UcId, FarEndNumber, OffnetUser?.UserName ?? gatewaySession?.Cname);

        // After either kind of activity-record stop, the target device is refreshed.
        if (sipIntercomStateChange.Actions.Contains(TransitionAction.ArStopAuto) ||
            sipIntercomStateChange.Actions.Contains(TransitionAction.ArStopUser))
        {
            UpdateTargetDevice();
        }

        // The history label prefers the linked speed dial's label, then this button's label, then
        // the gateway caller name; the last flag tells history whether a speed dial was linked.
        CallHistoryService.UpdateSipDynamicIcmHistory(C9RefNum, sipIntercomStateChange.Actions, State,
            OffnetUser?.UserName ?? gatewaySession?.Cname,
            SpeedDial?.ButtonLabel ?? this.ButtonLabel ?? gatewaySession?.Cname, FarEndNumber,
            IsOutgoing, SpeedDial is not null);

        // The recents entry stores only the part before '@'; for example "1234@host" yields
        // "1234", and an empty part skips the entry.
        if (sipIntercomStateChange.Actions.Contains(TransitionAction.HsStart))
        {
            var farendNumber = FarEndNumber.Split('@').FirstOrDefault();
            if(!string.IsNullOrEmpty(farendNumber))
                _dynamicIntercomRecentsService.CreateSipDynamicEntry(C9RefNum, OffnetUser?.UserName ?? gatewaySession?.Cname, OffnetUser?.FullName ?? gatewaySession?.Cname, farendNumber);
        }
    }

    /// <summary>
    /// Always yields exactly one entry, named "Offnet" when no offnet user is known.
    /// </summary>
    public IEnumerable<FarEndUserInformation> SipEndUsersFromSo()
    {
        var user = new FarEndUserInformation { Name = OffnetUser?.FullName ?? "Offnet" };

        yield return user;
    }

    /// <summary>
    /// Advanced settings and settings application do nothing for this button type.
    /// </summary>
    public override void ShowAdvancedSettings()
    {
    }

    public override void ApplySettings(Settings settings)
    {
    }

    /// <summary>
    /// No session maps to a button user for this button type.
    /// </summary>
    protected override ButtonUser? GetButtonUser(Session session, BtnInfo info)
    {
        return null;
    }

    public override bool GetPrivacy()
    {
        return false;
    }

    public override void UpdateActivitiesOnFloat()
    {
        // Noop
    }

    /// <summary>
    /// Readiness is not tracked for this button type.
    /// </summary>
    protected override void TryUpdateIsReady(IntercomState oldState, IntercomState newState)
    {
    }

    public override IntercomType IntercomType { get; } = IntercomType.SipDynamicIntercom;

    /// <summary>
    /// Derived from the intercom service's SIP dynamic auto-answer flag on every read; values
    /// assigned to the setter are discarded.
    /// </summary>
    public override ReceiveCallMode ReceiveCallState
    {
        get => IntercomService.IsSipDynamicAutoAnswer ? ReceiveCallMode.AutoAnswer : ReceiveCallMode.Ring;
        set
        {
            // No-op
        }
    }

    private void CalculateButtonLabel(Session? gatewaySession)
    {
        var splitCId = gatewaySession?.CId?.Split('@');
        
        if (splitCId?.Length == 2 && splitCId.All(p => !string.IsNullOrEmpty(p)))
        {
            var response = _dynamicIntercomUserService.GetSipIntercomUser(splitCId[0]);
            if (response.Wait(2500))
            {
                OffnetUser = response.Result;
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

        ButtonLabel = OffnetUser?.FullName ??
                      (string.IsNullOrEmpty(gatewaySession.Cname) ? "Offnet" : gatewaySession.Cname);
    }

    /// <summary>
    /// A fixed volume of 20, so InitializeGateway never marks the ringtone as silenced.
    /// </summary>
    protected override int GetVolumeFromSettings()
    {
        return 20;
    }

    /// <summary>
    /// Subscribes this single button with the user's global intercom mute preference and the given
    /// channel, mic and device state, then marks the gateway as initialized.
    /// </summary>
    private void SubscribeToButton(bool enableAudioHistory, bool channelActive, bool micOn, int device, string dialNum)
    {
        var intercomMute = UserPreferenceCacheService.General.IntercomMute;
        GatewayService.SubscribeMultipleAdhocIntercoms(new List<SubscribeItem>
        {
            new()
            {
                C9Ref = C9RefNum,
                ButtonGroupId = Button.GroupId,
                DialNum = dialNum,
                EnableAudioHistory = enableAudioHistory,
                Volume = Volume
            }
        }, intercomMute, channelActive, micOn, device, InitiallyRecorded);
        GatewayInitialized = true;
    }

    /// <summary>
    /// Three paths. Outgoing calls request Play on the gateway queue and subscribe with channel and
    /// mic on and the far-end number; if no connection is offered, nothing is subscribed here.
    /// Incoming auto-answer calls subscribe active with the mic on only in Talk mode, or passive
    /// when no connection is offered. Ringing calls subscribe passively on device 0. With
    /// initGateway false, only the volume is set.
    /// </summary>
    public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudioHistory,
        bool initGateway = true)
    {
        Volume = GetVolumeFromSettings();
        RingtoneSilenced = Volume == 0;
        
        if (initGateway)
        {
            if (IsOutgoing)
            {
                GatewayService.RunOnGatewayQueue(eventGateWay =>
                {
                    // An existing device is passed as a preference; None means let the connection
                    // strategy choose.
                    AudioDeviceTarget? deviceTarget = AudioDeviceType != AudioDeviceTarget.None ? AudioDeviceType : null;
                    ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>(
                        new SipDynamicIntercomConnectionRequest(this, IntercomInvokeMode.Play, deviceTarget)
                        {
                            ExecuteResult = r =>
                            {
                                if (Request.TargetSpeedDial is ISipDynamicIntercomSpeedDialModel speedDial)
                                    Link(speedDial);

                                if (r.ToConnect is not null)
                                {
                                    _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                    AudioDeviceType = r.ToConnect.Device;
                                    Request.Farend.SetupPhoneNumber();
                                    SubscribeToButton(enableAudioHistory, true, true, (int)r.ToConnect.Device, 
                                        Request.Farend.PhoneNumber);
                                    CallDurationStartTime = DateTime.Now;
                                    _intercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                }
                            }
                        });
                });
                return;
            }

            if (ReceiveCallState != ReceiveCallMode.Ring)
            {
                GatewayService.RunOnGatewayQueue(eventGateWay =>
                {
                    AudioDeviceTarget? deviceTarget = AudioDeviceType != AudioDeviceTarget.None ? AudioDeviceType : null;
                    ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>(
                        new SipDynamicIntercomConnectionRequest(this, ReceiveCallState.ToIntercomInvokeMode(), deviceTarget)
                        {
                            ExecuteResult = r =>
                            {
                                if (r.ToConnect is not null)
                                {
                                    _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                    AudioDeviceType = r.ToConnect.Device;
                                    SubscribeToButton(enableAudioHistory, true, r.ToConnect.InvokeMode == IntercomMode.Talk,
                                        (int)r.ToConnect.Device, string.Empty);
                                    AutoAnswerInvoked = true;
                                    CallDurationStartTime = DateTime.Now;
                                    _intercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                }
                                else
                                {
                                    SubscribeToButton(enableAudioHistory, false, false, 0, string.Empty);
                                }
                            }
                        });
                });
                return;
            }

            SubscribeToButton(enableAudioHistory, false, false, 0, string.Empty);
        }
    }

    /// <summary>
    /// Teardown runs in Dispose(bool), and finalization is suppressed.
    /// </summary>
    public override void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Stops the incoming ring, unsubscribes, closes the recent entry, and, for an outgoing call
    /// that never reached Idle, logs the KPI, plays the error tone and notifies the user.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (_disposed) return;

        if (disposing)
        {
            IntercomService.IntercomStopIRing(C9RefNum);
            UnsubscribeFromChannel();
            _dynamicIntercomRecentsService.CloseRecentEntry(C9RefNum);
            if (IsOutgoing && !_roomEstablished)
            {
                _logService.Kpi($"Intercom Error Tone Occurred on {C9RefNum}");
                IntercomService.PlayErrorTone(AudioDeviceType, C9RefNum);
                NotificationService.Publish("Dynamic intercom call cannot be established. Please retry later.", NotificationLevel.Error);
                
            }

            // Button removal and unlinking are queued on the UI dispatcher, so they finish after
            // Dispose returns.
            DispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                ButtonStore.RemoveButton(this);
                CloudHubService.RemoveButton(this);
                UnLink();
            });
        }

        _disposed = true;
    }

    /// <summary>
    /// Going offline always ends this button's life as well.
    /// </summary>
    public override void SetOffline()
    {
        base.SetOffline();
        Dispose();
    }
    
    /// <summary>
    /// Non-hardware invokes release the pressed state. Invokes are ignored while the gateway is
    /// reconnecting or clicks are Disabled. A device switch records the toggle stop and sets
    /// DeviceToggling, so SoUpdated records the toggle start; any other connection joins the SIP
    /// call with an empty number on the chosen device.
    /// </summary>
    public override void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource,
        AudioDeviceTarget? audioDeviceTarget = null)
    {
        if (invokeSource != InvokeSource.Hardware && IsPressedDown) IsPressedDown = false;

        if (GatewayService.Reconnecting || ClickHandlerMode.Equals(ClickHandlerMode.Disabled))
        {
            _logService.Info($"Button ignored clickHandlerMode={ClickHandlerMode})");
            return;
        }

        ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>(
            new SipDynamicIntercomConnectionRequest(this, invokeMode, audioDeviceTarget, invokeSource)
            {
                ExecuteResult = r =>
                {
                    if (r is not null)
                    {
                        if (r.ToConnect is IntercomConnection c)
                        {
                            if (r.IsSwitchingDevice)
                            {
                                _logService.Info($"Calling GatewayService.SwitchDevice Device={r.ToConnect.Device}, C9RefNum={C9RefNum}");
                                var gatewaySession = LastReceivedSo.Sessions.FirstOrDefault(x => x.Fname.Equals("GATEWAY", StringComparison.InvariantCultureIgnoreCase));
                                _intercomActivityRecordService.ToggleDeviceStop(Button, AudioDeviceType,
                                    GetType(), EndUsers, LastReceivedSo, OffnetUser?.UserName ?? gatewaySession?.Cname, null);

                                GatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
                                DeviceToggling = true;
                            }
                            else
                            {
                                GatewayService.SipIntercomConnect(C9RefNum, string.Empty, true, c.Device);
                                CallDurationStartTime = DateTime.Now;
                            }
                        }
                    }
                }
            });
    }

    /// <summary>
    /// Phone hardware never changes the pressed state. Only key-down toggles the call, and the
    /// method always returns false.
    /// </summary>
    public override bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, 
        AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
    {
        if (hardwareType != HardwareType.Phone) IsPressedDown = isKeyDown;

        if (isKeyDown)
            Invoke(IntercomInvokeMode.Toggle, InvokeSource.Hardware, audioDeviceTarget);

        return false;
    }
}
