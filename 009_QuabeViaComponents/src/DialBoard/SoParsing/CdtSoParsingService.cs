/*
 * Turns each socket object received for a cloud dial tone extension appearance into that
 * appearance's new call state, privacy lock and activity records, then uploads the state change.
 * ParseSoForItemType decides whether an object is applied now or kept for later, depending on
 * provisioning and registration. DoStateTransition then sends the object to one of three
 * transition paths: box-on, unsupervised conference, or the standard path, which picks a
 * supervisor or peer state table by the appearance's current state machine. Each path builds a
 * preconditions object from the gateway, conference, self and peer sessions. It feeds that into a
 * state table, lets the appearance apply the result, and updates the activity record service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Common.RemoteControl;
using DrameNix.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using DrameNix.Common.DispatcherProvider;
using C9StateMachine;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.Settings.ButtonBoard;
using Newtonsoft.Json;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.SoParsing
{
    /// <summary>
    /// Static predicates read the sessions of a socket object through so.Query, and instance
    /// methods apply the results to a CdtExtensionAppearanceModel. UserName and the session helpers
    /// (Self, Peers, GatewaySession, ConfSession and the like) come from the base class. Predicates
    /// that take a user name treat that user's session as "self" and the other user sessions as
    /// peers.
    /// </summary>
    public class CdtSoParsingService : SoParsingServiceBase<CdtExtensionAppearanceModel>
    {
        // local services
        private readonly ILogService _logService;
        /// <summary>
        /// Gets call-record updates at each transition, and builds the box-on model when a call
        /// enters box-on.
        /// </summary>
        private readonly ICloudDialToneActivityRecordService _activityRecordService;
        private readonly IPaginationService _paginationService;
        /// <summary>
        /// Used to invoke connection strategies, such as the on-call request after entering box-on
        /// and the self-release after an invalid state.
        /// </summary>
        private readonly IButtonStore _buttonStore;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IGatewayService _gatewayService;
        private readonly INotificationService _notificationService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IButtonBoardPresenter _buttonBoardPresenter;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IRemoteControllerManager _remoteControllerManager;
        /// <summary>
        /// Gets the CTI state before and after each transition, at the end of DoStateTransition.
        /// </summary>
        private readonly ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> _cdtRemoteStatusUploader;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        
        
        /// <summary>
        /// Hold values that a session reports while it is part of a conference hold or a transfer
        /// hold, as distinct from a plain hold of "on".
        /// </summary>
        protected const string ConfHold = "hconf";
        protected const string TrHold = "hxfer";
        protected const string CdtMuteOn = "on";
        /// <summary>
        /// Gateway Reg and Est fields count as true only when they equal this lowercase text
        /// exactly, because string.Equals compares ordinally and is case-sensitive.
        /// </summary>
        private const string Registered = "true";
        private const string Established = "true";
        
        /// <summary>
        /// True only when the gateway session exists and its Reg field is "true". A missing gateway
        /// session yields null, which never equals the constant.
        /// </summary>
        public static readonly Func<SocketObject, bool> CdtRegistered = 
            so => string.Equals(GatewaySession(so)?.Reg, Registered);
        /// <summary>
        /// Needs both a gateway session in the object and an extension already marked registered,
        /// so it reflects the registration state stored before this object, not Reg inside it.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, bool> CdtHasFarEnd =
            (so, item) => HasGateWay(so) && item.ExtensionViewModel.IsRegistered;
        /// <summary>
        /// A gateway counts as connected only when it is active, its mic is on, and its session
        /// reports Est as "true". All three must hold.
        /// </summary>
        public static readonly Func<SocketObject, bool> GateWayConnected = 
            so => GateWayActive(so) && GateWayMicOn(so) && string.Equals(GatewaySession(so)?.Est, Established);
        /// <summary>
        /// Holds only when at least one peer has an active channel and every such peer has Hold
        /// "on". Conference or transfer hold values do not count here.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> AllActivePeerNormalHold
            = (so, item, uName) =>
            {
                // The result is materialised so that the Any and All checks below run over the
                // same filtered set.
                var activeConfPeers = Peers(so, uName).Where(s => string.Equals(s.Ch, "active")).ToArray();
                // Any() guards against the vacuous truth of All() on an empty set, so no active
                // peers gives false rather than true.
                return activeConfPeers.Any() && activeConfPeers.All(s => string.Equals(s.Hold, "on"));
            };
        /// <summary>
        /// True when this user's own session exists, is on conference hold ("hconf"), and still has
        /// an active channel. Null Hold or Ch values give false.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> SelfConferenceHold =
            (so, item, uName) =>
            {
                var me = Self(so, uName);
                return me != null && me.Hold != null && me.Hold.Equals(ConfHold) && me.Ch != null && me.Ch.Equals("active");
            };
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> SelfTransferHold =
            (so, item, uName) =>
            {
                var me = Self(so, uName);
                return me != null && me.Hold != null && me.Hold.Equals(TrHold) && me.Ch != null && me.Ch.Equals("active");
            };
        /// <summary>
        /// Peer counterpart of SelfConferenceHold: any single peer on conference hold with an
        /// active channel is enough. The null-conditional on Ch makes a missing channel count as
        /// false.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> PeerConferenceHold
            = (so, item, uName) => Peers(so, uName).Any(p => string.Equals(p.Hold, ConfHold) && ((p.Ch?.Equals("active")) ?? false));
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> PeerTransferHold
            = (so, item, uName) => Peers(so, uName).Any(p => string.Equals(p.Hold, TrHold) && ((p.Ch?.Equals("active")) ?? false));
        /// <summary>
        /// Parses the gateway session's Statustype as an integer. For example "3" gives 3, while a
        /// missing session, a missing field or text like "x" gives 0.
        /// </summary>
        public static readonly Func<SocketObject, int> StatusNumber =
            so =>
            {
                var sessStatus = GatewaySession(so)?.Statustype ?? string.Empty;
                if (int.TryParse(sessStatus, out var status))
                {
                    return status;
                }
                return 0;
            };
        public static readonly Func<SocketObject, string> SocketId = so => GatewaySession(so)?.SocketId;
        /// <summary>
        /// Muted means this user's session reports Mute exactly "on". No self session means not
        /// muted.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> CdtMute = (so, item, uName)
            => string.Equals(Self(so, uName)?.Mute, CdtMuteOn);
        /// <summary>
        /// Conference flags come from the conference session. Without one, InConf and IsBase are
        /// both false, so both leg checks are false too.
        /// </summary>
        public static readonly Func<SocketObject, bool> InConf = so => string.Equals(ConfSession(so)?.InConf, "true");
        /// <summary>
        /// The appearance whose C9RefNum matches the conference session's Base is the base leg (leg
        /// 1). Every other appearance in the conference is leg 2.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, bool> IsBase = (so, item) => string.Equals(ConfSession(so)?.Base, item.C9RefNum);
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, bool> InConfLeg1 = (so, item) => InConf(so) && IsBase(so, item);
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, bool> InConfLeg2 = (so, item) => InConf(so) && !IsBase(so, item);
        public static readonly Func<SocketObject, string> Supervisor = so => ConfSession(so)?.Supervisor;
        /// <summary>
        /// Compares only the user-name prefix of the supervisor's pid with that of this user's pid,
        /// using GetUsernameFromPid. It is false when the user has no session in the object.
        /// </summary>
        public static readonly Func<SocketObject, string, bool> IsSupervisor = (so, uName)
            => Self(so, uName) != null && string.Equals(GetUsernameFromPid(Supervisor(so)), GetUsernameFromPid(Self(so, uName).Pid));

        /// <summary>
        /// Only userInfoCache goes to the base class. Every other dependency is stored for the
        /// transition methods.
        /// </summary>
        public CdtSoParsingService(ILogService logService, IUserInfoCacheService userInfoCache, ICloudDialToneActivityRecordService activityRecordService,
            IPaginationService paginationService, IButtonStore buttonStore, IDispatcherProvider dispatcherProvider,
            IGatewayService gatewayService, INotificationService notificationService,
            ICloudHubService cloudHubService, IButtonBoardService buttonBoardService, IRemoteControllerManager remoteControllerManager,
            ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> cdtRemoteStatusUploader,
            IUserPreferenceCacheService userPreferenceCacheService, IButtonBoardPresenter buttonBoardPresenter,
            IAudioDeviceManager audioDeviceManager)
            : base(userInfoCache)
        {
            _logService = logService;
            _activityRecordService = activityRecordService;
            _paginationService = paginationService;
            _buttonStore = buttonStore;
            _dispatcherProvider = dispatcherProvider;
            _gatewayService = gatewayService;
            _notificationService = notificationService;
            _cloudHubService = cloudHubService;
            _buttonBoardService = buttonBoardService;
            _remoteControllerManager = remoteControllerManager;
            _cdtRemoteStatusUploader = cdtRemoteStatusUploader;
            _userPreferenceCacheService = userPreferenceCacheService;
            _buttonBoardPresenter = buttonBoardPresenter;
            _audioDeviceManager = audioDeviceManager;
        }

        /// <summary>
        /// Entry point for one socket object per appearance. Unprovisioned extensions are ignored.
        /// The primary appearance owns registration and socket id updates, and non-primary
        /// appearances follow the extension's registration state.
        /// </summary>
        public override void ParseSoForItemType(SocketObject so, CdtExtensionAppearanceModel item)
        {
            if (!item.ExtensionViewModel.IsProvisioned)
            {
                return;
            }

            // Mute is refreshed before any state transition, so the transition code sees this
            // object's mute state.
            item.IsMuted = so.Query(CdtMute, item, UserName);
            if (item.IsPrimary)
            {
                // An empty or missing socket id never overwrites a known one. Only a new,
                // non-empty value replaces it.
                var newSocketId = so.Query(SocketId);
                if (!string.IsNullOrEmpty(newSocketId) && item.ExtensionViewModel.SocketId != newSocketId)
                {
                    item.ExtensionViewModel.SocketId = newSocketId;
                }
                // When registration changes, the extension is updated first, so that every
                // transition run below reads the new IsRegistered value.
                var newRegistered = so.Query(CdtRegistered);
                if (item.ExtensionViewModel.IsRegistered != newRegistered)
                {
                    item.ExtensionViewModel.UpdateRegistrationStatus(newRegistered);
                    DoStateTransition(item, so);

                    // Non-primary appearances keep their last object while the extension is
                    // unregistered. When registration flips, those stored objects are replayed so
                    // those appearances catch up without waiting for new data.
                    var nonPrimaryAppearances = item.ExtensionViewModel.Appearances.Where(a => !a.IsPrimary && a.LastReceivedSo != null);
                    foreach (var appearance in nonPrimaryAppearances)
                    {
                        DoStateTransition(appearance as CdtExtensionAppearanceModel, appearance.LastReceivedSo);
                    }
                }
                else
                {
                    DoStateTransition(item, so);
                }
            }
            else if (item.ExtensionViewModel.IsRegistered)
            {
                DoStateTransition(item, so);
            }
            else
            {
                // When the extension is not registered, the object is only stored, with no
                // transition. The primary appearance replays it once registration changes.
                item.LastReceivedSo = so;
            }
        }

        /// <summary>
        /// Runs one transition for an appearance and then the shared follow-up steps: push-to-talk
        /// privacy, the privacy lock, click disabling, stopping a speed dial, and the remote status
        /// upload. The state, state machine and push-to-talk values are captured first, because the
        /// transition paths overwrite them.
        /// </summary>
        public void DoStateTransition(CdtExtensionAppearanceModel lineAppearance, SocketObject so)
        {
            var previousState = lineAppearance.State;
            var previousStateMachine = lineAppearance.StateMachine;
            var previousPushToTalk = lineAppearance.PushToTalk;

            // Gateway data extraction
            var me = so.Sessions.MatchUserSession(UserName);
            var isMicOn = me.IsMicOn();
            var isBoxOn = me.IsBoxOn();
            // The gateway holds the exclusive mic only when its session has the mic on and is
            // established. This is one of four conditions needed to enter box-on.
            var isGatewayOnExclusiveMic = so.Sessions.GatewaySession().IsMicOn() && so.Sessions.GatewaySession().IsEst();
            // Peers are the user sessions left after removing the conference, the gateway and this
            // user. Both the box-on and unsupervised paths use this list.
            var peerSessions = so.Sessions.ExcludeConference().ExcludeGateway().ExcludeUser(UserName).ToList();
            // A non-empty unsupervised conference id moves a Normal appearance into the
            // unsupervised path below.
            var conferenceId = so.Sessions.ConferenceSession().UnsupervisedConferenceId();

            // Order matters: an appearance already in the BoxOn or Unsupervised machine stays on
            // that path before any entry condition is tested. Box-on entry is checked before
            // unsupervised entry.
            if (lineAppearance.StateMachine == CloudDialToneStateMachine.BoxOn)
            {
                BoxOnStateTransition(lineAppearance, so, false, peerSessions);
            }
            else if (lineAppearance.StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                UnsupervisedStateTransition(lineAppearance, so, false, peerSessions, conferenceId);
            }
            else if (isMicOn && isGatewayOnExclusiveMic && isBoxOn && lineAppearance.BoxOnInfo != null)
            {
                // Entering box-on closes the running call record and clears its identifier, so the
                // box-on transition that follows starts a new record.
                _activityRecordService.StopCdtCallRecordOnEnterBoxOn(lineAppearance, peerSessions.SessionUsersToPeers(), so.DeviceFailureFlag);
                lineAppearance.ActivityRecordUniqueIdentifier = string.Empty;
                var boxOnAppearanceModel = new CdtBoxOnExtensionAppearanceModel(_logService, lineAppearance.CdtManager,
                    _buttonStore, _paginationService.FloatManager, _gatewayService, _notificationService, _cloudHubService,
                    lineAppearance.RecordingOnDemandService, lineAppearance.ClickModeService, _buttonBoardService,
                    _activityRecordService, _userPreferenceCacheService, _buttonBoardPresenter, _audioDeviceManager);
                // The new box-on model is set up from the line appearance before the transition.
                // TryUpdateActivitiesList runs only after the transition, so it sees the box-on
                // state.
                boxOnAppearanceModel.Setup(lineAppearance, _paginationService, _dispatcherProvider);
                BoxOnStateTransition(lineAppearance, so, true, peerSessions);
                boxOnAppearanceModel.TryUpdateActivitiesList();

                // After entering box-on, an on-call request is sent through the cloud dial tone
                // connection strategy, with InvokeSource.SoReceive marking this object as the
                // trigger.
                _buttonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtActionResult>(
                    new CdtActionRequest(lineAppearance, CloudDialToneInvokeMode.OnCall, null, InvokeSource.SoReceive, false, false));
            }
            else if (!string.IsNullOrEmpty(conferenceId) && lineAppearance.StateMachine == CloudDialToneStateMachine.Normal)
            {
                // Entering the unsupervised path is limited to the Normal machine. Other machines
                // with a conference id go to the standard path.
                UnsupervisedStateTransition(lineAppearance, so, true, peerSessions, conferenceId);
            }
            else
            {
                // Covers every remaining case, including the supervisor and peer leg machines,
                // which GetStateChange resolves.
                StandardStateTransition(lineAppearance, so);
            }

            // Deal with privacy being turned on but not kept on command
            if (me != null)
            {
                // While push-to-talk is on, privacy follows the user's own session. When
                // push-to-talk has just been released, privacy goes back to the privacy service
                // default instead of keeping the value set during push-to-talk. This step is
                // skipped when the user has no session.
                if (lineAppearance.PushToTalk)
                {
                    lineAppearance.Privacy = so.Query(SelfPrivate, UserName);
                }
                else if(previousPushToTalk)
                {
                    lineAppearance.Privacy = lineAppearance.CdtManager.PrivacyService.IsPrivacyDefaultOn;
                }
            }
            // Check for privacy lock.
            var isPeersHoldStateExclusive = lineAppearance.State.IsUConferenceHold || lineAppearance.State.IsUTransferHold;
            // A conference or transfer hold state on the appearance is passed to the privacy state
            // machine as an exclusive peer hold.
            var precondition = GetPrivacyPreconditions(so, isPeersHoldStateExclusive, lineAppearance);
            var cdtPrivacyChange = CdtPrivacyStateMachine.GetPrivacy(precondition);

            // If idle keep lock on while PTT is on.
            if (lineAppearance.State.IsIdle)
            {
                // In idle, the lock shows the appearance's own privacy flag. In every other state
                // it shows what the privacy state machine decides.
                lineAppearance.ShowPrivacyLock = lineAppearance.Privacy;
            }
            else
            {
                lineAppearance.ShowPrivacyLock = cdtPrivacyChange.DisplayLock;
            }

            // This only ever disables clicking. It never sets another click mode, so re-enabling
            // must happen elsewhere.
            if (!cdtPrivacyChange.CanClickButton)
            {
                lineAppearance.ClickHandlerMode = ClickHandlerMode.Disabled;
            }

            // A speed dial still pending when the line moves from idle to initiated is stopped,
            // because the call has now started.
            if (lineAppearance.PreviousState.IsIdle && lineAppearance.State.IsInitiated)
            {
                lineAppearance.SpeedDial?.StopRequest();
            }

            // The upload uses the state and machine captured at the start of this method as the
            // "before" value, so one upload covers the whole transition, whichever path ran.
            _cdtRemoteStatusUploader.SendStatusUpdate(_remoteControllerManager, lineAppearance,
                                            CdtExtensions.CdtStateToCdtCtiState(previousState, previousStateMachine),
                                            CdtExtensions.CdtStateToCdtCtiState(lineAppearance.State, lineAppearance.StateMachine));
        }

        /// <summary>
        /// Drives the ownerless (unsupervised conference) state table, CdtStateMachineSix. It
        /// applies the result to the appearance and keeps the activity record in step. When
        /// enteringUnsupervised is true, the appearance is joining from the Normal machine in this
        /// call.
        /// </summary>
        private void UnsupervisedStateTransition(CdtExtensionAppearanceModel lineAppearance, SocketObject so, bool enteringUnsupervised, List<Session> peerSessions, string unsupervisedConferenceId)
        {
            // Gateway data extraction
            var confSession = so.Sessions.ConferenceSession();
            var gatewaySession = so.Sessions.GatewaySession();
            var me = so.Sessions.MatchUserSession(UserName);
            // Peers without their mic on are left out, so only mic-on peers decide the peer hold
            // and peer presence inputs below.
            var micOnPeers = peerSessions
                .Where(p => p.IsMicOn())
                .ToList();

            var isConferenceIdAssigned = !string.IsNullOrEmpty(unsupervisedConferenceId);
            // Arguments are positional and must keep this order to match the constructor. For
            // example, self hold means a conference or transfer hold with the mic on, and a plain
            // hold is passed separately as mic on plus Hold on.
            var stateInput =
                new CdtOwnerlessStatePreconditions(lineAppearance.State,
                                                            gatewaySession != null && gatewaySession.IsMicOn(),
                                                            gatewaySession != null && confSession != null,
                                                            isConferenceIdAssigned,
                                                            (me.IsConferenceHold() || me.IsTransferHold()) && me.IsMicOn(),
                                                            micOnPeers.Any(p => p.IsConferenceHold() || p.IsTransferHold()),
                                                            micOnPeers.Any(),
                                                            me.IsMicOn() && me.IsHoldOn(),
                                                            me.IsMicOn());
            // The state is taken before TransitionUnsupervisedState changes it, so the activity
            // record update can compare the old state with nextState.
            var currentState = lineAppearance.State;
            var nextState = CdtStateMachineSix.GetState(stateInput);
            // Far-end users are collected from the appearance's call user list before the
            // transition, so this is the list as it was when the object arrived.
            var unsupervisedCallFarendUsers = lineAppearance.OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallFarendUser>()
                .Select(f => new CdtFarEndUserInformation() { ConnectedNumber = f.CallerId, ContactName = f.DisplayName}).ToList();

            if (enteringUnsupervised)
            {
                // When joining and the gateway gives no Rinfo, the appearance's existing valid far
                // end is added once. Contains relies on CdtFarEndUserInformation equality to avoid
                // a duplicate.
                if (string.IsNullOrEmpty(gatewaySession?.Rinfo))
                {
                    if (lineAppearance.FarEndUserInformation?.IsValidFarend() == true && !unsupervisedCallFarendUsers.Contains(lineAppearance.FarEndUserInformation))
                    {
                        unsupervisedCallFarendUsers.Add(lineAppearance.FarEndUserInformation);
                    }
                }
            }
       
                
            // The appearance applies the new state using the conference id, its own, conference
            // and gateway sessions, all peers and the mic-on peers.
            lineAppearance.TransitionUnsupervisedState(nextState, so, 
                unsupervisedConferenceId,
                me, confSession,
                gatewaySession,
                so.Query(Peers, UserName).ToList(),
                MicOnPeers(so, UserName));
            
            // An invalid result is logged with the button label and both the inputs and the result
            // as JSON. The state is then forced to Idle when a far end exists, or to Offline when
            // it does not.
            var isErrorState = nextState.State.IsInvalid;
            if (isErrorState)
            {
                var message =
                    $"CDT State (Unsupervised) is invalid, Button Label : {lineAppearance.AppearanceInstanceLabel}{Environment.NewLine}{JsonConvert.SerializeObject(stateInput)}{Environment.NewLine}{JsonConvert.SerializeObject(nextState)}";
                _logService.Error(message);
                lineAppearance.State = stateInput.HasFarEnd ? CdtState.Idle : CdtState.Offline;
                // If the user's mic is still on, a self-release is requested. When the result does
                // not list this appearance among those released, the gateway channel is
                // disconnected by force.
                if (stateInput.SelfMicOn)
                {
                    var request = new CdtUnsupervisedConferenceActionRequest(lineAppearance,
                        CloudDialToneInvokeMode.SelfRelease, null, InvokeSource.SoReceive)
                    {
                        ExecuteResult = (result) =>
                        {
                            var releaseResult = result.ToRelease.FirstOrDefault(r => r.Id == lineAppearance.C9RefNum);
                            if (releaseResult == null) _gatewayService.DisconnectFromChannel(lineAppearance.C9RefNum, true); // Force out of bad state.
                        }
                    };
                    _buttonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(request);
                }
            }

            // Built from the call user list after the transition. Self is excluded, and each user
            // is formatted as LastName(Uid) for the activity record.
            var confUsers = lineAppearance.OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallC9User>()
                .Where(u => !u.IsSelf)
                .Select(p => $"{p.LastName}({p.Uid})");
            var peers = confUsers.ToList();
            // A device toggle is recorded once, and only when the audio device really changed. The
            // flag is then cleared so the same toggle is not recorded again.
            if (lineAppearance.DeviceToggling && lineAppearance.PreviousAudioDevice != lineAppearance.AudioDeviceType)
            {
                _activityRecordService.UpdateCloudDialToneActivityRecord(lineAppearance, new CrAction(Cr.Start, CrEvent.ToggleDevice), peers,
                    so.DeviceFailureFlag);
                lineAppearance.DeviceToggling = false;
            }

            // The gateway UcId is set only when joining the unsupervised machine straight from
            // Offline.
            if (enteringUnsupervised && stateInput.PreviousState.IsOffline)
            {
                _activityRecordService.SetLineAppearanceGatewayUcId(lineAppearance);
            }

            // Rebuilt after the transition, so the record gets the far-end users both before (with
            // any added far end) and after this object.
            var unsupervisedCallWhoFarendUsers = lineAppearance.OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallFarendUser>()
                .Select(f => new CdtFarEndUserInformation() { ConnectedNumber = f.CallerId, ContactName = f.DisplayName}).ToList();

            _activityRecordService.UpdateUnsupervisedActivityRecord(lineAppearance, currentState, nextState, peers, unsupervisedCallFarendUsers, unsupervisedCallWhoFarendUsers,
                enteringUnsupervised, so.DeviceFailureFlag);
            // The activity record identifier is cleared when a non-idle appearance becomes idle or
            // drops back to the Normal machine. The next call then starts a new record.
            if (!currentState.IsIdle && (nextState.State.IsIdle || lineAppearance.StateMachine == CloudDialToneStateMachine.Normal))
            {
                lineAppearance.ActivityRecordUniqueIdentifier = string.Empty;
            }
        }

        /// <summary>
        /// Drives the supervisor, peer-leg or normal state tables. It fills the appearance from the
        /// socket object, applies the state change, handles invalid states, and updates the
        /// activity record.
        /// </summary>
        private void StandardStateTransition(CdtExtensionAppearanceModel lineAppearance, SocketObject so)
        {
            // Gateway data extraction
            var hasUnsupervisedPeer = so.Sessions.ExcludeConference().ExcludeGateway().ExcludeUser(UserName)
                .Any(p => p.IsChannelActive() && p.IsMicOn() && p.BoxOn);

            var stateInput = GetPreconditions(lineAppearance, so);
            var stateMachine = lineAppearance.StateMachine;
            // The previously stored object is read before SetFieldsFromSo and TransitionState run,
            // so wasGateWayActive reflects the gateway as it was before this object.
            var previousGateway = lineAppearance.LastReceivedSo;
            var wasGateWayActive = previousGateway != null && previousGateway.Query(GateWayActive);

            // The table is chosen by the appearance's current state machine. The trace log records
            // the row that matched.
            var nextState = GetStateChange(stateMachine, stateInput);
            _logService.Trace($"CdtStateChange CurrentState={stateInput.PreviousState} NextState={nextState.State} RowId={nextState.RowId}");

            var peerSessions = so.Query(Peers, UserName).ToList();
            lineAppearance.IsPeerPrivate = so.Query(PeerPrivateActive, UserName);
            // Fields are copied from the sessions before TransitionState, so the transition works
            // on this object's self, gateway, conference and peer data.
            lineAppearance.SetFieldsFromSo(so.Query(Self, UserName), so.Query(GatewaySession), so.Query(ConfSession),
                peerSessions,
                so.RecFilename, MicOnPeers(so, UserName), so.Query(SelfMicOn, UserName));

            // State and machine are both taken before the transition, because the transition can
            // change the machine as well, for example when moving between leg roles.
            var currentState = lineAppearance.State;
            var currentStateMachine = lineAppearance.StateMachine;
            // Besides the new state, the appearance gets this service, the earlier gateway
            // activity, the gateway channel flag and whether a box-on peer is active.
            lineAppearance.TransitionState(nextState, so, this, wasGateWayActive, stateInput.GwChannel, hasUnsupervisedPeer,
                _activityRecordService);

            // Same recovery as the unsupervised path: log the inputs and result, fall back to Idle
            // or Offline depending on whether there is a far end, and release or disconnect if the
            // user's mic is on.
            var isErrorState = nextState.State.IsInvalid;
            if (isErrorState)
            {
                var message =
                    $"CDT State is invalid, Button Label : {lineAppearance.AppearanceInstanceLabel}{Environment.NewLine}{JsonConvert.SerializeObject(stateInput)}{Environment.NewLine}{JsonConvert.SerializeObject(nextState)}";
                _logService.Error(message);
                lineAppearance.State = stateInput.HasFarEnd ? CdtState.Idle : CdtState.Offline;
                if (stateInput.SelfMicOn)
                {
                    var request = new CdtActionRequest(lineAppearance, CloudDialToneInvokeMode.SelfRelease, null, InvokeSource.SoReceive)
                    {
                        ExecuteResult = (result) =>
                        {
                            var releaseResult = result.ToRelease.FirstOrDefault(r => r.Id == lineAppearance.C9RefNum);
                            if (releaseResult == null) _gatewayService.DisconnectFromChannel(lineAppearance.C9RefNum, true); // Force out of bad state.
                        }
                    };
                    _buttonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtActionResult>(request);
                }
            }

            // The record action is chosen from the old and new state and machine, so it is
            // computed after TransitionState has run.
            var activityRecordCrAction = _activityRecordService.GetCloudDialToneActivityRecordCrAction(currentState, lineAppearance.State, stateInput, currentStateMachine, lineAppearance.StateMachine);
            var confUsers = GetConfUsers(so);
            var isBase = IsBase?.Invoke(so, lineAppearance);
            // The base leg reports the conference's user list, and any other leg reports its own
            // peer sessions. A missing conference session makes GetConfUsers return null.
            var peers = isBase == true ? confUsers : peerSessions.SessionUsersToPeers();
            if (lineAppearance.DeviceToggling && lineAppearance.PreviousAudioDevice != lineAppearance.AudioDeviceType)
            {
                _activityRecordService.UpdateCloudDialToneActivityRecord(lineAppearance, new CrAction(Cr.Start, CrEvent.ToggleDevice), peers,
                    so.DeviceFailureFlag);
                lineAppearance.DeviceToggling = false;
            }

            // The gateway UcId is set only when a call starts, that is, when the line moves from
            // Offline or Idle to any other state.
            if ((stateInput.PreviousState.IsOffline || stateInput.PreviousState.IsIdle) && 
                (!nextState.State.IsOffline && !nextState.State.IsIdle))
            {
                _activityRecordService.SetLineAppearanceGatewayUcId(lineAppearance);
            }
            _activityRecordService.UpdateCloudDialToneActivityRecord(lineAppearance, activityRecordCrAction, peers,
                so.DeviceFailureFlag);
            // The record identifier is cleared only when a call ends, that is, when the line moves
            // from a live state back to Offline or Idle. It is cleared after the record update
            // above has used it.
            if (!stateInput.PreviousState.IsOffline && !stateInput.PreviousState.IsIdle &&
                (nextState.State.IsOffline || nextState.State.IsIdle))
            {
                lineAppearance.ActivityRecordUniqueIdentifier = string.Empty;
            }

        }

        /// <summary>
        /// Returns null when there is no conference session or no user list in it. Otherwise the
        /// conference's user list is converted with this user's own session passed in, to identify
        /// the current user.
        /// </summary>
        public List<string> GetConfUsers(SocketObject so)
        {
            var conferenceSession = so.Query(ConfSession);
            if(conferenceSession == null)
                return null;
            var userInConf = conferenceSession.AUserInConf;
            return userInConf?.ToConfUsers(Self?.Invoke(so, UserName));
        }

        /// <summary>
        /// Drives the box-on state table, CdtStateMachineFive. When enteringBoxOn is true,
        /// DoStateTransition has just built the box-on model. Leaving box-on tears down the box-on
        /// wrapper and marks history stop.
        /// </summary>
        private void BoxOnStateTransition(
            CdtExtensionAppearanceModel lineAppearance,
            SocketObject so, bool enteringBoxOn, IList<Session> peerSessions)
        {
            // Gateway data extraction
            var confSession = so.Sessions.ConferenceSession();
            var gatewaySession = so.Sessions.GatewaySession();
            var me = so.Sessions.MatchUserSession(UserName);

            // The peer unmuted input simplifies to: any active mic-on peer that is not box-on or
            // not muted. The self inputs require an active channel with the mic on, and the second
            // one also requires mute off.
            var stateInput =
                new CdtBoxOnStatePreconditions(lineAppearance.State,
                                                gatewaySession != null && gatewaySession.IsChannelActive() && gatewaySession.IsMicOn() && gatewaySession.IsEst(),
                                                confSession != null && confSession.IsChannelActive() && confSession.IsMicOn(),
                                                lineAppearance.ExtensionViewModel.IsRegistered && gatewaySession != null,
                                                peerSessions.Any(p => p.IsChannelActive() && p.IsMicOn()),
                                                peerSessions.Any(p => p.IsChannelActive() && p.IsMicOn() && (!p.BoxOn || (p.BoxOn && !p.IsMuteOn()))),
                                                me != null && me.IsChannelActive() && me.IsMicOn(),
                                                me != null && me.IsChannelActive() && me.IsMicOn() && !me.IsMuteOn());

            var currentState = lineAppearance.State;
            var nextState = CdtStateMachineFive.GetState(stateInput);

            lineAppearance.SetFieldsFromSo(so.Query(Self, UserName), so.Query(GatewaySession), so.Query(ConfSession),
                peerSessions, so.RecFilename, MicOnPeers(so, UserName), so.Query(SelfMicOn, UserName));

            lineAppearance.TransitionBoxOnState(nextState, so);

            // History actions can hold both start and stop when box-on is entered and left in the
            // same object. Leaving is judged by the machine after TransitionBoxOnState.
            var actions = SetBoxOnHistoryActions(enteringBoxOn, lineAppearance.StateMachine != CloudDialToneStateMachine.BoxOn);
            
            lineAppearance.UpdateBoxOnHistory(actions);
            if (lineAppearance.StateMachine != CloudDialToneStateMachine.BoxOn)
            {
                // The box-on wrapper is torn down as soon as the machine is no longer BoxOn. This
                // happens before any activity record work below.
                lineAppearance.BoxedOnWrapper.TearDown(_paginationService, _dispatcherProvider);
            }

            // On entry, a record is started only when the box-on state is not active. The early
            // return skips the device toggle and the regular box-on record update for this object.
            if (enteringBoxOn)
            {
                if (!nextState.State.IsActive)
                {
                    _activityRecordService.SetLineAppearanceGatewayUcId(lineAppearance);
                    _activityRecordService.UpdateActivityRecordOnEnterBoxOn(lineAppearance,
                        peerSessions.SessionUsersToPeers(), so.DeviceFailureFlag);
                }

                return;
            }

            // A box-on line that goes from active to not active while staying in box-on gets a
            // fresh gateway UcId.
            if (currentState.IsActive && !nextState.State.IsActive &&
                lineAppearance.StateMachine == CloudDialToneStateMachine.BoxOn)
            {
                _activityRecordService.SetLineAppearanceGatewayUcId(lineAppearance);
            }

            if (lineAppearance.DeviceToggling && lineAppearance.PreviousAudioDevice != lineAppearance.AudioDeviceType)
            {
                _activityRecordService.UpdateCloudDialToneActivityRecord(lineAppearance, new CrAction(Cr.Start, CrEvent.ToggleDevice), peerSessions.SessionUsersToPeers(),
                    so.DeviceFailureFlag);
                lineAppearance.DeviceToggling = false;
            }

            _activityRecordService.UpdateBoxOnActivityRecord(lineAppearance, currentState, peerSessions.SessionUsersToPeers(),
                so.DeviceFailureFlag);
            // The record identifier is cleared when a line that was not active becomes active, or
            // when the line returns to the Normal machine.
            if (!currentState.IsActive && (nextState.State.IsActive ||
                                           lineAppearance.StateMachine == CloudDialToneStateMachine.Normal))
            {
                lineAppearance.ActivityRecordUniqueIdentifier = string.Empty;
            }
        }

        /// <summary>
        /// Builds box-on history markers. Entering only gives [HsStart], leaving only gives
        /// [HsStop], both give [HsStart, HsStop], and neither gives an empty array.
        /// </summary>
        private CdtTransitionAction[] SetBoxOnHistoryActions(bool isEnteringBoxOn, bool isLeavingBoxOn)
        {
            var actions = new List<CdtTransitionAction>();
            if (isEnteringBoxOn)
            {
                actions.Add(CdtTransitionAction.HsStart);
            }

            if (isLeavingBoxOn)
            {
                actions.Add(CdtTransitionAction.HsStop);
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Builds the standard-path preconditions. The constructor is positional, so the order of
        /// the arguments in the return statement must match it.
        /// </summary>
        private CdtStatePreconditions GetPreconditions(CdtExtensionAppearanceModel la, SocketObject so)
        {
            var gateWayActive = so.Query(GateWayActive);
            // Whether a peer gateway is active matters only for the two supervisor machines. For
            // every other machine it stays false.
            var gateWayPeerActive = false;
            // A leg-1 supervisor counts its own gateway and the last objects received by each of
            // its leg-2 appearances.
            if (la.StateMachine == CloudDialToneStateMachine.Leg1Supervisor)
            {
                gateWayPeerActive = gateWayActive ||
                                    la.ConferenceLegTwos.Any(two => two.LastReceivedSo.Query(GateWayActive));
            }

            // A leg-2 supervisor looks through its leg 1 to that leg's own gateway and to all of
            // leg 1's leg-2 appearances. Without a leg 1 it stays false.
            if (la.StateMachine == CloudDialToneStateMachine.Leg2Supervisor && la.ConferenceLegOne != null)
            {
                gateWayPeerActive = gateWayActive || la.ConferenceLegOne.LastReceivedSo.Query(GateWayActive) ||
                                    la.ConferenceLegOne.ConferenceLegTwos.Any(two =>
                                        two.LastReceivedSo.Query(GateWayActive));
            }

            var peerMicOn = so.Query(PeerMicOn, UserName);
            var peerHold = so.Query(AllActivePeerNormalHold, la, UserName);

            var gatewayMicOn = so.Query(GateWayMicOn);
            var gatewayConnected = so.Query(GateWayConnected);
            var isHoldState = GatewaySession(so)?.Hold == "on";
            var selfMicOn = so.Query(SelfMicOn, UserName);
            var inConf = so.Query(InConf);
            
            // A gateway that is connected and on hold, outside a conference, while neither this
            // user nor any peer has the mic on, is treated as a peer on a normal hold. This lets
            // the state table show a held call instead of an empty line.
            if (selfMicOn == false && peerMicOn == false && gatewayMicOn && isHoldState && gatewayConnected && inConf == false)
            {
                peerMicOn = true;
                peerHold = true;
            }
            
            return new CdtStatePreconditions(la.State,
                    peerHold,
                    so.Query(HasConfSessionChannel),
                    gateWayPeerActive,
                    gateWayActive,
                    gatewayConnected,
                    gatewayMicOn,
                    so.Query(CdtHasFarEnd, la),
                    inConf,
                    so.Query(InConfLeg1, la),
                    so.Query(InConfLeg2, la),
                    so.Query(IsSupervisor, UserName),
                    so.Query(SelfConferenceHold, la, UserName),
                    so.Query(SelfTransferHold, la, UserName),
                    so.Query(PeerConferenceHold, la, UserName),
                    peerMicOn,
                    so.Query(PeerTransferHold, la, UserName),
                    so.Query(SelfHold, UserName),
                    selfMicOn);
        }

        /// <summary>
        /// Unsupervised appearances also count their own unsupervised privacy for both peer private
        /// and peer active. Other machines use only the session queries.
        /// </summary>
        private CdtPrivacyPreconditions GetPrivacyPreconditions(SocketObject so, bool isPeerExclusiveHold, CdtExtensionAppearanceModel cdtExtensionAppearanceModel)
        {
            var peerPrivate = cdtExtensionAppearanceModel.StateMachine == CloudDialToneStateMachine.Unsupervised ?
                cdtExtensionAppearanceModel.GetUnsupervisedPrivacy() || so.Query(PeerPrivateActive, UserName) : so.Query(PeerPrivateActive, UserName);
            var peerActive = cdtExtensionAppearanceModel.StateMachine == CloudDialToneStateMachine.Unsupervised ?
                cdtExtensionAppearanceModel.GetUnsupervisedPrivacy() || so.Query(PeerActive, UserName) : so.Query(PeerActive, UserName);
            return new CdtPrivacyPreconditions(so.Query(SelfActive, UserName),
                peerActive,
                so.Query(SelfPrivate, UserName),
                peerPrivate,
                isPeerExclusiveHold);
        }

        /// <summary>
        /// Updates the audio device only while the user's session is not on plain hold. A missing
        /// session passes this check but changes nothing, because both steps below need a session.
        /// </summary>
        protected override void TrySetDeviceFromSo(Session me, CdtExtensionAppearanceModel item)
        {
            if (!string.Equals(me?.Hold, "on"))
            {
                // PreviousAudioDevice saves the device before the switch below overwrites it. The
                // transition methods compare the two to detect a device toggle.
                if (me != null && me.Mic?.Equals("on") == true && !string.IsNullOrEmpty(me.Dev))
                {
                    item.DeviceInUse = true;
                    item.PreviousAudioDevice = item.AudioDeviceType;
                }

                // Only the three known device values change AudioDeviceType. Any other or null Dev
                // leaves the current device as it is.
                switch (me?.Dev)
                {
                    case DeviceMic:
                        item.AudioDeviceType = AudioDeviceTarget.Microphone;
                        break;
                    case DeviceLhs:
                        item.AudioDeviceType = AudioDeviceTarget.Lhs;
                        break;
                    case DeviceRhs:
                        item.AudioDeviceType = AudioDeviceTarget.Rhs;
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a state machine to its state table. Leg1Supervisor uses table One, Leg2Supervisor
        /// uses Two, Leg1Peer uses Three, and Leg2Peer uses Four.
        /// </summary>
        public static CdtStateChange GetStateChange(CloudDialToneStateMachine stateMachine, CdtStatePreconditions preconditions)
        {
            switch (stateMachine)
            {
                case CloudDialToneStateMachine.Leg1Supervisor:
                    return CdtStateMachineOne.GetState(preconditions);
                case CloudDialToneStateMachine.Leg2Supervisor:
                    return CdtStateMachineTwo.GetState(preconditions);
                case CloudDialToneStateMachine.Leg1Peer:
                    return CdtStateMachineThree.GetState(preconditions);
                case CloudDialToneStateMachine.Leg2Peer:
                    return CdtStateMachineFour.GetState(preconditions);
                // Every other machine, Normal included, falls back to table Zero.
                // StandardStateTransition never runs for BoxOn or Unsupervised.
                default:
                    return CdtStateMachineZero.GetState(preconditions);
            }
        }

        /// <summary>
        /// Keeps the pid up to and including its last dash. For example "abc-12" gives LastIndexOf
        /// 3 and Substring(0, 4), which is "abc-". A null pid returns null.
        /// </summary>
        private static string GetUsernameFromPid(string pid)
        {
            var last = pid?.LastIndexOf('-');
            return last == null ? pid : pid.Substring(0, last.Value + 1);
        }
    }
}
