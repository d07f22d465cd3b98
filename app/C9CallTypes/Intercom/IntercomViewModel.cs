/*
 * Drives one direct intercom button, from gateway socket updates to what the user sees and hears.
 * TransitionState builds preconditions from each socket update and asks IntercomStateMachine for
 * the next state. It then runs, in a fixed order, ringing, mute, toast, presence, auto-answer,
 * busy-device, compliance and call-history updates, always comparing the captured previous state
 * with the new one. Presses from hardware, touch or UI go through Invoke, which queues on the
 * gateway, asks the ButtonStore connection strategy what to do, and connects or switches the
 * device from its result. Settings come from the advanced-settings dialog or a protobuf PUT of the
 * receive-call mode, which rolls back on failure.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Intercom.AdvancedSettings;
using C9CallTypes.Intercom.Compliance;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Compliance;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Services;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace C9CallTypes.Intercom
{
    /// <summary>
    /// Adds direct-intercom behaviour on top of IntercomViewModelBase. Most collaborators are held
    /// by the base class; this class keeps only the sound player, dialog, warning-tone and
    /// compliance services itself.
    /// </summary>
    public class IntercomViewModel : IntercomViewModelBase, IIntercomViewModel
    {
        private readonly ISoundPlayer _soundPlayer;
        private readonly IDialogService _dialogService;
        private readonly IWarningToneService _warningToneService;
        /// <summary>
        /// Backing field for ReceiveCallState; GetAutoAction reads it when an incoming ring
        /// arrives.
        /// </summary>
        private ReceiveCallMode _receiveCallState;
        protected readonly IComplianceService<IntercomComplianceRequest, IntercomState> ComplianceService;
        protected readonly ICallComplianceListener CallComplianceListener;
        private bool _isSipIntercom;
        /// <summary>
        /// Backing field for FarEndMicUsers; it starts as an empty list, not null, so the Count
        /// checks in ActiveUsersChanged can run straight away.
        /// </summary>
        private List<string> _farEndMicUsers;
        /// <summary>
        /// Pending one-second delay shared by consecutive presses inside Invoke; null when no delay
        /// is waiting to be chained.
        /// </summary>
        private Task _delay;
        /// <summary>
        /// Value ReceiveCallState held before its last assignment; SelectReceiveCallState restores
        /// it when the server rejects the change.
        /// </summary>
        private ReceiveCallMode _previousReceiveCallState;
        /// <summary>
        /// Backing field for ClickHandlerMode, set on each valid transition; Invoke drops presses
        /// while it reports IsDisabled.
        /// </summary>
        private ClickHandlerMode _clickHandlerMode;
        private const string MuteOn = "on";

        /// <summary>
        /// Every service except the sound player, dialog, warning-tone, compliance listener and
        /// compliance service is passed straight to the base constructor, whose parameter order
        /// differs from this one.
        /// </summary>
        public IntercomViewModel(ILogService logService,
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
            IIntercomService intercomService,
            IInvitationService invitationService,
            IDialogService dialogService,
            IProtobufService protobufService,
            INotificationService notificationService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            ICloudHubService cloudHubService,
            IPaginationFloatManager paginationFloatManager,
            IWarningToneService warningToneService,
            IUIClickModeService uiClickModeService,
            ICallComplianceListener callComplianceListener,
            IComplianceService<IntercomComplianceRequest, IntercomState> intercomComplianceService)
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
            _soundPlayer = soundPlayer;
            _dialogService = dialogService;
            _warningToneService = warningToneService;
            CallComplianceListener = callComplianceListener;
            ComplianceService = intercomComplianceService;

            // Both mic-user lists start empty so that the first FarEndMicUsers assignment moves a
            // real list into PreviousFarEndMicUsers.
            _farEndMicUsers = new List<string>();
            PreviousFarEndMicUsers = new List<string>();

            // The command starts the PUT and returns at once without awaiting it; the rollback to
            // the previous mode happens later, when the response arrives.
            SelectReceiveCallCommand = new DelegateCommand(() => { _ = SelectReceiveCallState(); });
            // A null parameter means a plain receive-only press with no device. Any other
            // parameter selects ConjugateDevice, and the "as" cast turns a non-AudioDeviceTarget
            // object into a null device.
            InvokeAction = o => Invoke(o != null ? IntercomInvokeMode.ConjugateDevice : IntercomInvokeMode.ReceiveOnly, InvokeSource.Ui, o as AudioDeviceTarget?);
            // The parameter is cast to bool, so the touch control must pass a boolean pressed
            // flag; the press goes through the click-mode service with the TouchScreen type and
            // the button's current latching setting.
            TouchInvokeCommand = new DelegateCommand<object>(pressed => UIClickModeService.HardwareInvoke(UIClickModeService, this, (bool)pressed, HardwareType.TouchScreen, IsLatching));
            // Picks the initial target device before any state change has arrived.
            UpdateTargetDevice();
        }

        /// <summary>
        /// Sends this button's current receive-call mode to the server. On a non-success status it
        /// restores the previous mode through the property setter, so Button and CloudHub are reset
        /// as well. Because that restore passes through the setter again, the previous value then
        /// holds the rejected mode.
        /// </summary>
        private async Task SelectReceiveCallState()
        {
            var userButtonArr = new userButtonArr
            {
                Id = Button.Id,
                ReceiveCallState = ReceiveCallState.ToReceiveCallState()
            };

            // Query parameters that route the PUT to the user button endpoint.
            Dictionary<string, string> dict = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "V3Button" }
            };
            StatusResponse<userButtonArrList> result = await ProtobufService.PutAsync<userButtonArrList>(dict, userButtonArr);

            LogSettingsResult(result);

            // Only the HTTP status is checked; the returned button list is logged but not applied.
            if (!result.IsSuccessStatusCode)
            {
                ReceiveCallState = _previousReceiveCallState;
            }
            else
            {
                // The KPI line reads the backing field, which still holds the new mode on success.
                _logService.Kpi($"Intercom Receive Call set to {_receiveCallState}. C9RefNum: {C9RefNum}");
            }
        }
        public ICommand SelectReceiveCallCommand { get; }
        public override IntercomType IntercomType => IntercomType.Direct;
        /// <summary>
        /// The previous value is recorded before SetProperty, even when the new value is equal.
        /// Example: setting A then B leaves previous A; setting B again leaves previous B. Only a
        /// real change writes the string form into Button and pushes the button to CloudHub.
        /// </summary>
        public override ReceiveCallMode ReceiveCallState
        {
            get => _receiveCallState;
            set
            {
                _previousReceiveCallState = _receiveCallState;
                if (SetProperty(ref _receiveCallState, value))
                {
                    // Skips the write when Button already holds this mode, as when
                    // InitializeUserInterface copies the mode from Button.
                    if (Button.ReceiveCallState != value.ToString())
                    {
                        Button.ReceiveCallState = value.ToString();
                    }

                    CloudHubService.UpdateButton(this);
                }
            }
        }

        /// <summary>
        /// Hook that chooses the automatic action for an incoming ring. By default it returns the
        /// stored receive-call mode, and TransitionState uses it both for auto-answer and for
        /// deciding whether to close the toast on AllBusy.
        /// </summary>
        protected virtual ReceiveCallMode GetAutoAction()
        {
            return _receiveCallState;
        }

        public bool IsOutgoing { get; set; }
        /// <summary>
        /// Updated from each state-machine result. An Inherit result leaves the current mode
        /// unchanged.
        /// </summary>
        public override ClickHandlerMode ClickHandlerMode
        {
            get => _clickHandlerMode;
            protected set => SetProperty(ref _clickHandlerMode, value);
        }
        public override bool AllowMute => true;
        public List<string> PreviousFarEndMicUsers { get; private set; }
        /// <summary>
        /// Each assignment first moves the current list into PreviousFarEndMicUsers, even when
        /// SetProperty finds the same list, so ActiveUsersChanged always compares against the list
        /// that was replaced.
        /// </summary>
        public List<string> FarEndMicUsers { get => _farEndMicUsers; private set
            {
                PreviousFarEndMicUsers = FarEndMicUsers;
                SetProperty(ref _farEndMicUsers, value);
            }
        }

        public bool IsGatewayLoneTalker { get; private set; }
        /// <summary>
        /// Always reflects Button.PeerToPeer, because the setter ignores its value; it feeds the
        /// state-machine preconditions.
        /// </summary>
        public virtual bool IsP2P { get => Button.PeerToPeer;
            protected set
            {
            }
        }

        /// <summary>
        /// Notifies the ButtonStore only on the edge from not-ready to ready. Example: Idle to
        /// IRing notifies if IRing counts as call-well ready, while IRing to IBusy, both ready,
        /// does not.
        /// </summary>
        protected override void TryUpdateIsReady(IntercomState oldState, IntercomState newState)
        {
            var wasReady = oldState.IsCallWellReady();
            var isReady = newState.IsCallWellReady();

            // Call Well should only be snapped when we start a call, and not when calls change.
            if (!wasReady && isReady)
            {
                ButtonStore.NotifyCallWellReady(this);
            }
        }

        /// <summary>
        /// The base call runs first so that Button is populated. The receive-call mode is then read
        /// from it through the setter, which pushes to CloudHub only if the mode differs from the
        /// default.
        /// </summary>
        public override void InitializeUserInterface(UserInfo userInfo, ButtonArr buttonArr)
        {
            base.InitializeUserInterface(userInfo, buttonArr);

            ReceiveCallState = Button.ReceiveCallStateToEnum();
            IsIntercomMuteExcluded = Button.IntercomMuteExcluded;
        }

        /// <summary>
        /// Direct intercom buttons are never private; ButtonBoardService.UpdateButton is also
        /// always given isPrivate false.
        /// </summary>
        public override bool GetPrivacy()
        {
            return false;
        }

        /// <summary>
        /// The button is offered to the float area only when floating is allowed and the current
        /// state, given the pressed flag, counts as an activity.
        /// </summary>
        public override void UpdateActivitiesOnFloat()
        {
            var allowFloat = AllowFloat && State.IsInActivities(IsPressedDown);
            PaginationFloatManager.SetItem(this, allowFloat);
        }

        [ExcludeFromCodeCoverage]
        public override void Dispose()
        {
            // Ring stops run after the base dispose and are skipped when no intercom service was
            // supplied.
            base.Dispose();
            IntercomService?.IntercomStopIRing(C9RefNum);
            IntercomService?.IntercomStopURing(C9RefNum);
        }

        /// <summary>
        /// Lists the other sessions as participants and sets the button's content: up to two
        /// names, otherwise a count.
        /// </summary>
        private void SetPresence(IntercomState newState, SocketObject socketObject)
        {
            // Clearing first means an Offline state leaves no participants and a blank label.
            Participants.Clear();
            ButtonContentString = string.Empty;

            if (newState.IsOffline)
                return;

            // Excludes this client's own session, matched case-insensitively on id, and any
            // session whose Uname is null or starts with C9_CONF, since a null Uname makes the
            // comparison with false fail.
            foreach (var session in socketObject.Sessions.Where(x => !x.Id.Equals(
                UserInfo.SessionId, StringComparison.InvariantCultureIgnoreCase) && x.Uname?.StartsWith(C9_CONF) == false))
                Participants.Add(session);

            if (newState.IsIdle || newState.IsIRing)
            {
                // Idle or inbound ring shows every participant. Example: two participants show "a,
                // b"; three show "3 Subscribers".
                ButtonContentString = Participants.Count <= 2 ? string.Join(", ", Participants.Select(GetName)) : CreateSubscriberString(Participants.Count);
            }
            else if (newState.IsIBusy)
            {
                // Inbound busy counts only participants on the active channel.
                var participantIBusy = Participants.Where(x => x.Ch.Equals(ChannelActive)).ToList();
                ButtonContentString = participantIBusy.Count <= 2 ? string.Join(", ", participantIBusy.Take(2).Select(GetName)) : CreateSubscriberString(participantIBusy.Count);
            }
            else if (newState.IsUBusy || newState.IsAllBusy || newState.IsURing)
            {
                // Outbound ring or busy counts only participants whose mic is on.
                var participantsHaveMicOn = Participants.Where(x => x.Mic.Equals(MicOn)).ToList();
                ButtonContentString = participantsHaveMicOn.Count <= 2 ? string.Join(", ", participantsHaveMicOn.Select(GetName)) : CreateSubscriberString(participantsHaveMicOn.Count);
            }
        }

        /// <summary>
        /// Pluralises by count: 1 gives "1 Subscriber", 0 or 5 give "0 Subscribers" or "5
        /// Subscribers".
        /// </summary>
        private string CreateSubscriberString(int count)
        {
            return $"{count} Subscriber{(count == 1 ? string.Empty : "s")}";
        }

        /// <summary>
        /// A gateway session is named by its Cname, or "SIP Intercom" when that is empty, but only
        /// outside Idle; an idle gateway yields an empty string. Any other session yields its
        /// Uname, or an empty string when that is null.
        /// </summary>
        protected override string GetName(Session session)
        {
            if (session.Fname.Equals(Gateway))
            {
                if (!State.IsIdle)
                {
                    if (!string.IsNullOrEmpty(session?.Cname))
                    {
                        return session.Cname;
                    }
                    return "SIP Intercom";
                }
            }
            else if (session?.Uname != null)
            {
                return session.Uname;
            }
            return "";
        }

        /// <summary>
        /// Compares the current and previous far-end mic users regardless of order. Example: [a,b]
        /// against [b,a] gives false; [a] against [a,b] gives true on count; [a,a] against [a,b]
        /// gives true on the sorted sequence.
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

            var previousFarEndMicUsers = PreviousFarEndMicUsers.Select(t => t).OrderBy(t => t);
            var activeUsers = FarEndMicUsers.Select(t => t).OrderBy(t => t);
            if (!activeUsers.SequenceEqual(previousFarEndMicUsers))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prefers the directory name from BtnInfo and falls back to the session's first name plus
        /// Uname. The mic counts as on when the session reports "on", and the user counts as muted
        /// when their Unamef is in the global mute list.
        /// </summary>
        protected override ButtonUser GetButtonUser(Session session, BtnInfo info)
        {
            var isMuted = GlobalMicMuteUsers.Contains(session.Unamef);

            return new ButtonUser(info != null ? info.FirstName + " " + info.LastName : session.FirstName + " " + session.Uname,
                                      session.Mic == "on",
                                      _warningToneService.IsIntercomSessionWarningToneActivated(session, State),
                                      false,
                                      info?.DoNotDisturb ?? false,
                                      isMuted);
        }
        /// <summary>
        /// The dialog receives a settings object built from this view model, together with the
        /// CloudHub and log services.
        /// </summary>
        public override void ShowAdvancedSettings()
        {
            var settings = new IntercomSettings(this, CloudHubService, _logService);
            _logService.Kpi("Intercom Advanced Settings used");
            _dialogService.ShowDialog(nameof(AdvancedSettings), "settings", settings);
        }

        /// <summary>
        /// Settings of any other type are ignored. The receive-call mode is applied through its
        /// setter, which already pushes to CloudHub on change, and the final UpdateButton also
        /// sends the float, popup, priority and latching values.
        /// </summary>
        public override void ApplySettings(Settings settings)
        {
            if (settings is not IntercomSettings st)
            {
                return;
            }
            // The label is updated and announced only when it is not blank and actually changed.
            if (!string.IsNullOrWhiteSpace(st.Label) && st.Label != ButtonLabel)
            {
                ButtonLabel = st.Label;
                Button.ButtonLabel = ButtonLabel;
                ButtonLabelChanged();
            }
            AllowFloat = st.Float;
            ReceiveCallState = st.ReceiveCallState;
            AllowPopupNotification = st.PopUp;
            Priority = st.Priority;
            IsLatching = st.IsLatching;

            CloudHubService.UpdateButton(this);
        }

        /// <summary>
        /// Volume comes from stored settings, and a volume of zero marks the ringtone as silenced
        /// for later URing calls. With initGateway false the button is marked initialized without
        /// subscribing to the gateway.
        /// </summary>
        public override void InitializeGateway(bool icmMute, bool privacy, bool enableAudioHistory, bool initGateway = true)
        {
            Volume = GetVolumeFromSettings();
            RingtoneSilenced = Volume == 0;
            if (initGateway)
            {
                GatewayService.SubscribeToIntercom(Button.C9RefNum, Volume, icmMute, privacy, enableAudioHistory, InitiallyRecorded);
            }
            GatewayInitialized = true;
        }

        /// <summary>
        /// Handles one socket update and returns the state-machine result, invalid or not. An
        /// invalid result recovers and returns early. A valid one sets State and ClickHandlerMode
        /// and then runs each side effect below in order, each keyed on the previousState captured
        /// before the change.
        /// </summary>
        protected virtual StateChange TransitionState(bool meActive,
            bool myMicOn,
            int farEndCount,
            bool farEndActive,
            bool farMicOn,
            SocketObject socketObject,
            bool activeUserChange,
            List<Session> farEndUsers)
        {
            // The preconditions are the current state, the local mic and channel flags,
            // peer-to-peer, whether any far end exists, and the far end's channel and mic flags.
            var statePreConditions = new StatePreconditions(State, myMicOn, meActive, IsP2P, farEndCount > 0, farEndActive, farMicOn);
            var stateChange = IntercomStateMachine.GetState(statePreConditions);

            _logService.Info(socketObject.SocketObjectRecorder?.GenerateMessage(new
            {
                PreConditions = statePreConditions,
                State = stateChange
            }, RecordedWhen.StateMachineResult), Loggers.Es);

            // Captured before any assignment to State; every edge test below compares it with the
            // new State.
            var previousState = State;

            if (stateChange.State.IsInvalid)
            {
                _logService.Error($"Invalid intercom transition detected, c9Ref: {C9RefNum}, {State} with parameters: myCh:{meActive}, myMic:{myMicOn}, others:{farEndCount}, othCh:{farEndActive}, othMic:{farMicOn}" +
                    Environment.NewLine + "Auto recovery process starts");

                // Recovery falls back to Offline when no far-end sessions remain and to Idle
                // otherwise, without consulting the state machine.
                State = farEndCount == 0 ? IntercomState.Offline : IntercomState.Idle;

                // A forced disconnect is needed only when this client still holds the channel or
                // the mic. If the strategy finds no connection of this ref to release, the gateway
                // channel is dropped directly.
                if (meActive || myMicOn)
                {
                    ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(new IntercomConnectionRequest(InvokeSource.Auto, this, IntercomInvokeMode.Disconnect)
                    {
                        ExecuteResult = (result) =>
                        {
                            if (result.ToRelease
                                .FirstOrDefault(r => r.Id == C9RefNum) == null)
                            {
                                GatewayService.DisconnectFromChannel(C9RefNum, true);

                                _logService.Error($"{"No existing intercom connection detected for invalid transition of "}{C9RefNum}, force releasing ch and mic");
                            }
                            else
                            {
                                _logService.Error($"{"Existing intercom connection detected for invalid transition of "}{C9RefNum}");
                            }
                        }
                    });

                    IntercomComplianceRequest complianceRequest = GetComplianceRequest(C9RefNum, Button.VcId.ToString(),
                                                                                                Button.VcInstId.ToString(),
                                                                                                UserInfo.SessionId,
                                                                                                _assemblyService.GetArVersion(),
                                                                                                UserPreferenceCacheService.Codec.OpusVad,
                                                                                                InitiallyRecorded,
                                                                                                UserInfo.UserName,
                                                                                                ButtonLabel,
                                                                                                LastReceivedSo,
                                                                                                socketObject,
                                                                                                previousState,
                                                                                                State,
                                                                                                ComplianceRequestReason.ManualEject);
                    // The recovery is reported to compliance as a ManualEject, with the previous
                    // state and the recovered state.
                    ComplianceService.Process(complianceRequest);
                }

                // Returning here skips the button update, ringing, presence, history and the
                // second compliance request.
                return stateChange;
            }

            State = stateChange.State;
            ClickHandlerMode = stateChange.ClickHandlerMode.Equals(ClickHandlerMode.Inherit) ? ClickHandlerMode : stateChange.ClickHandlerMode;

            // Intercom mute tracking applies only to non-Volume buttons that are not excluded. In
            // UBusy it lists the other users with global mic mute, and any one of them sets
            // IsIntercomMute; every other state clears both.
            if (IntercomType != IntercomType.Volume && !IsIntercomMuteExcluded)
            {
                if (State.IsUBusy)
                {
                    GlobalMicMuteUsers = socketObject.GlobalMicMuteUsers.Where(x => x != UserInfo.UserName).ToList();
                    IsIntercomMute = GlobalMicMuteUsers.Count >= 1;
                    if (IsIntercomMute)
                    {
                        _logService.Info($"Intercom muted. IntercomMute enabled users: {string.Join(", ", GlobalMicMuteUsers)}");
                    }
                }
                else
                {
                    GlobalMicMuteUsers.Clear();
                    IsIntercomMute = false;
                }
            }

            // When a call ends in Offline or Idle while the channel is muted, it is unmuted so the
            // next call does not start muted.
            if (State.IsOffline
                || State.IsIdle)
            {
                if (!previousState.IsOffline
                    && !previousState.IsIdle && IsMuted && AllowMute)
                {
                    GatewayService.MuteChannel(C9RefNum, false);
                }
            }

            ButtonBoardService.UpdateButton(C9RefNum, State, previousState, ButtonLabel, Volume, AudioDeviceType, Priority, isPrivate: false, isIcmMute: IsIntercomMute);

            // The inbound ring starts only when a call begins from Offline or Idle, and each ring
            // stops as soon as its state is left, whatever the new state is.
            if (previousState.IsOffline || previousState.IsIdle)
            {
                if (State.IsIRing)
                {
                    IntercomService.IntercomCallIRing(C9RefNum, AudioDeviceType);
                }
            }

            if (previousState.IsIRing && !State.IsIRing)
            {
                IntercomService.IntercomStopIRing(C9RefNum);
            }

            if (previousState.IsURing && !State.IsURing)
            {
                IntercomService.IntercomStopURing(C9RefNum);
            }

            // Closes the incoming-call toast whenever an active call returns to Idle or Offline.
            if (!previousState.IsOffline && !previousState.IsIdle)
            {
                if (State.IsIdle || State.IsOffline)
                {
                    EventAggregator.GetEvent<IncomingCallCloseToast>()?.Publish(new IncomingCallCloseToastInfo(C9RefNum));
                }
            }

            // Presence is rebuilt on the UI dispatcher because it changes bound collections. State
            // is read when the callback runs, not when it is queued.
            DispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                SetPresence(State, socketObject);
            });
            
            // Incoming outbound ring from Offline or Idle. The auto action is used only when the
            // mode is automatic and the service is neither in do-not-disturb nor in editing mode;
            // otherwise the button just rings.
            if (previousState.IsIdle || previousState.IsOffline)
            {
                if (State.IsURing)
                {
                    var action = GetAutoAction();
                    var autoActionDevice = GetAutoActionDevice();
                    UpdateTargetDevice();

                    if (action.IsAutoAction() && !IntercomService.IsDnd && !IntercomService.IsEditingMode)
                    {
                        // Only an auto answer is published as an alert the user need not act on.
                        AlertIncomingCall(AllowPopupNotification, action == ReceiveCallMode.AutoAnswer);

                        ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(new IntercomConnectionRequest(InvokeSource.Auto, this, action.ToIntercomInvokeMode(), autoActionDevice)
                        {
                            ExecuteResult = (r) =>
                            {
                                // The strategy result is handled on the gateway queue. If it
                                // returns a connection, the call connects on the chosen device and
                                // records the auto-answer and its start time; otherwise the button
                                // rings, provided it is still in URing.
                                GatewayService.RunOnGatewayQueue(eventGateway =>
                                {
                                    if (r.ToConnect != null)
                                    {
                                        AudioDeviceType = r.ToConnect.Device;
                                        eventGateway.ConnectToChannelOnHandset(Button.C9RefNum,
                                            r.ToConnect.InvokeMode == IntercomMode.TalkListen,
                                            r.ToConnect.Device);

                                        AutoAnswerInvoked = true;
                                        CallDurationStartTime = DateTime.Now;
                                    }
                                    else if (State.IsURing)
                                    {
                                        IntercomService.IntercomCallURing(C9RefNum, Priority, RingtoneSilenced);
                                    }
                                });
                            }
                        });
                    }
                    else // push the U Ring button.
                    {
                        AlertIncomingCall(AllowPopupNotification, false);
                        IntercomService.IntercomCallURing(C9RefNum, Priority, RingtoneSilenced);
                    }
                }
            }

            // A state-machine auto drop disconnects this button through the connection strategy
            // and stops its notification sound.
            if (stateChange.AutoDrop)
            {
                ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(new IntercomConnectionRequest(InvokeSource.Auto, this, IntercomInvokeMode.Disconnect));

                _soundPlayer.StopNotification(C9RefNum);
            }

            // Runs on every valid transition with both flags false.
            TryPlayConfirmationTone(C9RefNum, false, false);
            
            // With AutoAnswer the call is answered automatically, so the incoming-call toast is left
            // for that path. Every other mode closes it on AllBusy.
            if (stateChange.State.IsAllBusy && GetAutoAction() != ReceiveCallMode.AutoAnswer)
            {
                EventAggregator.GetEvent<IncomingCallCloseToast>()?.Publish(new IncomingCallCloseToastInfo(C9RefNum));
            }

            // DeviceInUse changes only when crossing between the busy group (IBusy, UBusy,
            // AllBusy) and the rest. Moving from IBusy to UBusy leaves it set, and leaving the
            // group also refreshes the target device.
            if (!previousState.IsIBusy && !previousState.IsUBusy && !previousState.IsAllBusy)
            {
                if (State.IsIBusy || State.IsUBusy || State.IsAllBusy)
                {
                    DeviceInUse = true;
                }
            }

            if (previousState.IsIBusy || previousState.IsUBusy || previousState.IsAllBusy)
            {
                if (!State.IsIBusy && !State.IsUBusy && !State.IsAllBusy)
                {
                    DeviceInUse = false;
                    UpdateTargetDevice();
                }
            }

            // Every valid transition is sent to compliance with the last and current socket
            // objects and both states.
            IntercomComplianceRequest cr = GetComplianceRequest(C9RefNum, Button.VcId.ToString(), 
                                                                          Button.VcInstId.ToString(), 
                                                                          UserInfo.SessionId, 
                                                                          _assemblyService.GetArVersion(), 
                                                                          UserPreferenceCacheService.Codec.OpusVad, 
                                                                          InitiallyRecorded,
                                                                          UserInfo.UserName,
                                                                          ButtonLabel,
                                                                          LastReceivedSo,
                                                                          socketObject,
                                                                          previousState,
                                                                          State, 
                                                                          ComplianceRequestReason.ManualEject);
            ComplianceService.Process(cr);
            
            // The subscriber list is computed from this update and passed to the call-history
            // entry.
            IList<string> bt = GetCurrentSubscribers(socketObject);
            
            UpdateIntercomHistory(previousState, bt, stateChange, farEndUsers);

            return stateChange;
        }

        /// <summary>
        /// Acts only on files whose name starts with "iCM", recorded on this button's device, while
        /// the button is busy. Example: "iCM_x.wav" yields a transcription keyed "iCM_x" that lists
        /// the current end users, followed by a RecordingFileRotate compliance request with the
        /// full file name.
        /// </summary>
        public override void OnWaveFileExpired(object sender, WaveFileExpiredArgs args)
        {
            if (!args.FileName.StartsWith("iCM"))
            {
                return;
            }

            if (AudioDeviceType != args.AudioDeviceTarget)
            {
                return;
            }

            if (!IsBusy) return;

            TranscriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel,
                    Path.GetFileNameWithoutExtension(args.FileName),
                    EndUsers.Select(x => x.Name).ToList(),
                    CallType.Intercom);

            var cr = GetComplianceRequest(C9RefNum, Button.VcId.ToString(), Button.VcInstId.ToString(), UserInfo.SessionId, 
                _assemblyService.GetArVersion(), UserPreferenceCacheService.Codec.OpusVad, InitiallyRecorded, UserInfo.UserName,
                ButtonLabel, LastReceivedSo.UpdateRecorderReason(RecorderReason.WaveFileExpired), State, args.FileName,
                 false, ComplianceRequestReason.RecordingFileRotate);
            ComplianceService.Process(cr);
        }

        /// <summary>
        /// Sends a logoff compliance request whatever the current state is, with the last socket
        /// object marked with the Logoff recorder reason.
        /// </summary>
        public void OnLogOff()
        {
            var cr = GetComplianceRequest(C9RefNum, Button.VcId.ToString(), Button.VcInstId.ToString(), UserInfo.SessionId,
                _assemblyService.GetArVersion(), UserPreferenceCacheService.Codec.OpusVad, InitiallyRecorded, UserInfo.UserName,
                ButtonLabel, LastReceivedSo.UpdateRecorderReason(RecorderReason.Logoff), State, ComplianceRequestReason.Other);
            ComplianceService.Process(cr);
        }

        /// <summary>
        /// Only Offline or Idle to IRing counts as a new call. The history action is HsStart when
        /// leaving Offline or Idle, HsEnd when returning to either, and HsUpdate otherwise.
        /// Example: Idle to URing gives HsStart with isNewCall false; IBusy to UBusy gives
        /// HsUpdate.
        /// </summary>
        protected virtual void UpdateIntercomHistory(IntercomState oldState, IList<string> subscribers,
            StateChange transition, List<Session> farEndUsers)
        {
            var isNewCall = (oldState.IsOffline || oldState.IsIdle) &&
                            transition.State.IsIRing;

            var transitions = new[] {
                (oldState.IsOffline || oldState.IsIdle) && !transition.State.IsIdle && !transition.State.IsOffline
                    ? TransitionAction.HsStart
                    : !oldState.IsOffline && !oldState.IsIdle && (transition.State.IsIdle || transition.State.IsOffline)
                        ? TransitionAction.HsEnd
                        : TransitionAction.HsUpdate };
            CallHistoryService.UpdateIntercomHistory(C9RefNum, CallHistoryLabel, oldState, State,
                isNewCall, subscribers, FarEndMicUsers,
                transitions, IntercomType,
                farEndUsers.Select(p => p.Unamef).ToList(), string.Empty);
        }

        /// <summary>
        /// Null lets the connection strategy choose the auto-answer device; subclasses can return a
        /// specific device.
        /// </summary>
        protected virtual AudioDeviceTarget? GetAutoActionDevice()
        {
            return null;
        }

        /// <summary>
        /// Logs where the context menu was opened; favorites take precedence over the call well. It
        /// then fetches button information and, if data comes back, rebuilds ButtonUsers on the
        /// dispatcher in last-name order. Only users with a matching participant are listed,
        /// followed by one entry for a gateway participant.
        /// </summary>
        protected override void OnMouseRight(bool callWell = false, bool dotsContextMenu = false)
        {
            if (PaginationFloatManager.IsOnFavorites(this))
            {
                _logService.Kpi("Intercom Right Click Favorite used");
            }
            else if (callWell)
            {
                if (dotsContextMenu)
                {
                    _logService.Kpi("The three dots on Call Well were used to open context menu for Intercom.");
                }
                else
                {
                    _logService.Kpi("Intercom Right Click Call Well used");
                }
            }
            else
            {
                if (dotsContextMenu)
                {
                    _logService.Kpi("The three dots on the Intercom button were used to open context menu.");
                }
                else
                {
                    _logService.Kpi("Intercom Right Click Button used");
                }
            }
            InvitationService.GetButtonInformationAsync(C9RefNum).ContinueWith((task) =>
            {
                if (task.IsCompleted && task.Result.IsSuccessStatusCode && task.Result.Data.Any())
                {
                    DispatcherProvider.Dispatcher.BeginInvoke(() =>
                    {
                        ButtonUsers.Clear();
                        foreach (var btnInfo in task.Result.Data.OrderBy(p => p.LastName))
                        {
                            if (Participants.FirstOrDefault(p => p.Unamef == btnInfo.Username) is { } session)
                            {
                                ButtonUsers.Add(GetButtonUser(session, btnInfo));
                            }
                        }

                        if (Participants.FirstOrDefault(x => x.Fname.Equals(Gateway)) != null)
                        {
                            var gateway = Participants.First(x => x.Fname.Equals(Gateway));
                            ButtonUsers.Add(new ButtonUser(string.IsNullOrEmpty(gateway.Cname) ? "SIP Intercom" : gateway.Cname, false, false, false, false, false));
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Latching presses invoke on key-down only. Enforced latching also sets ForceLatched on
        /// key-down. Otherwise the press is momentary: key-down invokes ReceiveOnly and returns
        /// true, key-up sends Released, and the pressed flag is tracked for every device except the
        /// mouse.
        /// </summary>
        public override bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isLatching)
            {
                if (isKeyDown)
                {
                    Invoke(IntercomInvokeMode.ReceiveOnly, InvokeSource.Hardware, audioDeviceTarget);
                }
            }
            else if (ButtonStore.IsLatchingEnforced(CallType.Intercom, isKeyDown, ForceLatched))
            {
                if (isKeyDown)
                {
                    ForceLatched = true;
                    Invoke(IntercomInvokeMode.ReceiveOnly, InvokeSource.Hardware, audioDeviceTarget);
                }
            }
            else
            {
                if (hardwareType != HardwareType.Mouse)
                {
                    IsPressedDown = isKeyDown;
                }
                if (isKeyDown)
                {
                    Invoke(IntercomInvokeMode.ReceiveOnly, InvokeSource.Hardware, audioDeviceTarget);
                    return true;
                }
                else
                {
                    Invoke(IntercomInvokeMode.Released, InvokeSource.Hardware, audioDeviceTarget);
                }
            }
            return false;
        }

        /// <summary>
        /// Presses are dropped while Offline, while the gateway reconnects or while click handling
        /// is disabled. Otherwise the work runs on the gateway queue, where the connection strategy
        /// decides what to do and its result either switches the device or connects.
        /// </summary>
        public override void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            if (invokeSource != InvokeSource.Hardware && IsPressedDown) //if invoked by other than HID devices, set IsPressedDown flag to false.
            {
                IsPressedDown = false;
            }

            _logService.Info("Button pressed");
            if (State.IsOffline
                || GatewayService.Reconnecting
                || ClickHandlerMode.IsDisabled)
            {
                _logService.Info($"Button press ignored state={State} ClickHandlerMode={ClickHandlerMode} GatewayReconnection={GatewayService.Reconnecting}");
                return;
            }

            GatewayService.RunOnGatewayQueue(eventGateWay =>
            {
                // A press while Idle with no pending delay starts a 1000 ms delay and sends its
                // connection request at once. The next press chains its request to run after that delay
                // and then clears the delay, so the following press goes straight to the else
                // branch.
                var pendingDelay = _delay;
                if (State.IsIdle && _delay == null)
                {
                    _delay = TaskFactory.Delay(new TimeSpan(0, 0, 0, 0, 1000));
                }
                if (pendingDelay != null)
                {
                    pendingDelay.ContinueWith(_ =>
                    {
                        ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(new IntercomConnectionRequest(invokeSource, this, invokeMode, audioDeviceTarget)
                        {
                            ExecuteResult = (r) =>
                            {
                                if (r.ToConnect != null)
                                {
                                    _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                    // A device switch changes the audio path of the existing
                                    // connection and sets DeviceToggling. It returns before
                                    // IntercomConnect, so the call start time is left unchanged.
                                    if (r.IsSwitchingDevice)
                                    {
                                        _logService.Info($"{"Calling GatewayService.SwitchDevice Device="}{r.ToConnect.Device}, C9RefNum={C9RefNum}");
                                        GatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
                                        DeviceToggling = true;
                                        return;
                                    }
                                    AudioDeviceType = r.ToConnect.Device; // for if a volume/full button needed to toggle to a different device
                                    GatewayService.IntercomConnect(Button, r.ToConnect.InvokeMode == IntercomMode.TalkListen, r.ToConnect.Device);
                                    CallDurationStartTime = DateTime.Now;
                                }
                            }
                        });
                    });
                    // The delay reference is cleared as soon as the request is chained, not when
                    // the delay ends, so the next press takes the immediate branch.
                    _delay = null;
                }
                else
                {
                    // No delay was pending when this press arrived, so its request is sent at
                    // once.
                    ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(new IntercomConnectionRequest(invokeSource, this, invokeMode, audioDeviceTarget)
                    {
                        ExecuteResult = (r) =>
                        {
                            if (r.ToConnect != null)
                            {
                                _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                if (r.IsSwitchingDevice)
                                {
                                    _logService.Info($"{"Calling GatewayService.SwitchDevice Device="}{r.ToConnect.Device}, C9RefNum={C9RefNum}");
                                    GatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
                                    DeviceToggling = true;
                                    return;
                                }
                                AudioDeviceType = r.ToConnect.Device; // for if a volume/full button needed to toggle to a different device
                                GatewayService.IntercomConnect(Button, r.ToConnect.InvokeMode == IntercomMode.TalkListen, r.ToConnect.Device);
                                CallDurationStartTime = DateTime.Now;
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// After the base handling, the warning tone is recomputed from the ringing or all-busy
        /// state, whether volume is above zero, the device, and the channel-active participants
        /// other than the gateway and this user.
        /// </summary>
        protected override void VolumeChanged(int oldVolume, int newVolume)
        {
            base.VolumeChanged(oldVolume, newVolume);

            var validSessions = Participants.ToList();
            IsWarningToneActivated = _warningToneService.UpdateSession(C9RefNum, State.IsIRing || State.IsAllBusy, Volume > 0, AudioDeviceType,
                    validSessions.ExcludeGateway().ExcludeUser(UserInfo.UserName).ChannelActiveSessions().ToList(), InitiallyRecorded);
        }

        /// <summary>
        /// Uses a non-hardware source, so Invoke clears any held pressed flag before handling the
        /// press.
        /// </summary>
        public void SymphonyInvoke(IntercomInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget = null)
        {
            Invoke(invokeMode, InvokeSource.Symphony, audioDeviceTarget);
        }

        public ICommand TouchInvokeCommand { get; }

        /// <summary>
        /// A compliance request with the Unsubscribe recorder reason is sent only if the button is
        /// in a busy state when it is deleted.
        /// </summary>
        public override void TerminateComplianceOnButtonDeletion()
        {
            if (State.IsIBusy || State.IsUBusy || State.IsAllBusy)
            {
                var cr = GetComplianceRequest(C9RefNum, Button.VcId.ToString(), Button.VcInstId.ToString(), UserInfo.SessionId,
                _assemblyService.GetArVersion(), UserPreferenceCacheService.Codec.OpusVad, InitiallyRecorded, UserInfo.UserName,
                ButtonLabel, LastReceivedSo.UpdateRecorderReason(RecorderReason.Unsubscribe), State, ComplianceRequestReason.ButtonDeletion);
                ComplianceService.Process(cr);
            }
        }

        /// <summary>
        /// Overload for state transitions: it carries both socket objects and both states, and it
        /// is the only overload that also passes the audio device manager.
        /// </summary>
        public virtual IntercomComplianceRequest GetComplianceRequest(string c9ReferenceNumber,
                                                                      string vcId,
                                                                      string vcInstId,
                                                                      string usId,
                                                                      string version,
                                                                      bool opusVad,
                                                                      bool isRecorded,
                                                                      string userName,
                                                                      string buttonLabel,
                                                                      SocketObject previousSocketObject,
                                                                      SocketObject currentSocketObject,
                                                                      IntercomState previousState,
                                                                      IntercomState currentState,
                                                                      ComplianceRequestReason requestReason)
        {
            return new IntercomComplianceRequest(c9ReferenceNumber,
                vcId,
                vcInstId,
                usId,
                version,
                opusVad,
                isRecorded,
                userName,
                buttonLabel,
                previousSocketObject,
                currentSocketObject,
                previousState,
                currentState,
                requestReason,
                GatewayService,
                _logService,
                RefreshLoginService,
                CallComplianceListener,
                AudioDeviceManager);
        }

        /// <summary>
        /// Overload for recording rotation: a single socket object and state, plus the rotated file
        /// name and whether the recording is channelized.
        /// </summary>
        public virtual IntercomComplianceRequest GetComplianceRequest(string c9ReferenceNumber,
                                                                      string vcId,
                                                                      string vcInstId,
                                                                      string usId,
                                                                      string version,
                                                                      bool opusVad,
                                                                      bool isRecorded,
                                                                      string userName,
                                                                      string buttonLabel,
                                                                      SocketObject lastSocketObject,
                                                                      IntercomState state,
                                                                      string recordingFileName,
                                                                      bool isChannelized,
                                                                      ComplianceRequestReason requestReason)
        {
            return new IntercomComplianceRequest(c9ReferenceNumber,
                vcId,
                vcInstId,
                usId,
                version,
                opusVad,
                isRecorded,
                userName,
                buttonLabel,
                lastSocketObject,
                state,
                recordingFileName,
                isChannelized,
                requestReason,
                GatewayService,
                _logService,
                RefreshLoginService,
                CallComplianceListener);
        }

        /// <summary>
        /// Overload for one-off events such as logoff or button deletion: a single socket object
        /// and state, with no file name.
        /// </summary>
        public virtual IntercomComplianceRequest GetComplianceRequest(string c9ReferenceNumber,
                                                                      string vcId,
                                                                      string vcInstId,
                                                                      string usId,
                                                                      string version,
                                                                      bool opusVad,
                                                                      bool isRecorded,
                                                                      string userName,
                                                                      string buttonLabel,
                                                                      SocketObject lastSocketObject,
                                                                      IntercomState state,
                                                                      ComplianceRequestReason requestReason)
        {
            return new IntercomComplianceRequest(c9ReferenceNumber,
                vcId,
                vcInstId,
                usId,
                version,
                opusVad,
                isRecorded,
                userName,
                buttonLabel,
                lastSocketObject,
                state,
                requestReason,
                GatewayService,
                _logService,
                RefreshLoginService,
                CallComplianceListener);
        }
    }
}
