/*
 * View model for an ad hoc, peer-to-peer intercom button that lives only for one call and then
 * removes itself. IsOutgoing splits its behaviour. An outgoing button starts push-to-talk when a
 * transition asks for it, and reports an error if it is torn down before ringing. An incoming
 * button lets the user's invoke mode through until it is connected or everyone is busy.
 * TransitionState runs after the base state machine on each state change. BeginSelfDestruct sets a
 * timed teardown that reaching idle cancels. Dispose stops ringing and removes the button from the
 * store, board and cloud hub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Pbx;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using NLog;
using Prism.Events;
using Prism.Services.Dialogs;
using DrameNix.Common.DialPadState.CloudHub;
using C9StateMachine;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using System.Threading.Tasks;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom;

namespace QuabeVia.Components.DialBoard.Button
{
    public class DynamicIntercomViewModel : IntercomViewModel, IDynamicIntercom
    {
        /// <summary>
        /// Once Dispose() has run, this flag turns TransitionState and later Dispose calls into
        /// no-ops.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Set when an outgoing call reaches the IRing state; Dispose reads it to decide whether to
        /// report an offline peer.
        /// </summary>
        private bool _callEstablished;
        /// <summary>
        /// When true, Invoke passes the caller's invoke mode through. When false, every press is
        /// sent as Latch.
        /// </summary>
        private bool _canPickUp;
        private bool _isOutgoing;
        private readonly IGatewayService _gatewayService;
        private readonly IIntercomService _intercomService;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;

        /// <summary>
        /// Delay before BeginSelfDestruct tears the button down unless the teardown is cancelled.
        /// </summary>
        private const int ConnectionTimeOutInSeconds = 6;
        /// <summary>
        /// Replaced on each BeginSelfDestruct call. Cancelling it, either on reaching idle or
        /// through a newer self-destruct, stops the pending teardown.
        /// </summary>
        private CancellationTokenSource _adhocDestructionTokenSource;

        public DynamicIntercomViewModel(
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
            IDynamicIntercomUserService dynamicIntercomUserService,
            IInvitationService invitationService,
            IDialogService dialogServicePrism,
            IProtobufService protobufService,
            INotificationService notificationService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            ICloudHubService cloudHubService, 
            IPaginationLayoutEditService paginationLayoutEditService,
            IPaginationFloatManager paginationFloatManager,
            IRestCallService restCallService)
            : base(eventAggregator, refreshLoginService, gatewayService, audioControl, buttonBoardService, applicationSettingsCacheService, userPreferenceCacheService, soundPlayer, assemblyService, audioDeviceManager, buttonStore, taskFactory, callHistoryService, waveFileExpiringTimer, transcriptionService, dispatcherProvider, intercomActivityRecordService, intercomService, invitationService, dialogServicePrism, protobufService, notificationService, buttonBoardPreferenceCacheService, cloudHubService, paginationLayoutEditService, paginationFloatManager, restCallService)
        {
            _gatewayService = gatewayService;
            _intercomService = intercomService;
            _dynamicIntercomUserService = dynamicIntercomUserService;
        }

        public bool IsOutgoing
        {
            get { return _isOutgoing; }
            // Setting the direction also resets pick-up: outgoing buttons cannot be picked up,
            // incoming ones can.
            set
            {
                _isOutgoing = value;
                _canPickUp = !value;
            }
        }

        public override bool IsP2P => true;

        /// <summary>
        /// Only incoming buttons may float.
        /// </summary>
        public override bool AllowFloat => !IsOutgoing;

        public override bool AllowPopupNotification => true;

        public override void UpdateActivitiesOnFloat()
        {
        }

        protected override StateChange TransitionState(bool meActive, bool myMicOn, int farEndCount, bool farEndActive, bool farMicOn, SocketObject socketObject, bool activeUserChange, IEnumerable<string> farEndUsers)
        {
            // After disposal no transition is computed, and callers receive null instead of a
            // state change.
            if (_disposed)
            {
                return null;
            }

            var transition = base.TransitionState(meActive, myMicOn, farEndCount, farEndActive, farMicOn, socketObject, activeUserChange, farEndUsers);

            // Reaching idle cancels the pending teardown set by BeginSelfDestruct.
            if (transition.State.IsIdle)
                _adhocDestructionTokenSource.Cancel();

            if (_isOutgoing)
            {
                DoOutgoingActions(transition, socketObject);
            }
            else
            {
                DoIncomingActions(transition, socketObject);
            }

            // AdhocDispose removes the button only after the direction-specific actions have run,
            // so they still act on this transition.
            if (transition.Actions.Contains(TransitionAction.AdhocDispose))
            {
                Dispose();
            }

            return transition;
        }

        private void DoOutgoingActions(StateChange transition, MineTra.Contracts.Gateway.Models.SocketObject socketObject)
        {
            // Ringing the far end counts as established, which stops Dispose from playing the
            // offline error tone.
            if (transition.State.IsIRing)
                _callEstablished = true;

            if (transition.Actions.Contains(TransitionAction.AdHocPtt))
                AutoPushToTalk();
        }

        private void DoIncomingActions(StateChange transition, MineTra.Contracts.Gateway.Models.SocketObject socketObject)
        {
            // Checks the view model's current State, not the transition's state. Once everyone is
            // busy, presses are forced to Latch.
            if (State.IsAllBusy)
                _canPickUp = false;
        }

        /// <summary>
        /// Uses the same connect path as Invoke, but with the PushToTalk mode and the
        /// ApplicationCode source, and leaves _canPickUp unchanged.
        /// </summary>
        private void AutoPushToTalk()
        {
            GatewayService.RunOnGatewayQueue(eventGateWay =>
            {
                // The connection strategy decides whether to connect; ExecuteResult acts only when
                // it returns a target.
                ButtonStore.OnConnectionStrategyInvoke(new IntercomConnectionRequest(InvokeSource.ApplicationCode, this, IntercomInvokeMode.PushToTalk)
                {
                    ExecuteResult = r =>
                    {
                        if(r.ToConnect != null)
                        {
                            Logger.ErrorManagerInfo($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                            AudioDeviceType = r.ToConnect.Device;
                            IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                            GatewayService.IntercomConnect(Button, r.ToConnect.IntercomMode == IntercomMode.MuteHold, r.ToConnect.Device);
                            CallDurationStartTime = DateTime.Now;
                        }
                    }
                });
            });
        }

        protected override void OnMouseRight(bool callWell = false)
        {
            Logger.LogKpi("Adhoc Intercom - Right Click failed");
        }

        /// <summary>
        /// Each call cancels and disposes any earlier token source, so only the latest timer can
        /// still lead to teardown. The callback captures its own token source, so replacing it
        /// later does not affect an older callback. After six seconds, the check and Dispose run on
        /// the gateway queue.
        /// </summary>
        public void BeginSelfDestruct()
        {
            _adhocDestructionTokenSource?.Cancel();
            _adhocDestructionTokenSource?.Dispose();
            _adhocDestructionTokenSource = new CancellationTokenSource();

            var localTokenSource = _adhocDestructionTokenSource;
            TaskFactory.DelayAndContinue(TimeSpan.FromSeconds(ConnectionTimeOutInSeconds), __ =>
            {
                _gatewayService.RunOnGatewayQueue(_ =>
                {
                    if (localTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    Dispose();
                });
            });
        }

        public override bool AutoAnswer
        {
            // Always taken from the user's dynamic-intercom auto-answer preference; assignments
            // are ignored.
            get { return UserPreferenceCacheService.General.DynamicIcmAutoAnswer; }
            set { }
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = disposing;

            // Teardown order: stop ringing and leave the channel, handle the outgoing-only
            // reporting, then queue the button's removal on the dispatcher.
            _intercomService.IntercomStopIRing(C9RefNum);
            UnsubscribeFromChannel();

            if (_isOutgoing)
            {
                ButtonBoardService.OnIntercomCallStatusChanged(string.Empty);
                // An outgoing call torn down before it ever rang is reported as an offline peer.
                // It is marked Notified and logged, an error tone plays on the current audio
                // device, and a warning notification is shown.
                if (!_callEstablished)
                {
                    Notified = true;

                    this.Logger.LogKpi($"Intercom Error Tone Occurred on {C9RefNum}");

                    _intercomService.PlayErrorTone(AudioDeviceType, C9RefNum);

                    NotificationService.Publish("The intercom peer contact is offline.", NotificationLevel.Warning, true, false);
                }
            }

            // Removal from the button store, the board and the cloud hub is queued with
            // BeginInvoke on the UI dispatcher, so it runs asynchronously instead of inline.
            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                ButtonStore.Buttons.Remove(this);
                ButtonBoardService.ButtonDeleted(this, ButtonStore);
                CloudHubService.RemoveButton(this);
            }));

            // This store-wide flag is set directly, not through the dispatcher.
            if (_isOutgoing)
                ButtonStore.IsAnyOutgoingDynamicIntercomActive = false;
        }

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override IntercomType IntercomType
        {
            get { return IntercomType.Conventional; }
        }

        protected override int GetVolumeFromSettings()
        {
            return 20;
        }

        public override void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            Logger.ErrorManagerInfo("AdHoc Button pressed");

            // Presses are dropped while offline, while the gateway is reconnecting, or while the
            // call is dropping.
            if (State.IsOffline || GatewayService.Reconnecting || Dropping)
            {
                Logger.ErrorManagerInfo($"AdHoc Button ignored state={State} dropping={Dropping}");
                return;
            }

            GatewayService.RunOnGatewayQueue(eventGateWay =>
            {
                // Until pick-up is lost, the caller's mode is used. For example, an incoming
                // button pressed with PushToTalk connects as PushToTalk the first time. That
                // connect sets _canPickUp to false, so a second press requests Latch.
                ButtonStore.OnConnectionStrategyInvoke(new IntercomConnectionRequest(invokeSource, this, _canPickUp ? invokeMode : IntercomInvokeMode.Latch)
                {
                    ExecuteResult = r =>
                    {
                        if(r.ToConnect != null)
                        {
                            Logger.ErrorManagerInfo($"Calling GatewayService.IntercomConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                            AudioDeviceType = r.ToConnect.Device;
                            IntercomActivityRecordService.SetGatewayUcId(C9RefNum, ref UcId);
                            GatewayService.IntercomConnect(Button, r.ToConnect.IntercomMode == IntercomMode.MuteHold, r.ToConnect.Device);
                            _canPickUp = false;
                            CallDurationStartTime = DateTime.Now;
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Going offline tears the button down completely once the base offline handling is done.
        /// </summary>
        public override void SetOffline()
        {
            base.SetOffline();
            Dispose();
        }
    }
}
