/*
 * Bridges a remote CTI control channel to the local call buttons. After login it looks up the
 * "Cloud CTI" API URL, resolves a real and a virtual remote controller from the container,
 * subscribes to their events and connects the real one with the current auth token. Incoming
 * initiate and release requests are matched to a button by reference number and passed to the
 * standard handler registered for that button's call type, and unknown numbers produce a reject
 * message. Outgoing messages go to both controllers, but SendReject, SendStatus and
 * SendActiveStatus do nothing until a real controller exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using MineTra.Contracts;
using DrariRia.Dto;
using C9RemoteContracts;
using C9RemoteContracts.Event;
using C9RemoteContracts.Model;
using ConnectionState = C9RemoteContracts.Model.ConnectionState;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Services;
using DrameNix.Common.RemoteControl;
using QuabeVia.Components.VirtualCtiRemoteControl;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Unity;
using Unity;
using ReleaseCall = DrariRia.Dto.ReleaseCall;

namespace QuabeVia.Components.RemoteControl
{
    public class RemoteControlService : BindableBase, IRemoteControlService
    {
        private readonly IContainerProvider _container;
        private IConnectionProvider _connectionProvider;
        private IButtonStore _buttonStore;
        private IGatewayService _gatewayService;
        private IRefreshLoginService _refreshLoginService;
        private IUserInfoCacheService _userInfoCacheService;
        private ICtiRemoteController _remoteController;
        private IVirtualCtiRemoteController _virtualRemoteController;
        /// <summary>
        /// Handlers are created once and kept in fields so the same delegates can be removed later;
        /// the active-calls handler is a lambda and could not be unsubscribed without this stored
        /// reference.
        /// </summary>
        private readonly EventHandler<InitiateCallEventArgs> _initiateCallHandler;
        private readonly EventHandler<ConnectionStateEventArgs> _connectionStateHandler;
        private readonly EventHandler<ReleaseCallEventArgs> _releaseCallHandler;
        private readonly EventHandler<ActiveCallsRequestEventArgs> _activeCallsRequestHandler;
        /// <summary>
        /// Backing field for State; written only through the setter so change notification fires.
        /// </summary>
        private ConnectionState _state;
        /// <summary>
        /// Standard handlers keyed by call type, filled once in the constructor and not changed
        /// afterwards.
        /// </summary>
        private readonly IDictionary<CallType, IStandardRemoteHandler> _standardStrategies;

        public RemoteControlService(IContainerProvider container)
        {
            _container = container;
            _initiateCallHandler = OnInitiateCall;
            _connectionStateHandler = OnStateChange;
            _releaseCallHandler = OnReleaseCall;
            _activeCallsRequestHandler = (s, e) => { SendActiveStatus(e.ActiveStatusRequest); };
            // Starts disconnected; afterwards only the real controller's connection-state event
            // and a new login change it.
            State = ConnectionState.Disconnected;
            // Only handlers that also implement IStandardRemoteHandler are kept; ToDictionary
            // throws if two of them report the same CallType.
            _standardStrategies = container.GetContainer().ResolveAll<IRemoteControlHandler>().OfType<IStandardRemoteHandler>().ToDictionary(s => s.CallType, s => s);
        }

        public ConnectionState State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        public void OnLoginCompleted(IButtonStore buttonStore, IGatewayService gatewayService)
        {
            // Reset before reconnecting so bindings show Disconnected until the new controller
            // reports its state.
            State = ConnectionState.Disconnected;
            _userInfoCacheService = _container.Resolve<IUserInfoCacheService>();
            // The API entry is picked by exact name; if the list is null or has no such entry the
            // method stops here, leaving no controller, no stored button store and a null URL that
            // also makes OnLogOff return at once.
            _ctiApiUrl = _userInfoCacheService.Value.Apis?.FirstOrDefault(a => a.Name == "Cloud CTI")?.Url;
            if (_ctiApiUrl == null)
            {
                return;
            }

            _connectionProvider = _container.Resolve<IConnectionProvider>();
            _buttonStore = buttonStore;
            _refreshLoginService = _container.Resolve<IRefreshLoginService>();
            _gatewayService = gatewayService;

            // A controller from an earlier login is closed and unsubscribed first, so a repeated
            // login does not leave two sets of handlers firing.
            if (_remoteController != null)
            {
                _remoteController.Close(WebSocketCloseStatus.Empty);
                _remoteController.InitiateCallEvent -= _initiateCallHandler;
                _remoteController.ConnectionStateEvent -= _connectionStateHandler;
                _remoteController.ReleaseCallEvent -= _releaseCallHandler;
                _remoteController.ActiveCallsRequestEvent -= _activeCallsRequestHandler;

                _virtualRemoteController.ActiveCallsRequestEvent -= _activeCallsRequestHandler;
                _virtualRemoteController.InitiateCallEvent -= _initiateCallHandler;
                _virtualRemoteController.ReleaseCallEvent -= _releaseCallHandler;
                _remoteController = null;
            }

            _remoteController = _container.Resolve<ICtiRemoteController>();
            _virtualRemoteController = _container.Resolve<IVirtualCtiRemoteController>();

            // Only the real controller's connection-state event is observed; the virtual
            // controller delivers requests but never changes State.
            _remoteController.InitiateCallEvent += _initiateCallHandler;
            _remoteController.ConnectionStateEvent += _connectionStateHandler;
            _remoteController.ReleaseCallEvent += _releaseCallHandler;
            _remoteController.ActiveCallsRequestEvent += _activeCallsRequestHandler;

            _virtualRemoteController.ActiveCallsRequestEvent += _activeCallsRequestHandler;
            _virtualRemoteController.InitiateCallEvent += _initiateCallHandler;
            _virtualRemoteController.ReleaseCallEvent += _releaseCallHandler;

            // Connecting comes last, after every handler is attached, so events raised during
            // connection reach this service.
            _remoteController.Connect(_ctiApiUrl, _connectionProvider.AuthToken);
        }

        public void OnLogOff()
        {
            // Nothing was connected if no CTI URL was found at login.
            if (_ctiApiUrl == null)
            {
                return;
            }

            if (_remoteController != null)
            {
                _remoteController.LogOff();
                _remoteController.InitiateCallEvent -= _initiateCallHandler;
                _remoteController.ConnectionStateEvent -= _connectionStateHandler;
                _remoteController.ReleaseCallEvent -= _releaseCallHandler;
                _remoteController.ActiveCallsRequestEvent -= _activeCallsRequestHandler;

                _virtualRemoteController.ActiveCallsRequestEvent -= _activeCallsRequestHandler;
                _virtualRemoteController.InitiateCallEvent -= _initiateCallHandler;
                _virtualRemoteController.ReleaseCallEvent -= _releaseCallHandler;
                // Clearing this field makes SendReject, SendStatus and SendActiveStatus return
                // early; the virtual controller field stays set, so SendMessage still reaches it.
                _remoteController = null;
            }
        }

        public void SoftLogin()
        {
            // Reconnects with the button store and gateway service stored by the last login that
            // found a CTI URL.
            OnLogOff();
            OnLoginCompleted(_buttonStore, _gatewayService);
        }

        public void SendMessage<T>(T message) where T : class
        {
            // Every message goes to both controllers, and either may be null.
            _remoteController?.SendMessage<T>(message);
            _virtualRemoteController?.SendMessage<T>(message);
        }

        public void SendReject(RejectionCode code, RejectionMessageType messageType, string c9refNum = null, string farendNumber = null, InitiateCall initiateCallRequest = null, ReleaseCall releaseCallRequest = null)
        {
            if (_remoteController == null)
            {
                return;
            }

            ConnectionId id = null;
            // Without a reference number no connection id is built and nothing is sent; when both
            // requests are given, only the initiate request is attached.
            if (c9refNum != null)
            {
                id = new ConnectionId {C9RefNumber = c9refNum};
            }

            if (id != null)
            {
                var message = new RejectMessage {RejectionCode = code, MessageType = messageType, ConnectionId = id};
                if (initiateCallRequest != null)
                {
                    message.InitiateCall = initiateCallRequest;
                }
                else if (releaseCallRequest != null)
                {
                    message.ReleaseCall = releaseCallRequest;
                }

                SendMessage(message);
            }
        }

        public void SendStatus(CallStatus status)
        {
            if (_remoteController == null)
            {
                return;
            }

            // Statuses without a connection id are dropped without any reply.
            if (status.ConnectionId != null)
            {
                SendMessage(status);
            }
        }

        public void SendActiveStatus(ActiveStatusRequest request)
        {
            if (_remoteController == null)
            {
                return;
            }

            // The button query is built and enumerated inside the queued action, so it reflects
            // button state when the gateway queue runs it, not when this method was called.
            _gatewayService.RunOnGatewayQueue(
                _ =>
                {
                    // Only busy buttons that implement IRemoteStatusTracker are reported; OfType
                    // skips the rest.
                    var list = _buttonStore.Buttons.Where(x => x.IsBusy).OfType<IRemoteStatusTracker>();
                    // TsNow falls back to 0 when no refresh-login service has been resolved; a
                    // null request marks an unsolicited report such as the one sent on connection.
                    var message = new ActiveStatus
                    {
                        TsNow = _refreshLoginService?.LocalTimeEpochMs ?? 0
                    };
                    message.ActiveStatusRequest = request;
                    message.ActiveCalls.Add(list.Select(b => b.GetRemoteStatus()));
                    SendMessage(message);
                });
        }

        public void InitiateCall(string c9RefNum, InitiateCall initiateCallRequest, AudioDeviceTarget? targetDevice = null)
        {
            // The first button with a matching reference number is used; a miss is answered with a
            // C9RefNotFound reject carrying the initiate request.
            var button = _buttonStore.Buttons.FirstOrDefault(b => b.C9RefNum == c9RefNum);

            if (button == null)
            {
                SendReject(RejectionCode.C9RefNotFound, RejectionMessageType.InitiateCall, c9RefNum, null, initiateCallRequest);
                return;
            }

            // A found button whose call type has no standard handler is ignored without any reply.
            if (_standardStrategies.TryGetValue(button.CallType, out var strategy))
            {
                strategy.Start(button, initiateCallRequest, targetDevice);
            }
        }

        private void OnInitiateCall(object sender, InitiateCallEventArgs e)
        {
            // Requests without a reference number are ignored; ConnectionId itself is dereferenced
            // and must be present.
            if (e.InitiateCall.ConnectionId.C9RefNumber != null)
            {
                InitiateCall(e.InitiateCall.ConnectionId.C9RefNumber, e.InitiateCall);
            }
        }

        private void OnStateChange(object sender, ConnectionStateEventArgs connectionStateEventArgs)
        {
            State = connectionStateEventArgs.ConnectionState;
            // Each time the link reaches Established, the full list of active calls is pushed with
            // a null request.
            if (State == ConnectionState.Established)
            {
                SendActiveStatus(null);
            }
        }

        private void OnReleaseCall(object sender, ReleaseCallEventArgs e)
        {
            if (e.ReleaseCall.ConnectionId.C9RefNumber != null)
            {
                ReleaseCall(e.ReleaseCall.ConnectionId.C9RefNumber, e.ReleaseCall);
            }
        }

        public void ReleaseCall(string c9RefNum, ReleaseCall releaseCallRequest)
        {
            // Mirrors InitiateCall: a miss sends a C9RefNotFound reject carrying the release
            // request, and an unhandled call type is ignored.
            var button = _buttonStore.Buttons.FirstOrDefault(b => b.C9RefNum == c9RefNum);

            if (button == null)
            {
                SendReject(RejectionCode.C9RefNotFound, RejectionMessageType.ReleaseCall, c9RefNum, null, null, releaseCallRequest);
                return;
            }

            if (_standardStrategies.TryGetValue(button.CallType, out var strategy))
            {
                strategy.ReleaseCall(button, releaseCallRequest);
            }
        }

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Set by OnLoginCompleted; null means no CTI API was found, and OnLogOff checks it before
        /// touching the controller.
        /// </summary>
        private string _ctiApiUrl;
    }
}
