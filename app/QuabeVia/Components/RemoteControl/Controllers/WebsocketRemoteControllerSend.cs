/*
 * Adds sending to the WebSocket receiver. An outgoing message goes to the first broadcaster that
 * accepts it, is prepared, and is then sent as one binary frame with a freshly fetched bearer
 * header. The send runs as an action on the shared queue, and its success flag goes back to the
 * broadcaster in a later queue action. The heartbeat hooks in here as well: pong messages are
 * handled before normal dispatch, and every connection-state change is forwarded to the heartbeat
 * service. On each change to Connected, every state-aware handler is asked to generate and send
 * its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrariRia;
using DrariRia.Dto;
using C9RemoteContracts;
using C9RemoteContracts.Model;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Events;
using QuabeVia.Components.RemoteControl.MessageHandlers;
using QuabeVia.Components.RemoteControl.Services;

namespace QuabeVia.Components.RemoteControl.Controllers
{
    public class WebsocketRemoteControllerSend : WebsocketRemoteControllerReceive,
        IRemoteControllerSend<OutgoingMessage>
    {
        private readonly ILogService _logService;
        private readonly ICtiHeartbeatService _heartbeatService;
        private readonly IAccessTokenManager _accessTokenManager;
        private const string Authorization = nameof(Authorization);
        private readonly IList<IRemoteMessageBroadcaster> _broadcasters = new List<IRemoteMessageBroadcaster>();

        public WebsocketRemoteControllerSend(IUserPreferenceCacheService userPreferenceCacheService,
            IConcurrentActionQueueFactory concurrentActionQueueFactory,
            ITaskFactory taskFactory,
            string url,
            ILogService logService,
            IVirtualCtiRemoteControlInteropService virtualCtiRemoteControlService,
            IRemoteControllerStateHolder remoteControllerStateHolder,
            IAccessTokenManager accessTokenManager,
            ICtiHeartbeatService heartbeatService
            ) : base(userPreferenceCacheService, concurrentActionQueueFactory,
            taskFactory, url, logService, virtualCtiRemoteControlService, remoteControllerStateHolder, accessTokenManager)
        {
            _logService = logService;
            _accessTokenManager = accessTokenManager;
            _heartbeatService = heartbeatService;
        }

        public void Send(object message)
        {
            // The first accepting broadcaster wins. The message is dropped silently when none
            // matches, when the queue is stopped, or when the state is not Connected at call time.
            // SendMessage checks the state again when the action runs.
            var targetCaster = _broadcasters.FirstOrDefault(b => b.CanSend(message));
            if (targetCaster == null)
                return;

            if (!Queue.IsStarted)
                return;

            if (State != ConnectionState.Connected)
                return;

            Queue.Enqueue(async () =>
            {
                try
                {
                    // A null result from Prepare means nothing is sent. Failures in Prepare, the
                    // cast or the send are caught and logged here.
                    var preparedObject = targetCaster.Prepare(message);
                    if (preparedObject != null)
                        await SendMessage(targetCaster, (OutgoingMessage) preparedObject);
                }
                catch (Exception e)
                {
                    new LogEventBuilder(_logService)
                        .Message("Failed to enqueue send message")
                        .Exception(e)
                        .Warn();
                }
            });
        }

        public bool CanSend<TV>() where TV : class
        {
            return _broadcasters.Any(b => b.CanSend<TV>());
        }

        public bool CanSend(object arg)
        {
            return _broadcasters.Any(b => b.CanSend(arg));
        }

        public void AttachBroadcaster(IRemoteMessageBroadcaster broadcaster)
        {
            _broadcasters.Add(broadcaster);
        }

        public void SendMessageOnQueue(IRemoteMessageBroadcaster broadCaster, OutgoingMessage message)
        {
            Queue.Enqueue(async () =>
            {
                try
                {
                    await SendMessage(broadCaster, message);
                }
                catch (Exception e)
                {
                    new LogEventBuilder(_logService)
                        .Message("Failed to enqueue send message OnQueue")
                        .Exception(e)
                        .Warn();
                }
            });
        }

        private async Task SendMessage(IRemoteMessageBroadcaster broadcaster, OutgoingMessage message)
        {
            // Checked again because the connection may have dropped between enqueueing and
            // running.
            if (!Queue.IsStarted)
                return;

            if (State != ConnectionState.Connected)
                return;

            var result = await SocketSend(message);

            // The broadcaster learns the outcome in a separate queue action. The result is false
            // when SocketSend threw.
            Queue.Enqueue(() => { broadcaster.ProcessSendResult(result, message); });
        }

        private async Task<bool> SocketSend(OutgoingMessage message)
        {
            try
            {
                // A new token is fetched for every send. Clearing the headers first keeps a resent
                // message from carrying more than one Authorization entry.
                var accessToken = _accessTokenManager.GetAccessToken(LocalCancellationTokenSource.Token);
                message.Headers.Clear();
                message.Headers.Add(Authorization, $"Bearer {accessToken.Token}");
                
                // The whole serialized message is sent as a single binary frame with endOfMessage
                // set to true.
                await Socket.SendAsync(
                    new ArraySegment<byte>(message.Serialize()),
                    WebSocketMessageType.Binary, true, LocalCancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                new LogEventBuilder(_logService)
                    .Message($"Remote Web Socket Send Error.")
                    .Exception(e)
                    .Error();
                return false;
            }

            return true;
        }

        protected override void OnConnectionStateChanged(ConnectionState oldState, ConnectionState newState)
        {
            if (oldState != newState)
            {
                RemoteControllerStateHolder.CTIWebsocketConnectionState = newState;
                // The heartbeat service is told of every actual state change, not just connects.
                _heartbeatService.OnConnectionStateChanged(newState);

                // On every change to Connected, including reconnects, each state-aware handler
                // pushes its current state to the server.
                if (newState == ConnectionState.Connected)
                {
                    foreach (var handler in Handlers.OfType<IStateAwareHandler>())
                    {
                        handler.GenerateMessageAndSend();
                    }
                }
            }
        }

        public override void BreakupMessage(IncomingMessage receivedMessage, CancellationToken token)
        {
            // A pong only goes to the heartbeat service. It is not logged, recorded or passed to
            // handlers, and a null message falls through to the base dispatch.
            if (receivedMessage?.HeartBeatPong != null)
            {
                _heartbeatService.OnPongReceived(receivedMessage.HeartBeatPong.HeartBeatCorrelationId);
                return;
            }

            base.BreakupMessage(receivedMessage, token);
        }
    }
}
