/*
 * Drives a dial-board button for an ad hoc group intercom. It tracks the call's members, connects
 * and subscribes the button through the gateway, and removes the button when the call ends.
 * Gateway work goes through RunOnGatewayQueue and a connection-strategy request, whose
 * ExecuteResult callback picks the device and mic mode; changes to the member list run on the UI
 * dispatcher. Each state update passes through TransitionState, which refreshes members, cancels a
 * pending self-destruct once the call is live, raises alerts and disposes the button when the call
 * drops. Disposal stops ringing, unsubscribes, closes the recents entry and removes the button
 * from the store, the board and the cloud hub.
 */
using DrameNix.Common.Components.ActivityRecord;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using C9CallTypes.Intercom.Contracts.Services;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DynamicIntercom;
using NuGet;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.DialPadState.CloudHub;
using C9CloudHub.Contracts.Services;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using Prism.Events;
using Prism.Services.Dialogs;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.DialPadState.UIClickMode;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.Compliance;
using C9CallTypes.Intercom.Connection;
using DrameNix.Common.Compliance;
using C9CallTypes.Intercom.Contracts.Connection;
using DrameNix.Common.Extensions;
using IIntercomActivityRecordService = C9CallTypes.Intercom.Contracts.ActivityRecord.IIntercomActivityRecordService;

namespace QuabeVia.Components.DialBoard.Button
{
    /// <summary>
    /// Group variant of the intercom button. Its members include the local user, and the far-end
    /// sessions reported on each state change keep the member list in step with the call.
    /// </summary>
    public class DynamicGroupIntercomViewModel : IntercomViewModel, IDynamicIntercom, IDynamicGroupIntercomViewModel, IDisposable
    {
        /// <summary>
        /// Set by Dispose(bool). Once it is set, TransitionState returns null and later Dispose
        /// calls do nothing.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Set by DoOutgoingActions when an outgoing call reaches IRing, AllBusy or IBusy. When
        /// Dispose runs on an outgoing call while this is still false, the error tone and an
        /// offline notification are played.
        /// </summary>
        private bool _callEstablished;
        private readonly IGatewayService _gatewayService;
        private readonly IIntercomService _intercomService;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IDynamicIntercomRecentsService _dynamicIntercomRecentsService;
        private readonly IIntercomActivityRecordService _intercomActivityRecordService;
        /// <summary>
        /// Delay in seconds that BeginSelfDestruct waits before disposing the button if no live
        /// state has cancelled it. It is also exposed through the explicit interface member below.
        /// </summary>
        public const int ConnectionTimeOutInSeconds = 6;
        int IDynamicGroupIntercomViewModel.ConnectionTimeOutInSeconds => ConnectionTimeOutInSeconds;
        /// <summary>
        /// Token source for the current self-destruct countdown. TransitionState cancels it when a
        /// non-offline state arrives, and BeginSelfDestruct replaces it on each call.
        /// </summary>
        private CancellationTokenSource _adhocDestructionTokenSource;
        private ObservableCollection<DynamicGroupCallMember> _members;

        /// <summary>
        /// Raised whenever Members gains or loses items, and whenever any member raises
        /// PropertyChanged, so listeners can redraw the member list from one event.
        /// </summary>
        public event Action MembersCollectionUpdated;

