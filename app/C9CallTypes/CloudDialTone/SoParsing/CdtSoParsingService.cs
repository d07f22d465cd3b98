/*
 * Turns each incoming SocketObject, a snapshot of call sessions, into state on a cloud dial tone
 * line appearance. ParseSoForItemType skips unprovisioned appearances and updates mute. On the
 * primary appearance it also updates socket id and registration. It then calls DoStateTransition,
 * except for secondary appearances of an unregistered extension, which only cache the snapshot for
 * replay. DoStateTransition picks the box-on, unsupervised-conference or standard path. Each path
 * builds preconditions from the sessions, reads the next state from a state-machine table, logs
 * and applies it, and updates the activity record. Privacy, click mode and the remote status
 * upload are then recomputed from the result.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Services;
using C9CallTypes.CloudDialTone.Utility;
using C9CallTypes.Group.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Common.RemoteControl;
using C9StateMachine;
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.DialBoard.SoParsing;
using DrameNix.Contracts.Pagination;

namespace C9CallTypes.CloudDialTone.SoParsing
{
    public class CdtSoParsingService : SoParsingServiceBase<CdtExtensionAppearanceModel>
    {
        /// <summary>
        /// Injected collaborators shared by all transition paths; the activity record service
        /// receives the call-record updates and unique-call-id changes that each path makes.
        /// </summary>
        private readonly ILogService _logService;
        private readonly ICloudDialToneActivityRecordService _activityRecordService;
        private readonly IPaginationService _paginationService;
        private readonly IButtonStore _buttonStore;
        private readonly IGroupStore _groupStore;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IGatewayService _gatewayService;
        private readonly INotificationService _notificationService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IButtonBoardPresenter _buttonBoardPresenter;
        private readonly IAudioDeviceManager _audioDeviceManager;

        private readonly IRemoteControllerManager _remoteControllerManager;
        private readonly ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> _cdtRemoteStatusUploader;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        /// <summary>
        /// True only when the gateway session exists and its Reg is exactly "true"; a missing
        /// session gives string.Equals(null, "true"), which is false.
        /// </summary>
        public static readonly Func<SocketObject, bool> CdtRegistered = so => string.Equals(GatewaySession(so)?.Reg, Registered);
        /// <summary>
        /// Needs both a gateway per HasGateWay and the extension's current registration flag, so a
        /// registered extension with no gateway session still reports no far end.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, bool> CdtHasFarEnd = (so, item) => HasGateWay(so) && item.ExtensionViewModel.IsRegistered;
        /// <summary>
        /// All three checks must hold: gateway active, gateway mic on, and Est exactly "true".
        /// </summary>
        public static readonly Func<SocketObject, bool> GateWayConnected = so => GateWayActive(so) && GateWayMicOn(so) && string.Equals(GatewaySession(so)?.Est, Established);
        /// <summary>
        /// Filters the peers whose channel is "active" before testing hold, so inactive peers never
        /// count.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> AllActivePeerNormalHold = (so, item, uName) =>
        {
            var activePeers = Peers(so, uName).Where(s => string.Equals(s.Ch, "active")).ToArray();
            // The Any guard stops All from being vacuously true. No active peers gives false, and
            // two active peers with Hold "on" and "hconf" also give false.
            return activePeers.Any() && activePeers.All(s => string.Equals(s.Hold, "on"));
        };

        /// <summary>
        /// The property pattern requires a non-null self session before Hold is read; the hold must
        /// be "hconf" and the channel "active".
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> SelfConferenceHold =
            (so, item, uName) => Self(so, uName) is { Hold: var hold } && hold?.Equals(ConfHold) is true && Self(so, uName)?.Ch?.Equals("active") is true;

        /// <summary>
        /// Same shape as SelfConferenceHold, but it matches the transfer hold value "hxfer".
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> SelfTransferHold =
            (so, item, uName) => Self(so, uName) is { Hold: var hold } && hold?.Equals(TrHold) is true && Self(so, uName)?.Ch?.Equals("active") is true;

        /// <summary>
        /// Unlike AllActivePeerNormalHold, one peer in conference hold on an active channel is
        /// enough.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> PeerConferenceHold =
            (so, item, uName) =>
                Peers(so, uName).Any(p => string.Equals(p.Hold, ConfHold) && p.Ch?.Equals("active") is true);

        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> PeerTransferHold =
            (so, item, uName) =>
                Peers(so, uName).Any(p => string.Equals(p.Hold, TrHold) && p.Ch?.Equals("active") is true);

        /// <summary>
        /// TryParse leaves statusType at 0 on failure, so a missing session, a null Statustype and
        /// a non-numeric value such as "abc" all return 0, the same as a literal "0".
        /// </summary>
        public static readonly Func<SocketObject, int> StatusNumber = (so) =>
        {
            int.TryParse(GatewaySession(so)?.Statustype, out var statusType);
            return statusType;
        };
        public static readonly Func<SocketObject, string> SocketId = so => GatewaySession(so)?.SocketId;
        /// <summary>
        /// Muted only when the self session's Mute equals "on"; no self session yields false.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, string, bool> CdtMute = (so, item, uName) => string.Equals(Self(so, uName)?.Mute, CdtMuteOn);
        public static readonly Func<SocketObject, bool> InConf = so => string.Equals(ConfSession(so)?.InConf, Established);
        /// <summary>
        /// string.Equals treats two nulls as equal. IsBase alone can therefore be true with no
        /// conference session when C9RefNum is null, whereas InConfLeg1 and InConfLeg2 also require
        /// InConf.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, bool> IsBase = (so, item) => string.Equals(ConfSession(so)?.Base, item.C9RefNum);
        /// <summary>
        /// Leg 1 is the appearance whose C9RefNum is the conference Base while the conference is
        /// established; InConfLeg2 covers every other appearance in that conference.
        /// </summary>
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, bool> InConfLeg1 = (so, item) => InConf(so) && IsBase(so, item);
        public static readonly Func<SocketObject, CdtExtensionAppearanceModel, bool> InConfLeg2 = (so, item) => InConf(so) && !IsBase(so, item);
        public static readonly Func<SocketObject, string> Supervisor = so => ConfSession(so)?.Supervisor;
        /// <summary>
        /// Compares only the pid prefixes produced by GetUsernameFromPid. A null supervisor gives a
        /// null prefix, which differs from any non-null self prefix.
        /// </summary>
        public static readonly Func<SocketObject, string, bool> IsSupervisor = (so, uName) => Self(so, uName) is not null && string.Equals(GetUsernameFromPid(Supervisor(so)), GetUsernameFromPid(Self(so,uName).Pid));

        /// <summary>
        /// Hold values as they arrive in session Hold fields; "hconf" and "hxfer" mark conference
        /// and transfer holds.
        /// </summary>
        protected const string ConfHold = "hconf";
        protected const string TrHold = "hxfer";
        /// <summary>
        /// Besides Mute, this "on" value is also compared against gateway Hold in GetPreconditions
        /// and against the own Hold and Mic in TrySetDeviceFromSo.
        /// </summary>
        protected const string CdtMuteOn = "on";

        /// <summary>
        /// Reg, Est and InConf carry the string "true" rather than a boolean, so these are compared
        /// as strings.
        /// </summary>
        private const string Registered = "true";
        private const string Established = "true";

        /// <summary>
        /// Only userInfoCache goes to the base class; every other dependency is stored for the
        /// transition paths.
        /// </summary>
        public CdtSoParsingService(
            ILogService logService,
            IUserInfoCacheService userInfoCache,
            ICloudDialToneActivityRecordService activityRecordService,
            IPaginationService paginationService,
            IButtonStore buttonStore,
            IGroupStore groupStore,
            IDispatcherProvider dispatcherProvider,
            IGatewayService gatewayService,
            INotificationService notificationService, 
            ICloudHubService cloudHubService, 
            IButtonBoardService buttonBoardService,
            IRemoteControllerManager remoteControllerManager,
            ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> cdtRemoteStatusUploader,
            IUserPreferenceCacheService userPreferenceCacheService,
            IButtonBoardPresenter buttonBoardPresenter,
            IAudioDeviceManager audioDeviceManager)
            : base(userInfoCache)
        {
            _logService = logService;
            _activityRecordService = activityRecordService;
            _paginationService = paginationService;
            _buttonStore = buttonStore;
            _groupStore = groupStore;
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

        public override void ParseSoForItemType(SocketObject so, CdtExtensionAppearanceModel item)
        {
            // Unprovisioned appearances are dropped entirely: no mute update, no transition, and
            // the snapshot is not cached for replay.
            if (!item.ExtensionViewModel.IsProvisioned)
            {
                return;
            }

            // Mute is refreshed on every provisioned appearance, primary or not, before any state
            // logic runs.
            item.IsMuted = so.Query<bool, CdtExtensionAppearanceModel>(CdtMute, item, UserName);

            // Only the primary appearance carries the extension-wide socket id and registration;
            // secondary appearances read registration from the shared ExtensionViewModel.
            if (item.IsPrimary)
            {
                var socketId = so.Query<string>(SocketId);

                // An empty or missing socket id never overwrites a known one, so a snapshot
                // without a gateway session keeps the last id.
                if (!string.IsNullOrEmpty(socketId) && item.ExtensionViewModel.SocketId != socketId)
                {
                    item.ExtensionViewModel.SocketId = socketId;
                }

                var isRegistered = so.Query<bool>(CdtRegistered);

                // On a registration change the primary transitions first, so the secondaries
                // replayed next see the new IsRegistered value.
                if (item.ExtensionViewModel.IsRegistered != isRegistered)
                {
                    item.ExtensionViewModel.UpdateRegistrationStatus(isRegistered);
                    DoStateTransition(item, so);

                    // Secondaries with no cached snapshot are skipped. When the extension
                    // registers, each secondary that buffered a snapshot is transitioned with its
                    // latest one.
                    var appearances = item.ExtensionViewModel.Appearances
                        .Where(a => !a.IsPrimary && a.LastReceivedSo is not null);

                    foreach (var appearance in appearances)
                    {
                        DoStateTransition(appearance as CdtExtensionAppearanceModel, appearance.LastReceivedSo);
                    }
                }
                else
                {
                    DoStateTransition(item, so);
                }
            }
            else
            {
                // A secondary only transitions while the extension is registered; otherwise it
                // keeps the snapshot so the primary's next registration change can replay it.
                if (item.ExtensionViewModel.IsRegistered)
                {
                    DoStateTransition(item, so);
                }
                else
                {
                    // Each unregistered snapshot replaces the previous one, so only the most
                    // recent is replayed.
                    item.LastReceivedSo = so;
                }
            }
        }

        public void DoStateTransition(CdtExtensionAppearanceModel lineAppearance, SocketObject so)
        {
            // The state, machine and push-to-talk flag are captured before any branch mutates
            // them. The status upload at the end uses the old CTI state, and the privacy block
            // uses the push-to-talk change.
            var previousCdtState = lineAppearance.State;
            var previousCdtStateMachine = lineAppearance.StateMachine;
            var wasPushToTalk = lineAppearance.PushToTalk;
 
            var me = so.Sessions.MatchUserSession(UserName);
            var amIMicOn = me.IsMicOn();
            var boxOn = me.IsBoxOn();

            // True when the gateway has the mic on and the session is established; this is one of
            // the four conditions for entering box-on below.
            var isActiveOrHeld = so.Sessions.GatewaySession().IsMicOn() && so.Sessions.GatewaySession().IsEst();

            // Peers exclude the conference, gateway and own sessions; if any step of the chain
            // yields null, an empty list is used instead.
            var peerSessions = so.Sessions.ExcludeConference()?.ExcludeGateway()?.ExcludeUser(UserName)?.ToList() ?? new List<Session>();

            var unsupervisedConferenceId = so.Sessions.ConferenceSession().UnsupervisedConferenceId();

            // Branch order matters. An appearance already in BoxOn or Unsupervised stays on that
            // path with the entering flag false. Entering box-on is tested before entering
            // unsupervised, and entering unsupervised is only possible from the Normal machine.
            if (lineAppearance.StateMachine == CloudDialToneStateMachine.BoxOn)
            {
                BoxOnStateTransition(lineAppearance, so, false, peerSessions);
            }
            else if (lineAppearance.StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                UnsupervisedStateTransition(lineAppearance, so, false, peerSessions, unsupervisedConferenceId);
            }
            else if (amIMicOn && isActiveOrHeld && boxOn && lineAppearance.BoxOnInfo is not null)
            {
                // The running call record is stopped and its identifier cleared before the box-on
                // model is built, so the box-on transition opens a fresh record.
                _activityRecordService.StopCdtCallRecordOnEnterBoxOn(lineAppearance, peerSessions.SessionUsersToPeers(), so.DeviceFailureFlag, so.SocketObjectRecorder);
                lineAppearance.ActivityRecordUniqueIdentifier = string.Empty;

                // The box-on model combines this service's injected dependencies with the
                // appearance's own recording-on-demand and click-mode services.
                var boxOnLineAppearance = new CdtBoxOnExtensionAppearanceModel(_logService, lineAppearance.CdtManager, _buttonStore, _groupStore, _paginationService.FloatManager, _gatewayService, _notificationService, _cloudHubService, lineAppearance.RecordingOnDemandService,
                                        lineAppearance.ClickModeService, _buttonBoardService, _activityRecordService, _userPreferenceCacheService, _audioDeviceManager);

                // Setup binds the new model to this appearance before the transition runs, so the
                // box-on transition below works against it.
                boxOnLineAppearance.Setup(lineAppearance, _paginationService, _dispatcherProvider);

                // The entering flag is true here, so SetBoxOnHistoryActions adds HsStart and the
                // enter-box-on record update can run.
                BoxOnStateTransition(lineAppearance, so, true, peerSessions);

                boxOnLineAppearance.TryUpdateActivitiesList();

                // After the transition, the RevertBoxOn action is requested through the button
                // store as an automatic invocation.
                _buttonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(lineAppearance, CloudDialToneInvokeMode.RevertBoxOn, null, InvokeSource.Auto));
            }
            else if (!string.IsNullOrEmpty(unsupervisedConferenceId) && lineAppearance.StateMachine == CloudDialToneStateMachine.Normal)
            {
                // A Normal appearance seeing an unsupervised conference id switches to the
                // ownerless machine with the entering flag true, which lets the current far end be
                // added to the records.
                UnsupervisedStateTransition(lineAppearance, so, true, peerSessions, unsupervisedConferenceId);
            }
            else
            {
                // Everything else, including Leg1/Leg2 supervisor and peer machines, uses the
                // standard table selected by StateMachine.
                StandardStateTransition(lineAppearance, so);
            }

            // Privacy is only touched when the own session exists. In push-to-talk it mirrors
            // SelfPrivate. Leaving push-to-talk restores the service default. Otherwise it is left
            // as is.
            if (me is not null)
            {
                if (lineAppearance.PushToTalk)
                {
                    lineAppearance.Privacy = so.Query<bool>(SelfPrivate, UserName);
                }
                else if (wasPushToTalk)
                {
                    lineAppearance.Privacy = lineAppearance.CdtManager.PrivacyService.IsPrivacyDefaultOn;
                }
            }

            // Conference and transfer holds from the unsupervised states are passed to the privacy
            // machine as peer-exclusive holds.
            var isPeerExclusiveHold = lineAppearance.State.IsUConferenceHold || lineAppearance.State.IsUTransferHold;

            var privacyChange = CdtPrivacyStateMachine.GetPrivacy(GetPrivacyPreconditions(so, isPeerExclusiveHold, lineAppearance));

            // An idle line shows the user's own privacy setting; any other state shows the lock
            // chosen by the privacy machine.
            lineAppearance.ShowPrivacyLock = lineAppearance.State.IsIdle ? lineAppearance.Privacy : privacyChange.DisplayLock;

            // This step can only disable clicking; when CanClickButton is true the mode set by the
            // transition is kept.
            if (!privacyChange.CanClickButton)
            {
                lineAppearance.ClickHandlerMode = ClickHandlerMode.Disabled;
            }

            // Moving from Idle to Initiated stops any pending speed dial request, if a speed dial
            // exists.
            if (lineAppearance.PreviousState.IsIdle && lineAppearance.State.IsInitiated)
            {
                lineAppearance.SpeedDial?.StopRequest();
            }

            // Inform the remote control manager of the new state.
            _cdtRemoteStatusUploader.SendStatusUpdate(_remoteControllerManager, lineAppearance, previousCdtState.CdtStateToCdtCtiState(previousCdtStateMachine), lineAppearance.State.CdtStateToCdtCtiState(lineAppearance.StateMachine));
        }

        private void UnsupervisedStateTransition(CdtExtensionAppearanceModel lineAppearance, SocketObject so, bool enteringUnsupervised, List<Session> peerSessions, string unsupervisedConferenceId)
        {
            var conferenceSession = so.Sessions.ConferenceSession();
            var gatewaySession = so.Sessions.GatewaySession();
            var mySession = so.Sessions.MatchUserSession(UserName);

            // Peers with the mic on drive both the PrHolding and PrHrvActMic flags below.
            var peersHoldingMic = peerSessions.Where(p => p.IsMicOn()).ToList();

            // The arguments are positional and must stay in the order of the trailing names.
            // MyPrivacy means own mic on while the own hold is on; MyHrvActHold needs a conference
            // or transfer hold together with the own mic on.
            var preconditions = new CdtOwnerlessStatePreconditions(
                lineAppearance.State, // PreviousState
                gatewaySession is not null && gatewaySession.IsMicOn(), // GwStAct
                gatewaySession is not null && conferenceSession is not null, // ConfCrossref
                !string.IsNullOrEmpty(unsupervisedConferenceId), // UncConfGoing
                (mySession.IsConferenceHold() || mySession.IsTransferHold()) && mySession.IsMicOn(), // MyHrvActHold
                peersHoldingMic.Any(p => p.IsConferenceHold() || p.IsTransferHold()), // PrHolding
                peersHoldingMic.Any(), // PrHrvActMic
                mySession?.IsMicOn() is true && mySession.IsHoldOn(), // MyPrivacy
                mySession.IsMicOn()); // MyOwnStationMic

            var previousState = lineAppearance.State;

            // The ownerless table decides the next state; the appearance's previous state is part
            // of the preconditions.
            var nextState = CdtStateMachineSix.GetState(preconditions);

            // && binds tighter than ||, so only Offline→Offline and Idle→Idle are logged as
            // ignored; every other pair logs the preconditions and the result.
            if (previousState.IsOffline && nextState.State.IsOffline ||
                previousState.IsIdle && nextState.State.IsIdle)
            {
                _logService.Info(so.SocketObjectRecorder?.GenerateMessage(null, RecordedWhen.IdleOfflineIgnore), Loggers.SocketObject);
            }
            else
            {
                _logService.Info(so.SocketObjectRecorder?.GenerateMessage(new
                {
                    Source = "Unsupervised Conference",
                    PreConditions = preconditions,
                    StateChange = nextState
                }, RecordedWhen.StateMachineResult), Loggers.SocketObject);
            }

            // use FarEnd from this farend
            var onUnsupervisedConferenceCallFarEnds = (from f in lineAppearance.OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallFarendUser>()
                                                       select new CdtFarEndUserInformation
                                                        {
                                                            ConnectedNumber = f.CallerId,
                                                            ContactName = f.DisplayName
                                                        }).ToList();

            // If we are entering unsupervised then add the Farend to the no-owner peers before we assess state
            if (enteringUnsupervised)
            {
                // The existing far end is only added on entry when the gateway session has no
                // Rinfo, and only if it is valid and not already in the list.
                if (string.IsNullOrEmpty(gatewaySession?.Rinfo))
                {
                    // If the farend is valid then add it to the records
                    if (lineAppearance.FarEndUserInformation?.IsValidFarend() is true && !onUnsupervisedConferenceCallFarEnds.Contains(lineAppearance.FarEndUserInformation))
                    {
                        onUnsupervisedConferenceCallFarEnds.Add(lineAppearance.FarEndUserInformation);
                    }
                }
            }

            // The transition receives all peers plus the mic-on peers, so it can rebuild the
            // appearance's view of the conference.
            lineAppearance.TransitionUnsupervisedState(nextState, so, unsupervisedConferenceId, mySession, conferenceSession, gatewaySession, so.Query(Peers, UserName).ToList(), MicOnPeers(so, UserName));

            // An invalid table result is logged with the serialized preconditions and state
            // change. The state then falls back to Idle when a far end exists, otherwise Offline.
            if (nextState.State.IsInvalid)
            {
                var message = "CDT State (Unsupervised) is invalid, Button Label : " + lineAppearance.AppearanceInstanceLabel
                    + System.Environment.NewLine + Newtonsoft.Json.JsonConvert.SerializeObject(preconditions)
                    + System.Environment.NewLine + Newtonsoft.Json.JsonConvert.SerializeObject(nextState);
                _logService.Error(message);

                lineAppearance.State = preconditions.HasFarEnd ? CdtState.Idle : CdtState.Offline;

                // If the user still holds the mic, a Mic action releases it. If the result's
                // ToRelease list has no entry for this C9RefNum, the callback disconnects the
                // channel directly.
                if (preconditions.SelfMicOn)
                {
                    _buttonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(new CdtUnsupervisedConferenceActionRequest(lineAppearance, CloudDialToneInvokeMode.Mic, null, InvokeSource.Auto) { ExecuteResult = result =>
                        {
                            var connectionToRelease = result.ToRelease.FirstOrDefault(r => r.Id == lineAppearance.C9RefNum);
                            if (connectionToRelease == null)
                            {
                                _gatewayService.DisconnectFromChannel(lineAppearance.C9RefNum, true);
                            }
                        }
                    });
                }
            }

            // Labels other C9 users as LastName(Uid), so a user with LastName X and Uid 7 becomes
            // "X(7)"; the own user is excluded.
            var unsupervisedUsers = lineAppearance.OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallC9User>().Where(u => !u.IsSelf).Select(p => p.LastName + "(" + p.Uid + ")").ToList();

            // This only runs when the audio device really changed during a toggle. Clearing the
            // flag afterwards means the cleanup record is pushed once per toggle.
            if (lineAppearance.DeviceToggling && lineAppearance.PreviousAudioDevice != lineAppearance.AudioDeviceType)
            {
                // in priority to Device Toggling
                // during device toggling a state transition will generate an erroneous 'Recorded Call'
                // push a CR ack Clear Recorded Call as a Recorded Call is generated on the gateway.
                // aka Clean-Up Activity Record
                _activityRecordService.UpdateCloudDialToneActivityRecord(lineAppearance, 
                    new CrAction(Cr.Start, CrEvent.ToggleDevice, CrUcid.None), 
                    unsupervisedUsers, 
                    so.DeviceFailureFlag, 
                    so.SocketObjectRecorder);

                lineAppearance.DeviceToggling = false;
            }

            // Entering from Offline sets the gateway call id on the appearance before the record
            // update.
            if (enteringUnsupervised && preconditions.PreviousState.IsOffline)
            {
                _activityRecordService.SetLineAppearanceGatewayUcId(lineAppearance);
            }

            // Built after the transition from the list as it then stands, and without the far end
            // that may have been added to the earlier list on entry.
            var onUnsupervisedConferenceCallUsers = (from f in lineAppearance.OnUnsupervisedConferenceCallUsers.OfType<UnsupervisedOnCallFarendUser>()
                                                     select new CdtFarEndUserInformation
                                                     {
                                                         ConnectedNumber = f.CallerId,
                                                         ContactName = f.DisplayName
                                                     }).ToList();

            // Both far-end lists, the user labels and the entering flag go to the record service,
            // which compares previousState with nextState.
            _activityRecordService.UpdateUnsupervisedActivityRecord(
                lineAppearance,
                previousState,
                nextState,
                unsupervisedUsers,
                onUnsupervisedConferenceCallFarEnds,
                onUnsupervisedConferenceCallUsers,
                enteringUnsupervised,
                so.DeviceFailureFlag, 
                so.SocketObjectRecorder);

            // Leaving a non-idle state into Idle, or dropping back to the Normal machine, clears the
            // record identifier so the next call opens a new record.
            if (!previousState.IsIdle)
            {
                if (nextState.State.IsIdle || lineAppearance.StateMachine is CloudDialToneStateMachine.Normal)
                {
                    lineAppearance.ActivityRecordUniqueIdentifier = string.Empty;
                }
            }
        }

        private void StandardStateTransition(CdtExtensionAppearanceModel lineAppearance, SocketObject so)
        {
            // Computed before the transition; TransitionState uses it to know whether some peer
            // has an active, mic-on, box-on session.
            var havePeerBoxOnActive = so.Sessions.ExcludeConference().ExcludeGateway().ExcludeUser(UserName).Any(p => p.IsChannelActive() && p.IsMicOn() && p.BoxOn);

            var preconditions = GetPreconditions(lineAppearance, so);
            // Reads the previous snapshot before TransitionState runs; a null LastReceivedSo
            // counts as unreachable.
            var wasGatewayReachable = lineAppearance.LastReceivedSo?.Query(GateWayActive) == true;

            var stateChange = GetStateChange(lineAppearance.StateMachine, preconditions);

            if (lineAppearance.State.IsOffline && stateChange.State.IsOffline ||
                lineAppearance.State.IsIdle && stateChange.State.IsIdle)
            {
                _logService.Info(so.SocketObjectRecorder?.GenerateMessage(null, RecordedWhen.IdleOfflineIgnore), Loggers.SocketObject);
            }
            else
            {
                _logService.Info(so.SocketObjectRecorder?.GenerateMessage(new
                {
                    Source = "Standard",
                    PreConditions = preconditions,
                    StateChange = stateChange
                }, RecordedWhen.StateMachineResult), Loggers.SocketObject);
            }

            // Trace line pairing the previous state, next state and the matched table row id.
            _logService.Trace($"CdtStateChange CurrentState={preconditions.PreviousState} NextState={stateChange.State} RowId={stateChange.RowId}");

            var peers = so.Query(Peers, UserName).ToList();
            lineAppearance.IsPeerPrivate = so.Query(PeerPrivateActive, UserName);

            // Session fields are copied onto the appearance before TransitionState so the
            // transition works from this snapshot's data.
            lineAppearance.SetFieldsFromSo(so.Query(Self, UserName), so.Query(GatewaySession), so.Query(ConfSession), peers, so.RecFilename, MicOnPeers(so, UserName), so.Query(SelfMicOn, UserName));

            // State and machine are captured after the field copy but before the transition, so
            // the CR action compares the two sides of this transition.
            var preState = lineAppearance.State;
            var preStateMachine = lineAppearance.StateMachine;

            // This service is passed in, so the transition can call back into it, together with
            // the earlier reachability and the box-on peer flag.
            lineAppearance.TransitionState(stateChange, so, this, wasGatewayReachable, preconditions.GwChannel, havePeerBoxOnActive, _activityRecordService);

            if (stateChange.State.IsInvalid)
            {
                var message = "CDT State is invalid, Button Label : " + lineAppearance.AppearanceInstanceLabel
                    + System.Environment.NewLine + Newtonsoft.Json.JsonConvert.SerializeObject(preconditions)
                    + System.Environment.NewLine + Newtonsoft.Json.JsonConvert.SerializeObject(stateChange);
                _logService.Error(message);

                // Same fallback as the unsupervised path: Idle when a far end exists, otherwise
                // Offline. The mic is released if the user still holds it.
                lineAppearance.State = preconditions.HasFarEnd ? CdtState.Idle : CdtState.Offline;

                if (preconditions.SelfMicOn)
                {
                    _buttonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(lineAppearance, CloudDialToneInvokeMode.Mic, null, InvokeSource.Auto) { ExecuteResult = result =>
                        {
                            var connectionToRelease = result.ToRelease.FirstOrDefault(r => r.Id == lineAppearance.C9RefNum);
                            if (connectionToRelease == null)
                            {
                                _gatewayService.DisconnectFromChannel(lineAppearance.C9RefNum, true);
                            }
                        }
                    });
                }
            }

            // The CR action is derived from the state and machine before and after the transition,
            // plus the preconditions.
            var crAction = _activityRecordService.GetCloudDialToneActivityRecordCrAction(preState, lineAppearance.State, preconditions, preStateMachine, lineAppearance.StateMachine);

            var confUsers = GetConfUsers(so);

            // The base leg reports the conference user list, which is null without a conference
            // session; every other leg reports its peers.
            var farEnds = IsBase?.Invoke(so, lineAppearance) == true ? confUsers : peers.SessionUsersToPeers();

            if (lineAppearance.DeviceToggling && lineAppearance.PreviousAudioDevice != lineAppearance.AudioDeviceType)
            {
                // in priority to Device Toggling
                // during device toggling a state transition will generate an erroneous 'Recorded Call'
                // push a CR ack Clear Recorded Call as a Recorded Call is generated on the gateway.
                // aka Clean-Up Activity Record

                _activityRecordService.UpdateCloudDialToneActivityRecord(lineAppearance,
                    new CrAction(Cr.Start, CrEvent.ToggleDevice, CrUcid.None),
                    farEnds,
                    so.DeviceFailureFlag,
                    so.SocketObjectRecorder);

                lineAppearance.DeviceToggling = false;
            }

            // Moving out of Offline or Idle into a call sets the gateway call id before the record
            // update below uses it.
            if (preconditions.PreviousState.IsOffline || preconditions.PreviousState.IsIdle)
            {
                if (!stateChange.State.IsOffline && !stateChange.State.IsIdle)
                {
                    _activityRecordService.SetLineAppearanceGatewayUcId(lineAppearance);
                }
            }

            _activityRecordService.UpdateCloudDialToneActivityRecord(lineAppearance, crAction, farEnds, so.DeviceFailureFlag, so.SocketObjectRecorder);

            // The identifier is cleared after the update, so the closing update still uses the old
            // record, and the next call opens a new one.
            if (!preconditions.PreviousState.IsOffline && !preconditions.PreviousState.IsIdle)
            {
                if (stateChange.State.IsOffline || stateChange.State.IsIdle)
                {
                    lineAppearance.ActivityRecordUniqueIdentifier = string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns null when there is no conference session or it lists no users; otherwise the
        /// list is converted relative to the own session.
        /// </summary>
        public List<string> GetConfUsers(SocketObject so)
        {
            var session = so.Query(ConfSession);
            var users = session?.AUserInConf;
            return users?.ToConfUsers(so.Query(Self, UserName));
        }

        private void BoxOnStateTransition(CdtExtensionAppearanceModel lineAppearance, SocketObject so, bool enteringBoxOn, IList<Session> peerSessions)
        {
            var conferenceSession = so.Sessions.ConferenceSession();
            var gatewaySession = so.Sessions.GatewaySession();
            var mySession = so.Sessions.MatchUserSession(UserName);

            // A peer counts as unmuted when its channel is active and its mic on, and it is not
            // box-on or is box-on with mute off. A muted non-box-on peer still counts, because
            // mute is only checked for box-on peers.
            bool isPeerNotMute(Session p) => p.IsChannelActive() && p.IsMicOn() && (!p.BoxOn || (p.BoxOn && !p.IsMuteOn()));

            // Arguments are positional. In order: previous state, gateway active with mic and
            // established, conference active with mic, registered with a gateway, any live peer,
            // any unmuted peer, own live mic, own live unmuted mic.
            var preconditions = new CdtBoxOnStatePreconditions(
                lineAppearance.State,
                gatewaySession?.IsChannelActive() is true && gatewaySession.IsMicOn() && gatewaySession.IsEst(),
                conferenceSession?.IsChannelActive() is true && conferenceSession.IsMicOn(),
                lineAppearance.ExtensionViewModel.IsRegistered && gatewaySession is not null,
                peerSessions.Any(p => p.IsChannelActive() && p.IsMicOn()),
                peerSessions.Any(isPeerNotMute),
                mySession?.IsChannelActive() is true && mySession.IsMicOn(),
                mySession?.IsChannelActive() is true && mySession.IsMicOn() && !mySession.IsMuteOn());

            var previousState = lineAppearance.State;
            // Box-on uses its own table, regardless of which machine the appearance came from.
            var stateChange = CdtStateMachineFive.GetState(preconditions);

            if (previousState.IsOffline && stateChange.State.IsOffline ||
                previousState.IsIdle && stateChange.State.IsIdle)
            {
                _logService.Info(so.SocketObjectRecorder?.GenerateMessage(null, RecordedWhen.IdleOfflineIgnore), Loggers.SocketObject);
            }
            else
            {
                _logService.Info(so.SocketObjectRecorder?.GenerateMessage(new
                {
                    Source = "BoxOn",
                    PreConditions = preconditions,
                    StateChange = stateChange
                }, RecordedWhen.StateMachineResult), Loggers.SocketObject);
            }

            // Unlike the standard path, peers here are the caller's filtered sessions rather than
            // the Peers query.
            lineAppearance.SetFieldsFromSo(so.Query(Self, UserName), so.Query(GatewaySession), so.Query(ConfSession), peerSessions, so.RecFilename, MicOnPeers(so, UserName), so.Query(SelfMicOn, UserName));
            lineAppearance.TransitionBoxOnState(stateChange, so);

            // The second flag checks the machine after the transition, so one call can both enter
            // and leave and yield [HsStart, HsStop].
            var historyActions = SetBoxOnHistoryActions(enteringBoxOn, lineAppearance.StateMachine != CloudDialToneStateMachine.BoxOn);
            lineAppearance.UpdateBoxOnHistory(historyActions);

            // Clean up the BoxedOn ListView
            if (lineAppearance.StateMachine != CloudDialToneStateMachine.BoxOn)
            {
                // Once the transition has left BoxOn, the boxed-on list view is torn down.
                lineAppearance.BoxedOnWrapper.TearDown(_paginationService, _dispatcherProvider);
            }

            if (enteringBoxOn)
            {
                // On entry a new call id and an enter-box-on record are only created when the
                // resulting state is not active.
                if (!stateChange.State.IsActive)
                {
                    _activityRecordService.SetLineAppearanceGatewayUcId(lineAppearance);
                    _activityRecordService.UpdateActivityRecordOnEnterBoxOn(lineAppearance, peerSessions.SessionUsersToPeers(), so.DeviceFailureFlag, so.SocketObjectRecorder);
                }
            }
            else
            {
                // Going from active to not active while still in box-on starts a new gateway call
                // id before the record update.
                if (previousState.IsActive && !stateChange.State.IsActive && lineAppearance.StateMachine == CloudDialToneStateMachine.BoxOn)
                {
                    _activityRecordService.SetLineAppearanceGatewayUcId(lineAppearance);
                }

                _activityRecordService.UpdateBoxOnActivityRecord(lineAppearance, previousState, peerSessions.SessionUsersToPeers(), so.DeviceFailureFlag, so.SocketObjectRecorder);

                // In box-on, the identifier is cleared when a non-active state becomes active, or
                // when the machine has returned to Normal.
                if (!previousState.IsActive)
                {
                    if (stateChange.State.IsActive || lineAppearance.StateMachine is CloudDialToneStateMachine.Normal)
                    {
                        lineAppearance.ActivityRecordUniqueIdentifier = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty array when neither flag is set, so UpdateBoxOnHistory gets no actions.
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

        private CdtStatePreconditions GetPreconditions(CdtExtensionAppearanceModel la, SocketObject so)
        {
            var gatewaySessionActive = so.Query<bool>(GateWayActive);
            // Stays false for every machine except the two supervisor legs.
            var wasGwChannelActive = false;

            if (la.StateMachine == CloudDialToneStateMachine.Leg1Supervisor)
            {
                // A leg-1 supervisor counts the gateway as active if any of its leg-two
                // appearances last saw an active gateway.
                wasGwChannelActive = gatewaySessionActive || la.ConferenceLegTwos.Any(two => two.LastReceivedSo.Query(GateWayActive));
            }

            // A leg-2 supervisor without a leg-one reference keeps false. Otherwise it checks leg
            // one and all of leg one's leg-two appearances.
            if (la.StateMachine == CloudDialToneStateMachine.Leg2Supervisor && la.ConferenceLegOne is not null)
            {
                wasGwChannelActive = gatewaySessionActive || la.ConferenceLegOne.LastReceivedSo.Query(GateWayActive) || la.ConferenceLegOne.ConferenceLegTwos.Any(two => two.LastReceivedSo.Query(GateWayActive));
            }

            var havePeerMicOn = so.Query<bool>(PeerMicOn, UserName);
            var isPeerActive = so.Query<bool, CdtExtensionAppearanceModel>(AllActivePeerNormalHold, la, UserName);

            var gateWayMicOn = so.Query<bool>(GateWayMicOn);
            var isGateWayConnected = so.Query<bool>(GateWayConnected);

            var gatewaySession = so.Sessions.GatewaySession();
            var isOnHold = gatewaySession is not null && gatewaySession.Hold == CdtMuteOn;
            var selfMicOn = so.Query(SelfMicOn, UserName);
            var isInConferenceWith =  so.Query(InConf);

            // Nobody holds a mic, but the gateway has the mic on, is held "on" and is connected
            // outside a conference. This case is reported as a peer with mic on and active, so the
            // table sees a held call instead of none.
            if (!selfMicOn && !havePeerMicOn && gateWayMicOn && isOnHold && isGateWayConnected && !isInConferenceWith)
            {
                havePeerMicOn = true;
                isPeerActive = true;
            }

            // Positional arguments in constructor order; isPeerActive is second and havePeerMicOn
            // sits between the two peer-hold flags.
            return new CdtStatePreconditions(
                la.State,
                isPeerActive,
                so.Query(HasConfSessionChannel),
                wasGwChannelActive,
                gatewaySessionActive,
                isGateWayConnected,
                gateWayMicOn,
                so.Query<bool, CdtExtensionAppearanceModel>(CdtHasFarEnd, la),
                isInConferenceWith,
                so.Query<bool, CdtExtensionAppearanceModel>(InConfLeg1, la),
                so.Query<bool, CdtExtensionAppearanceModel>(InConfLeg2, la),
                so.Query<bool>(IsSupervisor, UserName),
                so.Query<bool, CdtExtensionAppearanceModel>(SelfConferenceHold, la, UserName),
                so.Query<bool, CdtExtensionAppearanceModel>(SelfTransferHold, la, UserName),
                so.Query<bool, CdtExtensionAppearanceModel>(PeerConferenceHold, la, UserName),
                havePeerMicOn,
                so.Query<bool, CdtExtensionAppearanceModel>(PeerTransferHold, la, UserName),
                so.Query<bool>(SelfHold, UserName),
                selfMicOn);
        }

        private CdtPrivacyPreconditions GetPrivacyPreconditions(SocketObject so, bool isPeerExclusiveHold, CdtExtensionAppearanceModel cdtExtensionAppearanceModel)
        {
            // Under the Unsupervised machine, GetUnsupervisedPrivacy returning true forces both
            // the peer-private and the peer-active flags; otherwise only the snapshot queries
            // decide.
            var havePeerPrivateActive = cdtExtensionAppearanceModel.StateMachine == CloudDialToneStateMachine.Unsupervised ?
                    cdtExtensionAppearanceModel.GetUnsupervisedPrivacy() || so.Query(PeerPrivateActive, UserName) :
                    so.Query(PeerPrivateActive, UserName);

            var havePeerActive = cdtExtensionAppearanceModel.StateMachine == CloudDialToneStateMachine.Unsupervised ?
                    cdtExtensionAppearanceModel.GetUnsupervisedPrivacy() || so.Query(PeerActive, UserName) :
                    so.Query(PeerActive, UserName);

            // needed for unsupervised conference where there is no "owner"
            return new CdtPrivacyPreconditions(
                so.Query(SelfActive, UserName),
                havePeerActive,
                so.Query(SelfPrivate, UserName),
                havePeerPrivateActive,
                isPeerExclusiveHold);
        }

        protected override void TrySetDeviceFromSo(Session me, CdtExtensionAppearanceModel item)
        {
            // A held own session leaves the device fields untouched; a missing session passes this
            // check and then changes nothing.
            if (!string.Equals(me?.Hold, CdtMuteOn))
            {
                // When the mic is on and a device is named, the current type is saved as previous
                // before it is overwritten; the device-toggle checks compare these two values.
                if (me?.Mic?.Equals(CdtMuteOn) == true && !string.IsNullOrEmpty(me.Dev))
                {
                    item.DeviceInUse = true;
                    item.PreviousAudioDevice = item.AudioDeviceType;
                }

                // Device codes other than these three leave AudioDeviceType unchanged. The switch
                // runs even when the mic is off.
                switch (me?.Dev)
                {
                    case "mic":
                        item.AudioDeviceType = AudioDeviceTarget.Microphone;
                        break;
                    case "lhs":
                        item.AudioDeviceType = AudioDeviceTarget.LeftHandset;
                        break;
                    case "rhs":
                        item.AudioDeviceType = AudioDeviceTarget.RightHandset;
                        break;
                }
            }
        }

        /// <summary>
        /// Selects the table for the standard path. Any machine not listed here, such as BoxOn or
        /// Unsupervised, falls back to the Normal table.
        /// </summary>
        public static CdtStateChange GetStateChange(CloudDialToneStateMachine stateMachine, CdtStatePreconditions preconditions)
        {
            switch (stateMachine)
            {
                case CloudDialToneStateMachine.Normal:
                    return CdtStateMachineZero.GetState(preconditions);
                case CloudDialToneStateMachine.Leg1Supervisor:
                    return CdtStateMachineOne.GetState(preconditions);
                case CloudDialToneStateMachine.Leg2Supervisor:
                    return CdtStateMachineTwo.GetState(preconditions);
                case CloudDialToneStateMachine.Leg1Peer:
                    return CdtStateMachineThree.GetState(preconditions);
                case CloudDialToneStateMachine.Leg2Peer:
                    return CdtStateMachineFour.GetState(preconditions);
                default:
                    return CdtStateMachineZero.GetState(preconditions);
            }
        }

        /// <summary>
        /// Keeps everything up to and including the last '-', so "B1-P-123456A" gives "B1-P-" with
        /// the dash; a null pid returns null.
        /// </summary>
        private static string GetUsernameFromPid(string pid)
        {
            // Be careful on the prefix as if it's only P-XXXXXA format the last '-' will cut everything
            // Only use if needed for the format "B1-P-123456A"
            return pid?.Substring(0, pid.LastIndexOf('-') + 1);
        }
    }
}
