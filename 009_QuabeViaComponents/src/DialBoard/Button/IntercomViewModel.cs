/*
 * Drives one intercom button on the dial board by turning each socket update from the gateway into
 * a state-machine transition and then carrying out the actions that transition lists: rings,
 * releases, auto-answer, activity records, call history, warning tones and the presence text on
 * the button. Presses from the UI, hardware and remote invocation all go through Invoke, which
 * queues a connection request on the gateway queue and lets the button store's connection strategy
 * decide whether to connect, switch device or do nothing. The receive-call mode and advanced
 * settings are written back to the button record and pushed through the cloud hub service, and the
 * receive mode can also be saved through a protobuf PUT that rolls back on failure. The Dropping
 * and GatewayDropping flags are set when a release is requested, and they make later socket
 * updates and presses be ignored until an update shows the channels have gone inactive.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DalbeDex.Common;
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
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts;

namespace QuabeVia.Components.DialBoard.Button
{
    /// <summary>
    /// Intercom button view model of type Ext, whose state only changes in response to socket
    /// updates passed to SoUpdated and never directly on a press.
    /// </summary>
    public class IntercomViewModel : IntercomViewModelBase, IIntercomViewModel, ISymphonyRemoteInvokable<IntercomInvokeMode>
    {
        private readonly ISoundPlayer _soundPlayer;
        private readonly IDialogService _dialogService;
        private readonly IRestCallService _restCallService;
        private readonly IWarningToneService _warningToneService;
        /// <summary>
        /// Backing field for ReceiveCallState, which GetAutoAction returns by default when a
        /// ReceiveCall action fires.
        /// </summary>
        private ReceiveCallMode _receiveCallState;
        private bool _deviceFromSo;
        /// <summary>
        /// Set on each socket update when any session's Uname starts with C9_CONF, and read by
        /// TransitionState, StopRingBackForGatewayWhenConfMicTurnsOn and the confirmation tone.
        /// </summary>
        private bool _isSipIntercom;
        /// <summary>
        /// The gateway flags persist between updates, so TransitionState can compare the values
        /// from the previous update with the current ones.
        /// </summary>
        private bool _gatewayPtt;
        private bool _gatewayActive;
        private bool _multipleTalkers;
        private bool _isPeerToPeer;
        private bool _isOutgoing;
        /// <summary>
        /// Names of far-end users whose channel is active and whose mic is on, rebuilt on every
        /// socket update.
        /// </summary>
        private List<string> _farEndMicUsers;
        /// <summary>
        /// Pending one-second delay task armed by Invoke. It is null when no double-press window is
        /// open.
        /// </summary>
        private Task _delay;
        private ReceiveCallMode _previousReceiveCallState;
        /// <summary>
        /// A session counts as muted only when its Mute field equals this value exactly.
        /// </summary>
        private const string MuteOn = "on";

        public IntercomViewModel(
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
            IAudioDeviceManager audioDeviceManager,
            IButtonStore buttonStore,
            ITaskFactory taskFactory,
            ICallHistoryService callHistoryService,
            IWaveFileExpirationManager waveFileExpiringTimer,
            ITranscriptionService transcriptionService,
            IDispatcherProvider dispatcherProvider,
            IIntercomActivityRecordService intercomActivityRecordService,
            IIntercomService intercomService,
            IInvitationService invitationService,
            IDialogService dialogService,
            IProtobufService protobufService,
            INotificationService notificationService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            ICloudHubService cloudHubService,
            IPaginationLayoutEditService paginationLayoutEditService,
            IPaginationFloatManager paginationFloatManager,
            IRestCallService restCallService,
            IWarningToneService warningToneService,
            IUIClickModeService uiClickModeService
			) : base(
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
                paginationLayoutEditService,
                intercomService,
                intercomActivityRecordService,
                callHistoryService,
                transcriptionService,
                uiClickModeService
                )
        {
            _soundPlayer = soundPlayer;
            _dialogService = dialogService;
            _restCallService = restCallService;
            _warningToneService = warningToneService;

            // Both lists start empty, so ActiveUsersChanged can read their counts on the first
            // socket update without null checks.
            _farEndMicUsers = new List<string>();
            PreviousFarEndMicUsers = new List<string>();
            SelectReceiveCallCommand = new Prism.Commands.DelegateCommand(() => SelectRecieveCallState());

            // Any non-null argument selects OffhookLeave and is passed on as a device target only
            // if it is an AudioDeviceTarget, otherwise as null. A null argument selects OffhookPtt
            // with no device.
            InvokeAction = o => Invoke(o != null ? IntercomInvokeMode.OffhookLeave : IntercomInvokeMode.OffhookPtt, InvokeSource.Ui, o as AudioDeviceTarget?);
            UpdateTargetDevice();
        }

        /// <summary>
        /// Saves the current receive mode for this single button with a protobuf PUT using
        /// action=user and cmd=V3Button. On a failed status it rolls back to the value held before
        /// the last change. On success it only logs a KPI line.
        /// </summary>
        private async Task SelectRecieveCallState()
        {
            var body = new DrariRia.Dto.userButtonArr
            {
                Id = this.Button.Id,
                ReceiveCallState = this.ReceiveCallState.ToReceiveCallState()
            };

            var parameters = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button" }
            };

            var result = await ProtobufService.PutAsync<DrariRia.Dto.userButtonArrList>(parameters, body);
            LogSettingsResult(result);

            if (!result.IsSuccessStatusCode)
            {
                // Rolling back through the setter also rewrites Button.ReceiveCallState and pushes
                // the button to the cloud hub again. It also makes the rejected value the new
                // previous value.
                ReceiveCallState = _previousReceiveCallState;
            }
            else
            {
                _logService.Kpi($"Intercom Receive Call set to {_receiveCallState}. C9RefNum: {C9RefNum}");
            }
        }

        public ICommand SelectReceiveCallCommand { get; }

        public override IntercomType IntercomType => IntercomType.Ext;

        public override ReceiveCallMode ReceiveCallState
        {
            get => _receiveCallState;
            set
            {
                // The previous value is captured before SetProperty, even when the new value
                // equals the old one. Setting the same mode twice therefore leaves previous equal
                // to current.
                _previousReceiveCallState = _receiveCallState;
                if (SetProperty(ref _receiveCallState, value))
                {
                    // The button record stores the mode as its enum name string and is only
                    // written when the string differs.
                    if (Button.ReceiveCallState != value.ToString())
                        Button.ReceiveCallState = value.ToString();

                    // The cloud hub is only told about the button when the mode actually changed.
                    CloudHubService.UpdateButton(this);
                }
            }
        }

        /// <summary>
        /// Chooses the mode used when a transition asks to receive a call. Subclasses can override
        /// it, and this class returns the stored receive mode.
        /// </summary>
        protected virtual ReceiveCallMode GetAutoAction()
        {
            return _receiveCallState;
        }

        public bool IsOutgoing { get => _isOutgoing; set => _isOutgoing = value; }

        public override ClickHandlerMode ClickHandlerMode
        {
            // Clicks are disabled while either kind of release is in flight or while the button is
            // offline. The setter discards writes, so this value is always computed.
            get => !Dropping && !GatewayDropping && !State.IsOffline ? ClickHandlerMode.Standard : ClickHandlerMode.Disabled; protected set { }
        }

        public override bool AllowMute => true;

        public List<string> PreviousFarEndMicUsers { get; private set; }
        public List<string> FarEndMicUsers
        {
            get => _farEndMicUsers;
            private set
            {
                // Each assignment moves the current list into PreviousFarEndMicUsers first. After
                // SoUpdated assigns a new list, the previous property therefore holds the list
                // from the prior update, which ActiveUsersChanged compares against.
                PreviousFarEndMicUsers = FarEndMicUsers;
                SetProperty(ref _farEndMicUsers, value);
            }
        }
        /// <summary>
        /// Recomputed by TransitionState on every update: true when the SIP gateway has its mic on
        /// and exactly one other session has its mic on.
        /// </summary>
        public bool IsGatewayLoneTalker { get; private set; }

        /// <summary>
        /// Set when a transition requests a gateway release and cleared by SoUpdated once neither
        /// this user nor any other session has an active channel.
        /// </summary>
        public bool GatewayDropping { get; set; }

        /// <summary>
        /// Peer-to-peer is read from the button record each time, and the setter ignores writes.
        /// </summary>
        public virtual bool IsP2P { get => Button.PeerToPeer; protected set { } }

        protected override void TryUpdateIsReady(IntercomState oldState, IntercomState newState)
        {
            // The call well is notified only on a not-ready to ready change. For example, false
            // then true notifies, while true then true or true then false does not.
            var readyBeforeTransition = oldState.IsCallWellReady();
            var readyAfterTransition = newState.IsCallWellReady();

            if (!(readyBeforeTransition == readyAfterTransition) && readyAfterTransition)
            {
                ButtonStore.NotifyCallWellReady(this);
            }
        }

        public override void InitializeUserInterface(UserInfo userInfo, ButtonArr buttonArr)
        {
            // The base call must come first, because the lines below read Button. Assigning
            // ReceiveCallState here also pushes the button to the cloud hub if the mode differs
            // from the current one.
            base.InitializeUserInterface(userInfo, buttonArr);
            ReceiveCallState = Button.ReceiveCallStateToEnum();
            IsIntercomMuteExcluded = Button.IntercomMuteExcluded;
        }

        public override C9ButtonBoard.Contracts.ITraderButtonStateCache GenerateStateCache()
        {
            // Snapshot of the current state, label, volume, device type and priority for the
            // button state cache, with the state passed in both state positions.
            return new C9ButtonBoard.Contracts.TraderButtonStateCache<IntercomState>(State, State, ButtonLabel, GetVolume(), AudioDeviceType, false, Priority, this);
        }

        public override bool GetPrivacy()
        {
            // Intercom buttons never report privacy.
            return false;
        }

        public override void UpdateActivitiesOnFloat()
        {
            // The button floats only when floating is allowed and the current state counts as an
            // activity. Otherwise it is removed from the float manager.
            var isFloatable = AllowFloat && State.IsInActivities();
            PaginationFloatManager.SetItem(this, isFloatable);
        }

        [ExcludeFromCodeCoverage]
        public override void Dispose()
        {
            base.Dispose();
            // Both incoming and outgoing ring sounds are stopped after base disposal. The
            // null-conditional calls skip this when no intercom service is set.
            IntercomService?.IntercomStopIRing(C9RefNum);
            IntercomService?.IntercomStopURing(C9RefNum);
        }

        /// <summary>
        /// Handles one socket update. It picks out this user's session, derives channel and mic
        /// flags for this user and for the far end, and honours pending releases. It then runs
        /// TransitionState and records device toggles. Finally it refreshes the warning tone on the
        /// dispatcher. An update without a session for this user is ignored entirely.
        /// </summary>
        public override void SoUpdated(SocketObject socketObject)
        {
            // Sessions whose Uname starts with C9_CONF are dropped, and so are sessions with a
            // null Uname, because a null comparison result is not equal to false.
            var validSessions = socketObject.Sessions.Where(x => x.Uname?.StartsWith(C9_CONF) == false).ToArray();

            // This user's session is matched by display name, ignoring case.
            var currentUser = validSessions.FirstOrDefault(x => x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));
            if (currentUser == null)
            {
                return;
            }

            IsMuted = currentUser.Mute != null && currentUser.Mute.Equals(MuteOn);
            // Counts every other valid session, whether active or not. otherTalking is true if any
            // of them has an active channel.
            var otherSessionsIn = validSessions.Count(x => !x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));
            var otherTalking = validSessions.Where(x => !x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase) && x.Ch.Equals(ChannelActive))
                .ToList().Any();
            // Unlike the filtered list above, this checks all raw sessions. Any conference
            // session, identified by the C9_CONF prefix, marks the button as a SIP intercom.
            _isSipIntercom = socketObject.Sessions.Any(x => x.Uname?.StartsWith(C9_CONF) ?? false);

            var farEnd = validSessions.Where(x => !x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase)).ToList();
            // This must be assigned before ActiveUsersChanged runs, because the setter is what
            // moves the old list into PreviousFarEndMicUsers.
            FarEndMicUsers = farEnd.Where(x => x.Ch.Equals(ChannelActive) && x.Mic.Equals(MicOn)).Select(GetName).ToList();
            // The comparison ignores order. For example, a previous list [b, a] and a current list
            // [a, b] give false, while a previous list [a] and a current list [a, c] give true.
            var isActiveSess =  ActiveUsersChanged();
            var otherMicOn = FarEndMicUsers.Any();
            var meActive = currentUser.Ch.Equals(ChannelActive);
            // This user's mic only counts as on when the channel is also active.
            var myMicOn = currentUser.Ch.Equals(ChannelActive) && currentUser.Mic.Equals(MicOn);
            EndUsers = EndUsersFromSo(socketObject, UserInfo);

            if (Dropping)
            {
                // While a release is in flight, updates are dropped as long as this user's channel
                // is still active. The first update showing it inactive clears the flag and is
                // processed normally.
                if (meActive)
                {
                    _logService.Debug($"Ignoring SO: c9Ref: {C9RefNum}, state: {State}, otherCH: {otherTalking}, otherMic: {otherMicOn}, others: {otherSessionsIn}, myCh: {meActive}, myMic:{myMicOn}");
                    return;
                }
                Dropping = false;
            }

            if (GatewayDropping)
            {
                // A gateway release waits longer than a normal drop: it requires both this user's
                // channel and every other session's channel to be inactive.
                if (meActive || otherTalking)
                {
                    _logService.Debug($"Ignoring SO during gateway release: c9Ref: {C9RefNum}, state: {State}, otherCH: {otherTalking}, otherMic: {otherMicOn}, others: {otherSessionsIn}, myCh: {meActive}, myMic:{myMicOn}");
                    return;
                }
                GatewayDropping = false;
            }

            // Exceptions from the transition are logged here and do not reach the caller of
            // SoUpdated.
            try
            {
                TransitionState(meActive, myMicOn, otherSessionsIn, otherTalking, otherMicOn, socketObject, isActiveSess, farEnd);

                // Once an update arrives with a device type different from the one before the
                // switch, the toggle is recorded as started and the toggling flag is cleared, so
                // this happens once per switch.
                if (DeviceToggling && _previousDeviceTarget != AudioDeviceType)
                {
                    IntercomActivityRecordService.ToggleDeviceStart(Button, AudioDeviceType, socketObject.RecFilename, GetType(), EndUsers, socketObject.DeviceFailureFlag, ref UcId);
                    DeviceToggling = false;
                }

                DispatcherProvider.Dispatcher.BeginInvoke(() =>
                {
                    // The tone is updated on the UI dispatcher. It receives whether the button is
                    // ringing in (IRing or AllBusy), whether the volume is above zero, and the
                    // channel-active far-end sessions excluding the gateway and this user.
                    IsWarningToneActivated = _warningToneService.UpdateSession(
                        C9RefNum, State.IsIRing || State.IsAllBusy, Volume > 0, AudioDeviceType, validSessions.ExcludeGateway().ExcludeUser(UserInfo.UserName).ChannelActiveSessions().ToList(), InitiallyRecorded);
                });
            }
            catch (Exception ex)
            {
                var msg = $"Error while transitioning into state: otherCH: {otherTalking}, otherMic: {otherMicOn}, others: {otherSessionsIn}, myCh: {meActive}, myMic:{myMicOn}";
                _logService.Error(ex, msg);
            }
        }

        /// <summary>
        /// Rebuilds the participant list and the button's presence text for the new state. Offline
        /// leaves both empty. Participants are all sessions except this user's own session id and
        /// conference or null-Uname sessions.
        /// </summary>
        private void SetPresence(IntercomState newState, SocketObject socketObject)
        {
            Participants.Clear();
            ButtonContentString = string.Empty;

            if (newState.IsOffline)
                return;

            Participants.AddRange(socketObject.Sessions.Where(x => !x.Id.Equals(
                UserInfo.SessionId, StringComparison.InvariantCultureIgnoreCase) && x.Uname?.StartsWith(C9_CONF) == false));

            if (newState.IsIdle || newState.IsIRing)
            {
                // Idle and IRing name all participants. With up to two it joins their names, for
                // example "a, b"; with three or more it shows a count such as "3 Subscribers".
                ButtonContentString = Participants.Count <= 2 ? string.Join(", ", Participants.Select(GetName)) : CreateSubscriberString(Participants.Count);
            }
            else if (newState.IsIBusy)
            {
                // When this user is busy, only participants with an active channel are named or
                // counted.
                var participantIBusy = Participants.Where(x => x.Ch.Equals(ChannelActive)).ToList();
                ButtonContentString = participantIBusy.Count <= 2 ? string.Join(", ", participantIBusy.Take(2).Select(GetName)) : CreateSubscriberString(participantIBusy.Count);
            }
            else if (newState.IsUBusy || newState.IsAllBusy || newState.IsURing)
            {
                // In the UBusy, AllBusy and URing states, only participants whose mic is on are
                // named or counted.
                var participantsHaveMicOn = Participants.Where(x => x.Mic.Equals(MicOn)).ToList();
                ButtonContentString = participantsHaveMicOn.Count <= 2 ? string.Join(", ", participantsHaveMicOn.Select(GetName)) : CreateSubscriberString(participantsHaveMicOn.Count);
            }
        }

        private string CreateSubscriberString(int count)
        {
            // Adds the plural s for every count except one. For example, 1 gives "1 Subscriber"
            // and 0 gives "0 Subscribers".
            return $"{count} Subscriber{(count == 1 ? string.Empty : "s")}";
        }

        protected override string GetName(Session session)
        {
            // A gateway session shows its Cname, or "SIP Intercom" when Cname is empty, but only
            // while the button is not idle. In the idle state it yields an empty name.
            if (session.Fname.Equals(Gateway))
            {
                if (!State.IsIdle)
                {
                    return !string.IsNullOrEmpty(session?.Cname) ? session.Cname : "SIP Intercom";
                }
            }
            else if (session?.Uname != null)
            {
                return session.Uname;
            }
            return "";
        }

        /// <summary>
        /// Reports whether the set of far-end users with mic on differs from the previous update,
        /// ignoring order. Two empty lists count as unchanged.
        /// </summary>
        private bool ActiveUsersChanged()
        {
            if (FarEndMicUsers.Count == 0 && PreviousFarEndMicUsers.Count == 0)
            {
                return false;
            }

            if (FarEndMicUsers.Count != PreviousFarEndMicUsers.Count)
            {
                return true;
            }

            if (!FarEndMicUsers.OrderBy(t => t).SequenceEqual(PreviousFarEndMicUsers.OrderBy(t => t)))
            {
                return true;
            }

            return false;
        }

        protected override ButtonUser GetButtonUser(Session session, DrameNix.Common.Models.Groups.BtnInfo info)
        {
            // The display name comes from the button info's first and last name when info is
            // present, otherwise from the session's FirstName and Uname. The do-not-disturb flag
            // is false when there is no info.
            var isGlobalMicMutedUser = GlobalMicMuteUsers.Contains(session.Unamef);
            return new ButtonUser(
                info != null ? info.FirstName + " " + info.LastName : session.FirstName + " " + session.Uname,
                session.Mic == MicOn, _warningToneService.IsIntercomSessionWarningToneActivated(session, State), false, info?.DoNotDisturb ?? false, isGlobalMicMutedUser);
        }

        public override void ShowAdvancedSettings()
        {
            // The dialog receives a settings object wrapping this view model and the cloud hub
            // service. No close callback is given, so nothing runs here when the dialog closes.
            var settings = new IntercomSettings(this, CloudHubService);
            var dialogParams = new DialogParameters
            {
                { "settings", settings }
            };

            _logService.Kpi("Intercom Advanced Settings used");
            _dialogService.ShowDialog("AdvancedSettings", dialogParams, null);
        }

        public override void ApplySettings(Settings settings)
        {
            // Only IntercomSettings are applied. Any other settings type is ignored without
            // effect.
            if (settings is not IntercomSettings intercomSettings)
                return;

            // A label change is written to both the view model and the button record before
            // ButtonLabelChanged is raised.
            if (intercomSettings.Label != ButtonLabel)
            {
                ButtonLabel = intercomSettings.Label;
                Button.ButtonLabel = ButtonLabel;
                ButtonLabelChanged();
            }

            AllowFloat = intercomSettings.Float;
            // This goes through the ReceiveCallState setter, which may push the button to the
            // cloud hub on its own before the final push below.
            ReceiveCallState = intercomSettings.ReceiveCallState;
            AllowPopupNotification = intercomSettings.PopUp;
            Priority = intercomSettings.Priority;
            IsLatching = intercomSettings.IsLatching;

            CloudHubService.UpdateButton(this);
        }

        public override void InitializeGateway(bool icmMute, bool privacy, bool enableAudioHistory, bool initGateway = true)
        {
            // The volume is read from settings before subscribing, so the subscription uses the
            // stored level. GatewayInitialized is set even when initGateway is false and no
            // subscription is made.
            Volume = GetVolumeFromSettings();
            if (initGateway)
            {
                GatewayService.SubscribeToIntercom(Button.C9RefNum, Volume, icmMute, privacy, enableAudioHistory, InitiallyRecorded);
            }
            GatewayInitialized = true;
        }

        /// <summary>
        /// Computes SIP gateway conditions, asks the intercom state machine for the next state and
        /// its action list, and then carries out those actions in order. An Invalid action triggers
        /// recovery and returns early. Otherwise it handles mute tracking, the button board update,
        /// rings, presence, auto-answer or manual ringing, releases, tones, activity records,
        /// device-in-use and call history.
        /// </summary>
        protected virtual StateChange TransitionState(bool meActive, bool myMicOn, int farEndCount, bool farEndActive, bool farMicOn, SocketObject socketObject, bool activeUserChange, List<Session> farEndUsers)
        {
            // The gateway flags from the previous update are kept so that PTT ending and the
            // change from multiple talkers to a lone talker can be detected.
            var previousGatewayPtt = _gatewayPtt;
            var previousGatewayActive = _gatewayActive;
            var previousMultipleTalkers = _multipleTalkers;

            var loneTalker = false;
            var fwdRungToIdle = false;
            var gatewayLoneTalker = false;
            Session myGateway = null;
            IsGatewayLoneTalker = false;
            _gatewayPtt = false;
            _multipleTalkers = false;

            if (_isSipIntercom)
            {
                // The gateway session is found by its Fname, ignoring case. If there is none, all
                // gateway-derived flags stay false.
                myGateway = socketObject.Sessions.FirstOrDefault(x => x.Fname.Equals(Gateway, StringComparison.InvariantCultureIgnoreCase));
                if (myGateway != null)
                {
                    var users = socketObject.Sessions.Where(x => x.Uname?.StartsWith(C9_CONF) == false && !x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase)).ToList();

                    var otherSessionsActive = users.Count(x => x.Ch.Equals(ChannelActive));
                    var otherSessionsMicOn = users.Count(x => x.Mic.Equals(MicOn));
                    _gatewayPtt = myGateway.Ch.Equals(ChannelActive) && myGateway.Mic.Equals(MicOn);
                    _gatewayActive = myGateway.Ch.Equals(ChannelActive);

                    // The gateway is pushing to talk while more than one other session has its mic
                    // on.
                    _multipleTalkers = _gatewayPtt && otherSessionsMicOn > 1;

                    // A forward-rung call is treated as ended either when the gateway had PTT last
                    // update and is now idle with its mic muted, or when the button is ringing in
                    // and the gateway's channel has just gone inactive.
                    if (previousGatewayPtt && myGateway.Ch.Equals(ChannelIdle) && myGateway.Mic.Equals(MicMuted))
                    {
                        fwdRungToIdle = true;
                    }
                    else if (State.IsIRing && previousGatewayActive && !_gatewayActive)
                    {
                        fwdRungToIdle = true;
                    }

                    // The caller counts as the lone talker when the button is peer-to-peer, when
                    // the gateway is idle with exactly one other user, or when the gateway is
                    // active with exactly one other active session.
                    loneTalker = IsP2P || (myGateway.Ch.Equals(ChannelIdle) && users.Count == 1) || (myGateway.Ch.Equals(ChannelActive) && otherSessionsActive == 1);
                    IsGatewayLoneTalker = myGateway.Mic.Equals(MicOn) && otherSessionsMicOn == 1;
                    // True only on the update where the previous update had multiple talkers and
                    // the gateway is now the only mic-on talker.
                    gatewayLoneTalker = previousMultipleTalkers && IsGatewayLoneTalker;
                }
            }

            // farEndCount greater than zero tells the state machine that any far-end session
            // exists, whether active or not.
            var stateChange = IntercomStateMachine.GetState(new StatePreconditions(State, fwdRungToIdle, myMicOn,
                meActive, loneTalker, IsP2P, gatewayLoneTalker, farEndCount > 0, farEndActive, farMicOn, IsOutgoing));

            var stateBefore = State;
            State = stateChange.State;

            // Intercom-mute tracking only applies when the type is not WebRTC and the button is
            // not excluded. Only UBusy lists the other users who have global mic mute on, and any
            // one of them marks the button as muted. Every other state clears the list and the
            // flag.
            if (IntercomType != IntercomType.WebRTC && IsIntercomMuteExcluded == false)
            {
                if (State.IsUBusy)
                {
                    GlobalMicMuteUsers = socketObject.GlobalMicMuteUsers.Where(x => x != UserInfo.UserName).ToList();
                    IsIntercomMute = GlobalMicMuteUsers.Count >= 1;
                    if (IsIntercomMute)
                        _logService.Info($"Intercom muted. IntercomMute enabled users: {string.Join(", ", GlobalMicMuteUsers)}");
                }
                else
                {
                    GlobalMicMuteUsers.Clear();
                    IsIntercomMute = false;
                }
            }

            if (stateChange.Actions.Contains(TransitionAction.Invalid))
            {
                _logService.Error($"Invalid intercom transition detected, c9Ref: {C9RefNum}, {State} with parameters: myCh:{meActive}, myMic:{myMicOn}, others:{farEndCount}, othCh:{farEndActive}, othMic:{farMicOn}"
                    + Environment.NewLine + "Auto recovery process starts");

                // Recovery forces Offline when no far-end sessions exist and Idle otherwise.
                // Nothing after this block runs for an invalid transition.
                State = farEndCount == 0 ? IntercomState.Offline : IntercomState.Idle;

                // A release is only requested when this user still holds a channel or mic. If the
                // strategy does not list this button to release, the channel is disconnected
                // directly and Dropping makes later updates wait until the channel goes inactive.
                if (meActive || myMicOn)
                {
                    ButtonStore.OnConnectionStrategyInvoke<DrameNix.Common.DialPadState.CallConnections.IntercomConnection, QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionResult>(
                        new QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionRequest(InvokeSource.WebSocket, this, IntercomInvokeMode.Release)
                        {
                            ExecuteResult = (result) =>
                            {
                                if (result.ToRelease.FirstOrDefault(r => r.Id == C9RefNum) == null)
                                {
                                    Dropping = true;
                                    GatewayService.DisconnectFromChannel(C9RefNum, true);

                                    _logService.Error($"No existing intercom connection detected for invalid transition of {C9RefNum}, force releasing ch and mic");
                                }
                                else
                                {
                                    _logService.Error($"Existing intercom connection detected for invalid transition of {C9RefNum}");
                                }

                            }
                        });

                    IntercomActivityRecordService.UpdateIntercomActivityRecord(State, stateBefore, Button,
                            new[] { TransitionAction.ArStopAuto }, socketObject, GetType(), AudioDeviceType, EndUsers, activeUserChange, ref AutoAnswerInvoked, ref UcId);
                }

                return stateChange;
            }

            if (State.IsOffline || State.IsIdle)
            {
                // Moving from a call state to Idle or Offline while muted unmutes the channel.
                if (!stateBefore.IsOffline && !stateBefore.IsIdle && IsMuted && AllowMute)
                {
                    GatewayService.MuteChannel(C9RefNum, false);
                }
            }

            var dropCall = stateChange.Actions.Contains(TransitionAction.DropCall);
            var gatewayRelease = stateChange.Actions.Contains(TransitionAction.GatewayRelease);
            // The button board is updated with the new and old state before any ring or release
            // action runs.
            ButtonBoardService.UpdateButton(C9RefNum, State, stateBefore, ButtonLabel, Volume, AudioDeviceType, Priority, false, IsIntercomMute);
            StopRingBackForGatewayWhenConfMicTurnsOn(socketObject);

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

            if (stateChange.Actions.Contains(TransitionAction.AdhocDispose))
            {
                EventAggregator.GetEvent<IncomingCallCloseToast>()?.Publish(new IncomingCallCloseToastInfo(C9RefNum));
            }

            // Presence is rebuilt on the UI dispatcher because it changes the Participants list
            // and the button text.
            DispatcherProvider.Dispatcher.BeginInvoke(() => SetPresence(State, socketObject));
            if (stateChange.Actions.Contains(TransitionAction.ReceiveCall))
            {
                // Auto-answer or auto-ring is only attempted when the mode is an auto action,
                // do-not-disturb is off and the layout is not being edited. Every other case
                // alerts without auto-answer and starts the outgoing ring right away.
                var mode = GetAutoAction();
                var targetDevice = GetAutoActionDevice();
                UpdateTargetDevice();

                var isAutoAnswerOrRing = mode.IsAutoAction();

                if (isAutoAnswerOrRing && !IntercomService.IsDnd && !PaginationLayoutEditService.IsEditingMode)
                {
                    AlertIncomingCall(AllowPopupNotification, mode == ReceiveCallMode.AutoAnswer);

                    ButtonStore.OnConnectionStrategyInvoke<DrameNix.Common.DialPadState.CallConnections.IntercomConnection, QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionResult>(
                    new QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionRequest(InvokeSource.WebSocket, this, mode.ToIntercomInvokeMode(), targetDevice)
                        {
                            ExecuteResult = (r) =>
                            {
                                // The result is handled on the gateway queue. A connection result
                                // joins the channel on the chosen device, offhook only for the
                                // Offhook mode, and marks the call as auto-answered with a start
                                // time. No connection while in URing starts the ring instead.
                                GatewayService.RunOnGatewayQueue((eventGateway) => {
                                    IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                    if (r.ToConnect != null)
                                    {
                                        AudioDeviceType = r.ToConnect.Device;
                                        eventGateway.ConnectToChannelOnHandset(
                                            Button.C9RefNum,
                                            r.ToConnect.IntercomMode == IntercomMode.Offhook,
                                            r.ToConnect.Device);
                                        AutoAnswerInvoked = true;
                                        CallDurationStartTime = DateTime.Now;
                                    }
                                    else if (State.IsURing)
                                    {
                                        IntercomService.IntercomCallURing(C9RefNum, Priority);
                                    }
                                });
                            }
                        });
                }
                else
                {
                    AlertIncomingCall(AllowPopupNotification, false);
                    IntercomService.IntercomCallURing(C9RefNum, Priority);
                    IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                }
            }

            if (dropCall)
            {
                // Dropping is set before the release is requested, so socket updates are ignored
                // until this user's channel shows inactive.
                Dropping = true;
                ButtonStore.OnConnectionStrategyInvoke<DrameNix.Common.DialPadState.CallConnections.IntercomConnection, QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionResult>(
                    new QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionRequest(InvokeSource.WebSocket, this, IntercomInvokeMode.Release));
                _soundPlayer.StopNotification(C9RefNum);
            }

            if (gatewayRelease)
            {
                // GatewayDropping works the same way as Dropping, but SoUpdated waits until every
                // channel is inactive before clearing it.
                GatewayDropping = true;
                ButtonStore.OnConnectionStrategyInvoke<DrameNix.Common.DialPadState.CallConnections.IntercomConnection, QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionResult>(
                    new QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionRequest(InvokeSource.WebSocket, this, IntercomInvokeMode.Release));
                _soundPlayer.StopNotification(C9RefNum);
            }

            if (stateChange.Actions.Contains(TransitionAction.GatewayUnavailable))
            {
                CheckAndPlayErrorToneForGatewayReject(myGateway);
            }

            TryPlayConfirmationTone(C9RefNum, _isSipIntercom, _gatewayPtt);

            // An all-busy state closes the incoming-call toast unless the mode is auto-answer.
            if (stateChange.State.IsAllBusy && GetAutoAction() != ReceiveCallMode.AutoAnswer)
            {
                EventAggregator.GetEvent<IncomingCallCloseToast>()?.Publish(new IncomingCallCloseToastInfo(C9RefNum));
            }

            // The activity record receives the full action list after every other action has run,
            // along with the auto-answer flag and UcId by reference.
            IntercomActivityRecordService.UpdateIntercomActivityRecord(State, stateBefore, Button,
                                stateChange.Actions, socketObject, GetType(), AudioDeviceType, EndUsers, activeUserChange, ref AutoAnswerInvoked, ref UcId);

            // The audio device counts as in use once any record-start action fires, and is freed
            // with a target refresh when a stop action fires.
            if (stateChange.Actions.Contains(TransitionAction.ArConnectInit) || stateChange.Actions.Contains(TransitionAction.ArStartAccept) || stateChange.Actions.Contains(TransitionAction.ArStartConnectInit))
            {
                DeviceInUse = true;
            }

            if (stateChange.Actions.Contains(TransitionAction.ArStopAuto) || stateChange.Actions.Contains(TransitionAction.ArStopUser))
            {
                DeviceInUse = false;
                UpdateTargetDevice();
            }

            var subscribers = GetCurrentSubscribers(socketObject);
            UpdateIntercomHistory(stateBefore, subscribers, stateChange, farEndUsers);

            return stateChange;
        }

        protected virtual void UpdateIntercomHistory(IntercomState oldState, IList<string> subscribers,
            StateChange transition, List<Session> farEndUsers)
        {
            // The history entry is marked as started by this user when the action list contains
            // ArStartInit, and it receives the far-end user names along with the mic-on users.
            CallHistoryService.UpdateIntercomHistory(C9RefNum, CallHistoryLabel, oldState, State,
                    transition.Actions.Contains(TransitionAction.ArStartInit), subscribers, FarEndMicUsers, transition.Actions, IntercomType, farEndUsers.Select(p => p.Unamef).ToList(), string.Empty);
        }

        /// <summary>
        /// Returns no device by default, which leaves the connection strategy to choose. Subclasses
        /// can override it.
        /// </summary>
        protected virtual AudioDeviceTarget? GetAutoActionDevice()
        {
            return null;
        }

        private void StopRingBackForGatewayWhenConfMicTurnsOn(SocketObject socketObject)
        {
            // For SIP intercoms, the incoming ring stops as soon as any conference session turns
            // its mic on.
            if (!_isSipIntercom) return;
            if (socketObject.Sessions.Any(x => (x.Uname?.StartsWith(C9_CONF) ?? false) && x.Mic.Equals(MicOn)))
            {
                IntercomService.IntercomStopIRing(C9RefNum);
            }
        }

        protected override void OnMouseRight(bool callWell = false)
        {
            // The KPI line names where the right click came from, with favorites checked before
            // the call well.
            if (PaginationFloatManager.IsOnFavorites(this))
            {
                _logService.Kpi("Intercom Right Click Favorite used");
            }
            else if (callWell)
            {
                _logService.Kpi("Intercom Right Click Call Well used");
            }
            else
            {
                _logService.Kpi("Intercom Right Click Button used");
            }
            InvitationService.GetButtonInformationAsync(C9RefNum).ContinueWith(task =>
            {
                // The user list is only rebuilt when the lookup succeeds and returns data. It is
                // then rebuilt on the UI dispatcher.
                if (task.IsCompleted && task.Result.IsSuccessStatusCode && task.Result.Data.Any())
                {
                    DispatcherProvider.Dispatcher.BeginInvoke(() =>
                    {
                        ButtonUsers.Clear();

                        // Users are listed by last name, and only those who currently have a
                        // session among Participants are added.
                        foreach (var btnInfo in task.Result.Data.OrderBy(p => p.LastName))
                        {
                            var session = Participants.FirstOrDefault(p => p.Unamef == btnInfo.Username);
                            if (session != null)
                                ButtonUsers.Add(GetButtonUser(session, btnInfo));
                        }

                        //Adding SIP Cname
                        if (Participants.FirstOrDefault(x => x.Fname.Equals(Gateway)) != null)
                        {
                            var session = Participants.First(x => x.Fname.Equals(Gateway));
                            // A gateway participant is added last, shown by its Cname or "SIP
                            // Intercom", with every flag false.
                            ButtonUsers.Add(new ButtonUser(string.IsNullOrEmpty(session.Cname) ? "SIP Intercom" : session.Cname,
                                     false, false, false, false, false));
                        }
                    });
                }
            });
        }

        public override bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            // Latching keys send OffhookPtt on key down and do nothing on key up, so one press
            // holds the line. Enforced latching does the same after setting ForceLatched. Both
            // return false.
            if (isLatching)
            {
                if (isKeyDown) { Invoke(IntercomInvokeMode.OffhookPtt, InvokeSource.Hardware, audioDeviceTarget); return false; }
                return false;
            }

            if (ButtonStore.IsLatchingEnforced(CallType.Intercom, isKeyDown, ForceLatched))
            {
                if (isKeyDown){ForceLatched = true;Invoke(IntercomInvokeMode.OffhookPtt, InvokeSource.Hardware, audioDeviceTarget); return false; }
                return false;
            }

            // Non-latching keys talk while held: key down sends OffhookPtt and returns true, and
            // key up sends OffhookRelease.
            if (isKeyDown){Invoke(IntercomInvokeMode.OffhookPtt, InvokeSource.Hardware, audioDeviceTarget);return true;}
            else
            {Invoke(IntercomInvokeMode.OffhookRelease, InvokeSource.Hardware, audioDeviceTarget);return false;}
        }

        public override void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            _logService.Info("Button pressed");

            // Presses are dropped while offline, while the gateway is reconnecting, or while
            // either kind of release is in flight.
            if (State.IsOffline || GatewayService.Reconnecting || Dropping || GatewayDropping)
            {
                _logService.Info($"Button ignored state={State} dropping={Dropping} gateway dropping={GatewayDropping}");
                return;
            }

            GatewayService.RunOnGatewayQueue((eventGateWay) =>
            {
                        // Runs on the gateway queue, so presses are handled in order. The first
                        // press while idle connects at once and arms a one-second delay. A
                        // second press inside that window chains its request onto the delay.
                        // Any press when no delay is pending connects at once.
                        var armDelay = State.IsIdle && _delay == null;
                        // The chained request runs after the delay completes, and _delay is
                        // cleared at once, so a third press connects immediately. For example,
                        // press one while idle connects and arms the delay, press two within one
                        // second waits for it, and press three is handled at once.
                        if (_delay != null)
                        {
                            _delay.ContinueWith((_) => ButtonStore.OnConnectionStrategyInvoke<DrameNix.Common.DialPadState.CallConnections.IntercomConnection, QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionResult>(
                            new QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionRequest(invokeSource, this, invokeMode, audioDeviceTarget)
                            {
                                ExecuteResult = (r) =>
                                {
                                    if (r.ToConnect != null)
                                    {
                                        _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                        // A device switch records the toggle as stopped and
                                        // switches the gateway device. DeviceToggling makes the
                                        // next socket update record the toggle as started.
                                        if (r.IsSwitchingDevice)
                                        {
                                            _logService.Info($"Calling GatewayService.SwitchDevice Device={r.ToConnect.Device}, C9RefNum={C9RefNum}");
                                            IntercomActivityRecordService.ToggleDeviceStop(Button, AudioDeviceType, GetType(), EndUsers);
                                            GatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
                                            DeviceToggling = true;
                                        }
                                        else
                                        {
                                            // A new connection sets the gateway UcId and device,
                                            // connects offhook only for the Offhook mode, and
                                            // stamps the call start time.
                                            IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                            AudioDeviceType = r.ToConnect.Device;
                                            GatewayService.IntercomConnect(
                                            Button,
                                            r.ToConnect.IntercomMode == IntercomMode.Offhook,
                                            r.ToConnect.Device);
                                            CallDurationStartTime = DateTime.Now;
                                        }
                                    }
                                }
                            }));
                            _delay = null;
                        }
                        else
                        {
                            ButtonStore.OnConnectionStrategyInvoke<DrameNix.Common.DialPadState.CallConnections.IntercomConnection, QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionResult>(
                            new QuabeVia.Components.DialBoard.ConnectionStrategy.IntercomConnectionRequest(invokeSource, this, invokeMode, audioDeviceTarget)
                            {
                                ExecuteResult = (r) =>
                                {
                                    if (r.ToConnect != null)
                                    {
                                        _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                        if (r.IsSwitchingDevice)
                                        {
                                            _logService.Info($"Calling GatewayService.SwitchDevice Device={r.ToConnect.Device}, C9RefNum={C9RefNum}");
                                            IntercomActivityRecordService.ToggleDeviceStop(Button, AudioDeviceType, GetType(), EndUsers);
                                            GatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
                                            DeviceToggling = true;
                                        }
                                        else
                                        {
                                            IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                            AudioDeviceType = r.ToConnect.Device;
                                            GatewayService.IntercomConnect(
                                            Button,
                                            r.ToConnect.IntercomMode == IntercomMode.Offhook,
                                            r.ToConnect.Device);
                                            CallDurationStartTime = DateTime.Now;
                                        }
                                    }
                                }
                            });
                        }
                        if (armDelay)
                        {
                            // Opens the one-second window described above. The delay is only armed
                            // for a first press while idle.
                            _delay = TaskFactory.Delay(new TimeSpan(0, 0, 0, 0, 1000));
                        }
            });
        }

        protected override void VolumeChanged(int oldVolume, int newVolume)
        {
            base.VolumeChanged(oldVolume, newVolume);
            var farEnd = Participants.ToList();
            // The volume is an input to the warning tone, so the tone is re-evaluated with the
            // current participants, excluding the gateway and this user.
            IsWarningToneActivated = _warningToneService.UpdateSession(
                C9RefNum, State.IsIRing || State.IsAllBusy, Volume > 0, AudioDeviceType, farEnd.ExcludeGateway().ExcludeUser(UserInfo.UserName).ChannelActiveSessions().ToList(), InitiallyRecorded);
        }

        public void SymphonyInvoke(IntercomInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget = null)
        {
            // Remote invocations take the same path as other presses, tagged with the Symphony
            // source.
            Invoke(invokeMode, InvokeSource.Symphony, audioDeviceTarget);
        }
    }
}