        public DynamicGroupIntercomViewModel(ILogService logService, IEventAggregator eventAggregator, IRefreshLoginService refreshLoginService, IGatewayService gatewayService, IAudioControl audioControl, IButtonBoardService buttonBoardService, IApplicationSettingsCacheService applicationSettingsCacheService, IUserPreferenceCacheService userPreferenceCacheService, ISoundPlayer soundPlayer, IAssemblyService assemblyService, IAudioDeviceManager audioDeviceManager, IButtonStore buttonStore, ITaskFactory taskFactory, ICallHistoryService callHistoryService, IWaveFileExpirationManager waveFileExpiringTimer, ITranscriptionService transcriptionService, IDispatcherProvider dispatcherProvider, IIntercomActivityRecordService intercomActivityRecordService, IIntercomService intercomService, IInvitationService invitationService, DrameNix.Common.Services.IDialogService dialogServicePrism, IProtobufService protobufService, INotificationService notificationService, IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService, ICloudHubService cloudHubService, IPaginationLayoutEditService paginationLayoutEditService, IPaginationFloatManager paginationFloatManager, IRestCallService restCallService, IDynamicIntercomUserService dynamicIntercomUserService, IDynamicIntercomService dynamicIntercomService, IWarningToneService warningToneService, IDynamicIntercomRecentsService dynamicIntercomRecentsService, IUIClickModeService uiClickModeService, ICallComplianceListener callComplianceListener, IComplianceService<IntercomComplianceRequest, IntercomState> intercomComplianceService) : base(logService, eventAggregator, refreshLoginService, gatewayService, audioControl, buttonBoardService, applicationSettingsCacheService, userPreferenceCacheService, soundPlayer, assemblyService, audioDeviceManager, buttonStore, taskFactory, callHistoryService, waveFileExpiringTimer, transcriptionService, dispatcherProvider, intercomService, invitationService, dialogServicePrism, protobufService, notificationService, buttonBoardPreferenceCacheService, cloudHubService, paginationFloatManager, warningToneService, uiClickModeService, callComplianceListener, intercomComplianceService)
        {
            _gatewayService = gatewayService;
            _intercomService = intercomService;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _dynamicIntercomService = dynamicIntercomService;
            _dynamicIntercomRecentsService = dynamicIntercomRecentsService;
            _intercomActivityRecordService = intercomActivityRecordService;
            // A null argument makes a receive-only invoke. Any other argument makes a
            // conjugate-device invoke, with the argument passed on as AudioDeviceTarget? (null
            // when it is of another type).
            InvokeAction = o => Invoke(o!=null ? IntercomInvokeMode.ConjugateDevice : IntercomInvokeMode.ReceiveOnly, InvokeSource.Ui, o as AudioDeviceTarget?);
            Members = new ObservableCollection<DynamicGroupCallMember>();
            // The handler keeps PropertyChanged subscriptions in step with membership, so removed
            // members stop raising MembersCollectionUpdated and added ones start.
            Members.CollectionChanged += (sender, e) =>
            {
                if (e.OldItems != null)
                {
                    UnRegisterPropertyChanged(e.OldItems);
                }

                if (e.NewItems != null)
                {
                    RegisterPropertyChanged(e.NewItems);
                }

                MembersCollectionUpdated?.Invoke();
            };
        }

        /// <summary>
        /// Each item is cast to INotifyPropertyChanged in the foreach, so an item that does not
        /// implement it throws InvalidCastException. Null entries are skipped.
        /// </summary>
        private void RegisterPropertyChanged(IList members)
        {
            foreach (INotifyPropertyChanged member in members)
            {
                if (member != null)
                {
                    member.PropertyChanged += MemberPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Mirror of RegisterPropertyChanged: it detaches the same handler from outgoing items so
        /// removed members no longer raise MembersCollectionUpdated.
        /// </summary>
        private void UnRegisterPropertyChanged(IList members)
        {
            foreach (INotifyPropertyChanged member in members)
            {
                if (member != null)
                {
                    member.PropertyChanged -= MemberPropertyChanged;
                }
            }
        }

        private void MemberPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MembersCollectionUpdated?.Invoke();
        }

        /// <summary>
        /// Subscribes this one button on the gateway with an empty dial number. The mute setting
        /// comes from the user's intercom mute preference. channelActive and micOn say whether
        /// audio is live and whether the local mic is open. device is the numeric audio device,
        /// with 0 passed when nothing is connected. GatewayInitialized is set only after the
        /// subscribe call returns.
        /// </summary>
        private void SubscribeToButton(bool enableAudioHistory, bool channelActive, bool micOn, int device)
        {
            var muteToUse = UserPreferenceCacheService.General.IntercomMute;
            GatewayService.SubscribeMultipleAdhocIntercoms(new List<SubscribeItem>
            {
                new SubscribeItem
                {
                    C9Ref = C9RefNum,
                    ButtonGroupId = Button.GroupId,
                    EnableAudioHistory = enableAudioHistory,
                    Volume = Volume,
                    DialNum = ""
                }
            }, muteToUse, channelActive, micOn, device, InitiallyRecorded);
            GatewayInitialized = true;
        }

        public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudioHistory, bool initGateway=true)
        {
            // The volume is refreshed even when initGateway is false; in that case nothing else
            // happens.
            Volume = GetVolumeFromSettings();
            if (!initGateway) return;
            #region From CLient
            // Outgoing calls always ask the connection strategy for auto-answer, which opens the
            // mic. The current device is offered as a preference only when it is not None.
            if (IsOutgoing)
            {
                GatewayService.RunOnGatewayQueue(delegate (IEventGateway eventGateWay)
                {
                    ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(new IntercomConnectionRequest(InvokeSource.Ui, this, IntercomInvokeMode.IntercomAutoAnswer, AudioDeviceTarget.None != AudioDeviceType ? AudioDeviceType : (AudioDeviceTarget?)null)
                    {
                        ExecuteResult = r =>
                        {
                            // A null ToConnect means the strategy found nothing to connect, and
                            // the outgoing path then subscribes nothing at all.
                            if (r.ToConnect != null)
                            {
                                _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                AudioDeviceType = r.ToConnect.Device;
                                // The outgoing subscribe opens both the channel and the mic,
                                // whatever invoke mode came back.
                                SubscribeToButton(enableAudioHistory, true, true, (int)r.ToConnect.Device);
                                CallDurationStartTime = DateTime.Now;
                                _intercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                            }
                        }
                    });
                });
            }
            else
            {
                // For incoming calls, AutoAnswer asks for an open mic and any other non-Ring mode
                // asks for speaker only. With Do Not Disturb on, ReceiveCallState reads as Ring,
                // so the else branch below runs.
                var requireMic = ReceiveCallState == ReceiveCallMode.AutoAnswer;
                if (ReceiveCallState != ReceiveCallMode.Ring)
                {
                    GatewayService.RunOnGatewayQueue(eventGateWay =>
                    {
                        ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(new IntercomConnectionRequest(InvokeSource.Auto, this,
                            requireMic ? IntercomInvokeMode.IntercomAutoAnswer : IntercomInvokeMode.IntercomAutoSpeaker,
                            AudioDeviceTarget.None != AudioDeviceType ? AudioDeviceType : (AudioDeviceTarget?)null)
                        {
                            ExecuteResult = r =>
                            {
                                if (r.ToConnect != null)
                                {
                                    _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                    AudioDeviceType = r.ToConnect.Device;
                                    // The mic is opened only when the strategy returned
                                    // TalkListen; for example, a speaker-only result subscribes
                                    // with the channel active but the mic closed.
                                    SubscribeToButton(enableAudioHistory, true, r.ToConnect.InvokeMode == IntercomMode.TalkListen, (int)r.ToConnect.Device);
                                    AutoAnswerInvoked = true;
                                    CallDurationStartTime = DateTime.Now;
                                    _intercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                                }
                                else
                                {
                                    // When nothing could be connected, the button is still
                                    // subscribed with an inactive channel and a closed mic on
                                    // device 0.
                                    SubscribeToButton(enableAudioHistory, false, false, 0);
                                }

                            }
                        });
                    });
                }
                else
                {
                    // Ring mode connects no audio: the button is subscribed inactive so state
                    // updates can still arrive.
                    SubscribeToButton(enableAudioHistory, false, false, 0);
                }
            }
            #endregion
        }

        #region public properties
        /// <summary>
        /// Updated on every TransitionState: true exactly when one far-end session is reported.
        /// </summary>
        public override bool IsP2P { get; protected set; }
        protected override string CallHistoryLabel => "Dynamic Intercom";

        /// <summary>
        /// Free text sent with invitations and rejoin updates; set through InitializeUserInterface.
        /// </summary>
        public string Note { get; set; }

        public ObservableCollection<DynamicGroupCallMember> Members
        {
            get => _members;
            set => SetProperty(ref _members, value);
        }

        /// <summary>
        /// Snapshot of the other on-call members taken on right-click; see OnMouseRight.
        /// </summary>
        private IList<DynamicGroupCallMember> _rightClickSubscribers;
        public IList<DynamicGroupCallMember> RightClickSubscribers
        {
            get => _rightClickSubscribers;
            set => SetProperty(ref _rightClickSubscribers, value);
        }

        public override bool AllowFloat => true;
        public override bool AllowPopupNotification => true;

        /// <summary>
        /// Set from outside. It overrides the auto action and device chosen by GetAutoAction and
        /// GetAutoActionDevice.
        /// </summary>
        public RejoinDynamicGroupIntercomMode RejoinMode { get; set; }
        #endregion

        /// <summary>
        /// Left empty for this button type.
        /// </summary>
        public override void UpdateActivitiesOnFloat()
        {
        }

        /// <summary>
        /// Handles each state update from the base machine. Members are refreshed first, then the
        /// base transition runs, then the old and new states drive recents, alerts, the
        /// per-direction actions and disposal. Returns null once disposed.
        /// </summary>
        protected override StateChange TransitionState(bool meActive, bool myMicOn, int farEndCount, bool farEndActive, bool farMicOn, SocketObject socketObject, bool activeUserChange, List<Session> farEndUsers)
        {
            if (_disposed)
            {
                return null;
            }

            // Queued on the dispatcher, so the member list may not yet reflect farEndUsers when
            // the base transition below runs.
            IsP2P = farEndUsers.Count == 1;
            ManageMembers(farEndUsers);
            // The previous state is captured before the base transition overwrites it. It is
            // needed below to detect two offline states in a row.
            var oldState = State;
            var transition = base.TransitionState(meActive, myMicOn, farEndCount, farEndActive, farMicOn, socketObject, activeUserChange, farEndUsers);

            if (!transition.State.IsOffline)
            {
                // True only when a countdown exists and has not yet been cancelled, so the recents
                // entry is created at most once for each countdown.
                if (_adhocDestructionTokenSource?.IsCancellationRequested == false)
                {
                    DispatcherProvider.Dispatcher.BeginInvoke(new Action(() => _dynamicIntercomRecentsService.CreateRecentEntry(C9RefNum, Members.Where(x => x.UserName != UserInfo.UserName && x.IsOnCall()))));
                    // We will need to cancel when we drop off the call, cancelling after we create the recents entry will cause the dynamic intercom to hang around in recents and still allow re-joining
                    _adhocDestructionTokenSource.Cancel();
                }
            }

            // The state machine gives no actions: a call accepted without ringing goes from
            // Offline or Idle straight into a busy state.
            if ((oldState.IsOffline || oldState.IsIdle) && (State.IsIBusy || State.IsUBusy || State.IsAllBusy))
            {
                // The second argument is true when the receive mode is AutoAnswer.
                AlertIncomingCall(AllowPopupNotification, ReceiveCallState == ReceiveCallMode.AutoAnswer);
            }
            
            if (IsOutgoing)
            {
                DoOutgoingActions(transition, socketObject, oldState);
            }
            else
            {
                DoIncomingActions(transition, socketObject);
            }

            // Two offline states in a row on an outgoing call, while the local user is inactive or
            // muted, mean the call never came up, so the button is disposed.
            if (State.IsOffline && oldState.IsOffline)
            {
                if (!meActive || !myMicOn)
                {
                    if (IsOutgoing)
                    {
                        Dispose();
                    }
                }
            }

            // A call that was up and has gone offline is over, whatever the direction of the
            // call.
            if (!oldState.IsOffline && State.IsOffline)
            {
                Dispose();
            }

            // Runs on every transition, including those that dispose the button above, so the
            // rejoin status always sees the final state.
            _dynamicIntercomService.UpdateRejoinStatus(transition.State, AudioDeviceType, C9RefNum, Note);

            return transition;
        }

        /// <summary>
        /// The history entry lists only the other members whose status is Connected, passing full
        /// names and user names as two separate lists in the same order.
        /// </summary>
        protected override void UpdateIntercomHistory(IntercomState oldState, IList<string> subscribers, StateChange transition, List<Session> farEndUsers)
        {
            CallHistoryService.UpdateIntercomHistory(C9RefNum, CallHistoryLabel, oldState, State, IsOutgoing, subscribers, Members.Where(x => x.UserName != UserInfo.UserName && x.ConnectedStatus == DynamicIntercomConnectionStatus.Connected).Select(x => x.FullName).ToList(), HistoryActions(oldState, State), IntercomType, Members.Where(x => x.UserName != UserInfo.UserName && x.ConnectedStatus == DynamicIntercomConnectionStatus.Connected).Select(y => y.UserName).ToList(), Note);
        }
        
        /// <summary>
        /// Examples: Offline to IBusy gives HsStart, IBusy to Offline gives HsEnd, and IBusy to
        /// UBusy gives HsUpdate. Offline to Idle also gives HsUpdate, because the new state is
        /// Idle.
        /// </summary>
        private static TransitionAction[] HistoryActions(IntercomState oldState, IntercomState newState)
        {
            // As the base class does: start on leaving Offline or Idle, end on returning to either.
            return new[] { (oldState.IsOffline || oldState.IsIdle) && !newState.IsIdle && !newState.IsOffline
                ? TransitionAction.HsStart
                : !oldState.IsOffline && !oldState.IsIdle && (newState.IsIdle || newState.IsOffline)
                    ? TransitionAction.HsEnd
                    : TransitionAction.HsUpdate };
        }

        /// <summary>
        /// Merges far-end sessions into Members on the UI dispatcher. Users are matched by name,
        /// ignoring case, and the local user is left out of the matching. Example: with members me,
        /// A (on call) and B, and sessions A and C, nothing is removed, A gets refreshed status and
        /// mute, C is added as a new member, and the label becomes "Group Call".
        /// </summary>
        private void ManageMembers(ICollection<Session> endUsers)
        {
            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                var validMembers = Members.Where(x => !x.UserName.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase)).ToList();
                var unmatchedUsers = endUsers.Where(u => validMembers.All(m => !m.UserName.Equals(u.Unamef, StringComparison.InvariantCultureIgnoreCase))).ToList();
                // Only members that are on the call and absent from every session are removed. A
                // member not yet on the call, such as one still pending, stays in the list. This
                // query is lazy, but it reads the validMembers copy, so removing from Members does
                // not disturb it.
                var removedUsers = validMembers.Where(m => m.IsOnCall() && endUsers.All(u => !u.Unamef.Equals(m.UserName, StringComparison.InvariantCultureIgnoreCase)));
                Members.RemoveAll(x => removedUsers.Any(r => x.UserName == r.UserName));
                var updatedMembersForRecents = new List<IDynamicIntercomUserStatus>();

                foreach (var member in Members)
                {
                    var user = endUsers.FirstOrDefault(u => u.Unamef.Equals(member.UserName, StringComparison.InvariantCultureIgnoreCase));
                    if (user != null)
                    {
                        var wasOnCall = member.IsOnCall();
                        // An active channel means Connected; a session whose channel is not active
                        // counts as Connecting.
                        member.ConnectedStatus = user.IsChannelActive() ? DynamicIntercomConnectionStatus.Connected : DynamicIntercomConnectionStatus.Connecting;
                        member.IsIcmMuteEnabled = GlobalMicMuteUsers.Contains(member.UserName);
                        // Only members whose on-call state flipped in this update are reported to
                        // recents.
                        if (wasOnCall != member.IsOnCall())
                        {
                            updatedMembersForRecents.Add(member);
                        }
                    }
                }

                // MapSessionsToMembers also adds the new members to Members; it is not a pure
                // mapping.
                updatedMembersForRecents.AddRange(MapSessionsToMembers(unmatchedUsers));
                if (updatedMembersForRecents.Any())
                {
                    _dynamicIntercomRecentsService.AddRecentUsers(C9RefNum, updatedMembersForRecents);
                }
                var otherMembers = Members.Where(x => !x.UserName.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase)).ToList();
                // The label shows the single other member's full name. With zero or two or more
                // other members it shows "Group Call".
                ButtonLabel = otherMembers.Count == 1 ? otherMembers.First().FullName : "Group Call";
            }));
        }

        /// <summary>
        /// Outgoing-only follow-up: it marks the call as established so Dispose skips the error
        /// tone, and it may open the local talk path.
        /// </summary>
        private void DoOutgoingActions(StateChange transition, SocketObject socketObject, IntercomState oldState)
        {
            if (transition.State.IsIRing || transition.State.IsAllBusy || transition.State.IsIBusy)
            {
                _callEstablished = true;
            }

            // The call came up out of Offline in a state where the local user is not talking.
            if (oldState.IsOffline && (transition.State.IsIdle || transition.State.IsUBusy || transition.State.IsURing))
            {
                // Requests an auto-answer connection from the dial-pad source, so the local side
                // joins talking.
                AutoPushToTalk();
            }
        }

        /// <summary>
        /// Left empty: incoming calls need no extra per-transition work here.
        /// </summary>
        private void DoIncomingActions(StateChange transition, SocketObject socketObject)
        {
        }

        /// <summary>
        /// Unlike InitializeGateway, this path connects through IntercomConnect rather than
        /// SubscribeToButton, because the button is already subscribed. The mic opens only for a
        /// TalkListen result.
        /// </summary>
        private void AutoPushToTalk()
        {
            GatewayService.RunOnGatewayQueue(delegate (IEventGateway eventGateWay)
            {
                ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(new IntercomConnectionRequest(InvokeSource.DialPad, this, IntercomInvokeMode.IntercomAutoAnswer, AudioDeviceTarget.None != AudioDeviceType ? AudioDeviceType : (AudioDeviceTarget?)null)
                {
                    ExecuteResult = r =>
                    {
                        if (r.ToConnect != null)
                        {
                            _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                            AudioDeviceType = r.ToConnect.Device;
                            GatewayService.IntercomConnect(Button, r.ToConnect.InvokeMode == IntercomMode.TalkListen, r.ToConnect.Device);
                            CallDurationStartTime = DateTime.Now;
                            _intercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Logs which surface was used. It then takes a new list of the other members that are on
        /// the call, so later member changes do not alter the right-click list.
        /// </summary>
        protected override void OnMouseRight(bool callWell = false, bool dotsContextMenu = false)
        {
            _logService.Kpi(callWell ? "Group Dicm Right Click used from call well" : "Group Dicm Right Click used from Favorites Panel");
            RightClickSubscribers = new List<DynamicGroupCallMember>(Members.Where(x => x.UserName != UserInfo.UserName && x.IsOnCall()));
        }

        /// <summary>
        /// Starts the countdown after which an unanswered ad hoc call removes itself. Calling again
        /// cancels and disposes the previous source, so only the newest countdown can fire.
        /// </summary>
        public void BeginSelfDestruct()
        {
            _adhocDestructionTokenSource?.Cancel();
            _adhocDestructionTokenSource?.Dispose();
            _adhocDestructionTokenSource = new CancellationTokenSource();
            // Captured so the delayed callback checks its own source and not one created by a
            // later call.
            var localTokenSource = _adhocDestructionTokenSource;
            TaskFactory.DelayAndContinue(TimeSpan.FromSeconds(ConnectionTimeOutInSeconds), t =>
            {
                // The check and Dispose run on the gateway queue, in order with the other gateway
                // work for this button.
                _gatewayService.RunOnGatewayQueue(eventGateway =>
                {
                    if (localTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    Dispose();
                });
            });
        }

        public override ReceiveCallMode ReceiveCallState
        {
            get
            {
                // DND takes priority and turns every incoming dynamic call into Ring, which is not answered.
                return _intercomService.IsDnd ? ReceiveCallMode.Ring : _intercomService.DynamicReceiveCallState;
            }

            set // intentionally ignored so that a hidden notification from cloudhub does not change the global preference to ignore
            {
            }
        }
        /// <summary>
        /// RejoinMode wins over the user's receive setting. Rejoining an incoming call rings, and
        /// rejoining a connected call goes straight to speaker. Any other mode uses
        /// ReceiveCallState.
        /// </summary>
        protected override ReceiveCallMode GetAutoAction()
        {
            switch (RejoinMode)
            {
                case RejoinDynamicGroupIntercomMode.Incoming:
                    return ReceiveCallMode.Ring;
                case RejoinDynamicGroupIntercomMode.Connected:
                    return ReceiveCallMode.AutoSpeaker;
                default:
                    return ReceiveCallState;
            }
        }

        /// <summary>
        /// Only a rejoin of a connected call reuses the current device; in all other cases the
        /// strategy chooses.
        /// </summary>
        protected override AudioDeviceTarget? GetAutoActionDevice()
        {
            if (RejoinMode == RejoinDynamicGroupIntercomMode.Connected)
            {
                return AudioDeviceType;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds Members from scratch. The local user comes first as Available and Connected,
        /// with its name built from the login first and last names. Any given users follow as
        /// Pending.
        /// </summary>
        public void SetupMembers(UserInfo userInfo, ICollection<IDynamicIntercomUser> users = null)
        {
            var usersToAdd = new List<DynamicGroupCallMember>
            {
                new DynamicGroupCallMember(
                    TaskFactory,
                    _gatewayService,
                    _dynamicIntercomUserService,
                    DispatcherProvider,
                    userInfo.UserName,
                    userInfo.LoginInfo.FirstName + " " + userInfo.LoginInfo.LastName,
                    this,
                    DynamicIntercomUserStatus.Available,
                    userInfo.LoginInfo.UserId,
                    null,
                    null,
                    DynamicIntercomConnectionStatus.Connected,
                    GlobalMicMuteUsers.Contains(userInfo.UserName))
            };

            if (users != null)
            {
                usersToAdd.AddRange(MapUsersToMembers(users));
            }

            Members.Clear();
            Members.AddRange(usersToAdd);
        }    

        /// <summary>
        /// Runs the base setup first, then stores the device and note used by later connects and
        /// rejoin updates.
        /// </summary>
        public void InitializeUserInterface(UserInfo userInfo, DrameNix.Common.Components.Gateway.ButtonArr buttonArr, string note, AudioDeviceTarget device)
        {
            InitializeUserInterface(userInfo, buttonArr);

            AudioDeviceType = device;
            Note = note;
        }

        /// <summary>
        /// The added user starts as Pending. An intercom message carrying this button's reference
        /// and Note is sent to them, and the addition is logged as a KPI event.
        /// </summary>
        public void AddUserToCall(IDynamicIntercomUser user)
        {
            var member = MapUserToMember(user);
            Members.Add(member);
            _dynamicIntercomService.SendDynamicIntercomMessage(user, Button.C9RefNum, Note);
            _logService.Kpi($@"User {user.FirstName} {user.LastName} ({user.UserName}) has been added to the call by {UserInfo.UserName}");
        }

        private IEnumerable<DynamicGroupCallMember> MapUsersToMembers(IEnumerable<IDynamicIntercomUser> users)
        {
            return users.Select(MapUserToMember).ToList();
        }

        private DynamicGroupCallMember MapUserToMember(IDynamicIntercomUser user)
        {
            return new DynamicGroupCallMember(
                TaskFactory,
                _gatewayService,
                _dynamicIntercomUserService,
                DispatcherProvider,
                user.UserName,
                user.FullName,
                this,
                user.Status,
                user.Id,
                user.SocketId,
                user.UserVersion,
                DynamicIntercomConnectionStatus.Pending,
                GlobalMicMuteUsers.Contains(user.UserName));
        }

        /// <summary>
        /// Builds members for far-end sessions that Members has no entry for. They start as
        /// Unavailable with an empty version, and their connection status comes from the channel.
        /// They are appended to Members and then passed to AssignStatus. An empty input returns an
        /// empty list and changes nothing.
        /// </summary>
        private IEnumerable<IDynamicIntercomUserStatus> MapSessionsToMembers(ICollection<Session> users)
        {
            if (!users.Any())
            {
                return new List<DynamicGroupCallMember>();
            }

            var newMembers = users.Select(userSession => new DynamicGroupCallMember(
                TaskFactory,
                _gatewayService,
                _dynamicIntercomUserService,
                DispatcherProvider,
                userSession.Unamef,
                GetFullName(userSession),
                this,
                DynamicIntercomUserStatus.Unavailable,
                userSession.Uid,
                userSession.SocketId,
                string.Empty,
                userSession.IsChannelActive()
                    ? DynamicIntercomConnectionStatus.Connected
                    : DynamicIntercomConnectionStatus.Connecting,
                GlobalMicMuteUsers.Contains(userSession.Unamef))).ToList();

            Members.AddRange(newMembers);

            _dynamicIntercomUserService.AssignStatus(Members.Where(x => newMembers.Any(y => y.UserName == x.UserName)),
                null);

            return newMembers;
        }

        /// <summary>
        /// Uses FirstName followed by Uname when FirstName is present; for example, X and Y give "X
        /// Y". Otherwise it asks the user service for the full name by Unamef and falls back to
        /// Uname when the service returns null.
        /// </summary>
        private string GetFullName(Session user)
        {
            if (string.IsNullOrEmpty(user.FirstName))
            {
                return _dynamicIntercomUserService.GetFullName(user.Unamef) ?? user.Uname;
            }

            return user.FirstName + " " + user.Uname;
        }

        /// <summary>
        /// Tears the call down: it stops ringing, unsubscribes from the channel and closes the
        /// recents entry. Member timers are stopped and the button is removed from the store, the
        /// board and the cloud hub in two dispatcher calls, with the member timers queued first.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = disposing;
            _intercomService.IntercomStopIRing(C9RefNum);
            UnsubscribeFromChannel();
            _dynamicIntercomRecentsService.CloseRecentEntry(C9RefNum);
            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var member in Members)
                {
                    member.StopRemoveConnectingMemberTask();
                }
            }));
            // An outgoing call that never reached a ringing or busy state plays the error tone and
            // shows an offline notification. Notified is set before this is done.
            if (IsOutgoing)
            {
                ButtonBoardService.OnIntercomCallStatusChanged(string.Empty);
                if (!_callEstablished)
                {
                    Notified = true;
                    _logService.Kpi("Intercom Error Tone Occurred on " + C9RefNum);
                    _intercomService.PlayErrorTone(AudioDeviceType, C9RefNum);
                    NotificationService.Publish("The intercom peer contact is offline.", NotificationLevel.Error);
                }
            }

            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                ButtonStore.RemoveButton(this);
                ButtonBoardService.ButtonDeleted(this);
                CloudHubService.RemoveButton(this);
            }));
        }

        /// <summary>
        /// Disposes, then clears rejoin and closes the history entry. When the call was ringing or
        /// busy at close, an auto-stop activity record is written with Offline as the new state.
        /// </summary>
        public void CloseCallAndDispose()
        {
            Dispose();
            _dynamicIntercomService.ClearRejoinForButton(C9RefNum);
            CallHistoryService.CloseHistoryEntry(C9RefNum);
            if (State.IsIRing || State.IsIBusy || State.IsAllBusy || State.IsUBusy)
            {
                _intercomActivityRecordService.UpdateIntercomActivityRecord(IntercomState.Offline, State, Button, new[] { TransitionAction.ArStopAuto }, LastReceivedSo, GetType(), AudioDeviceType, EndUsers, false, ref AutoAnswerInvoked, ref UcId);
            }
        }

        /// <summary>
        /// Calls Dispose(true), then suppresses finalization for this object.
        /// </summary>
        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override IntercomType IntercomType => IntercomType.DynamicGroup;

        /// <summary>
        /// Returns a fixed volume of 20 for this button type.
        /// </summary>
        protected override int GetVolumeFromSettings()
        {
            return 20;
        }

        /// <summary>
        /// Handles a press of the button. Presses are dropped in the cases named below. Otherwise
        /// the connection strategy either switches the live device or connects with the mic open
        /// only for TalkListen.
        /// </summary>
        public override void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            _logService.Info("AdHoc Button pressed");

            // Presses are ignored while offline, while the gateway is reconnecting, or while
            // the click mode is disabled.
            if (State.IsOffline || _gatewayService.Reconnecting || ClickHandlerMode.IsDisabled)
            {
                _logService.Info($"AdHoc Button ignored state={State} ClickHandlerMode={ClickHandlerMode}");
                return;
            }
            #region From Client
            GatewayService.RunOnGatewayQueue(delegate (IEventGateway eventGateWay)
            {
                ButtonStore.OnConnectionStrategyInvoke<IIntercomConnection, IntercomConnectionResult>(new IntercomConnectionRequest(invokeSource, this, invokeMode, audioDeviceTarget)
                {
                    ExecuteResult = r =>
                    {
                        if (r.ToConnect != null)
                        {
                            _logService.Info($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                            // A device switch records the stop on the old device and moves the
                            // live call to the new device without reconnecting. DeviceToggling is
                            // set so the next transition can be recognised as part of the switch.
                            if (r.IsSwitchingDevice)
                            {
                                _logService.Info($"Calling GatewayService.SwitchDevice Device={r.ToConnect.Device}, C9RefNum={C9RefNum}");
                                _intercomActivityRecordService.ToggleDeviceStop(Button, AudioDeviceType, GetType(), EndUsers, LastReceivedSo);
                                _gatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
                                DeviceToggling = true;
                            }
                            else
                            {
                                AudioDeviceType = r.ToConnect.Device;
                                GatewayService.IntercomConnect(Button, r.ToConnect.InvokeMode == IntercomMode.TalkListen, r.ToConnect.Device);
                                CallDurationStartTime = DateTime.Now;
                                _intercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                            }
                        }
                    }
                });
            });
            #endregion
        }
        /// <summary>
        /// Going offline always ends this button: the base offline handling runs first, then the
        /// button is disposed.
        /// </summary>
        public override void SetOffline()
        {
            base.SetOffline();
            Dispose();
        }
    }
}
