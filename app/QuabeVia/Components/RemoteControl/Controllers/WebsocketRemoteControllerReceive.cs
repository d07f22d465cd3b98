/*
 * Receives messages over a client WebSocket authenticated with a bearer token. Each binary frame
 * is decoded into an IncomingMessage, and its single populated payload goes to the first handler
 * that accepts it. Connecting and closing run as actions on the inherited action queue. Each Start
 * closes any previous socket, creates a new socket and cancellation source, and connects. On
 * success it launches a background receive loop tied to that source's token. On failure it starts
 * the long-running handlers and schedules another Start after a growing delay. The receive loop
 * also calls Start after receive errors and remote closes, using its own backoff counter.
 * Connection state follows the socket's state and is copied to the shared state holder. Equality
 * and hashing use only the URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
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

namespace QuabeVia.Components.RemoteControl.Controllers
{
    public class WebsocketRemoteControllerReceive : RemoteControllerBase,
        IRemoteControllerReceive<IncomingMessage>
    {
        /// <summary>
        /// Header name used for the bearer token; nameof makes the value "Authorization".
        /// </summary>
        private const string Authorization = nameof(Authorization);
        protected readonly IList<IRemoteMessageHandler> Handlers = new List<IRemoteMessageHandler>();
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        protected readonly ITaskFactory TaskFactory;
        protected readonly string AuthToken;

        private bool _longRunningStarted;
        private readonly string _url;
        protected ClientWebSocket Socket;
        protected CancellationTokenSource LocalCancellationTokenSource;
        private readonly IVirtualCtiRemoteControlInteropService _virtualCtiRemoteControlService;
        protected readonly IRemoteControllerStateHolder RemoteControllerStateHolder;
        private readonly IAccessTokenManager _accessTokenManager;

        /// <summary>
        /// Both backoff counters start at 1 so the first wait is 2 seconds. A successful connect
        /// resets _failureCount, and a received binary frame resets _closeCount.
        /// </summary>
        private int _failureCount = 1;
        private int _closeCount = 1;

        public WebsocketRemoteControllerReceive(IUserPreferenceCacheService userPreferenceCacheService,
            IConcurrentActionQueueFactory concurrentActionQueueFactory,
            ITaskFactory taskFactory,
            string url, ILogService logService,
            IVirtualCtiRemoteControlInteropService virtualCtiRemoteControlService,
            IRemoteControllerStateHolder remoteControllerStateHolder,
            IAccessTokenManager accessTokenManager) : base(concurrentActionQueueFactory, logService)
        {
            _userPreferenceCacheService = userPreferenceCacheService;
            TaskFactory = taskFactory;
            _url = url;
            _virtualCtiRemoteControlService = virtualCtiRemoteControlService;
            RemoteControllerStateHolder = remoteControllerStateHolder;
            _accessTokenManager = accessTokenManager;
        }

        public void AttachHandler(IRemoteMessageHandler handler)
        {
            Handlers.Add(handler);
        }

        public virtual void BreakupMessage(IncomingMessage receivedMessage, CancellationToken token)
        {
            // Takes the first non-null payload in this fixed order, so if several fields are set
            // the later ones are ignored. The object casts let the ?? chain mix payload types.
            var msg = ((object) receivedMessage.InitiateCall ?? receivedMessage.ReleaseCall) ??
                      receivedMessage.Reject ?? receivedMessage.ActiveStatusRequest ??
                      receivedMessage.InvitationNotification ?? receivedMessage.NeighborNotification ??
                      receivedMessage.DivertNotification ?? receivedMessage.CdtExtensionDivertLists ??
                      (object) receivedMessage.CdtUserExtensionDiverManagement ?? receivedMessage.ConnectionApprovalState;

            // None of the listed payloads is set. Only the message size is logged, and nothing is
            // dispatched.
            if (msg == null)
            {
                new LogEventBuilder(LogService)
                    .Message("CTI message processing - null message received")
                    .Property("messageType", "null")
                    .Property("messageSize", receivedMessage.CalculateSize().ToString())
                    .Property("messageContent", "null")
                    .Warn();
                return;
            }

            new LogEventBuilder(LogService)
                .Message("CTI message processing - message received")
                .Property("messageType", msg.GetType().Name)
                .Property("messageSize", receivedMessage.CalculateSize().ToString())
                .Property("messageContent", msg.ToString())
                .Info();

            // Every recognised payload is recorded with the interop service before dispatch, even
            // if no handler ends up taking it.
            _virtualCtiRemoteControlService.AddIncomingMessage(msg);

            // Handlers are tried in attach order. The first whose CanHandle returns true gets the
            // message exclusively, and the method returns after it runs.
            foreach (var handler in Handlers)
            {
                if (handler.CanHandle(msg))
                {
                    handler.Execute(msg, token);

                    new LogEventBuilder(LogService)
                        .Message("CTI message processing - successfully passed to handler")
                        .Property("messageType", msg.GetType().Name)
                        .Property("handlerType", handler.GetType().Name)
                        .Info();
                    return;
                }
            }

            new LogEventBuilder(LogService)
                .Message("CTI message processing - no handler is available")
                .Property("messageType", msg.GetType().Name)
                .Property("messageSize", receivedMessage.CalculateSize().ToString())
                .Property("messageContent", msg.ToString())
                .Warn();
        }

        public override void Start()
        {
            // Computed before the queue is started so the first call can be told apart from
            // reconnects. Only reconnects poll handlers for changes.
            var firstStart = !Queue.IsStarted;

            if (firstStart)
                Queue.Start();

            Queue.Enqueue(() =>
            {
                // Tears down any previous socket and cancels its token first, so the old receive
                // loop and any pending retry delay stop before the new socket replaces them. The
                // Empty status sends an empty close description.
                Close(WebSocketCloseStatus.Empty);
                Socket = new ClientWebSocket();
                LocalCancellationTokenSource = new CancellationTokenSource();

                if (Connect(Socket, LocalCancellationTokenSource.Token))
                {
                    LogService.Info("Remote Web Socket Connection Established");
                    _failureCount = 1;
                    // A live connection makes the long-running fallback unnecessary, so those
                    // handlers are stopped. This is a no-op if they were never started.
                    StopLongRunning();

                    if (!firstStart)
                        PollForChanges();

                    // The worker captures this socket and token, so a later Close cancelling the
                    // token ends this worker rather than the next one.
                    StartReceiveWorker(Socket, LocalCancellationTokenSource.Token);
                }
                else
                {
                    // Retries only while this attempt's token is still uncancelled. Once Close has
                    // cancelled it, no new attempt is scheduled.
                    if (!LocalCancellationTokenSource.IsCancellationRequested)
                    {
                        StartLongRunning();
                        // Backoff is min(30, 2 × failures) seconds: 2, 4, 6 and so on, reaching
                        // the 30-second cap at the 15th consecutive failure.
                        var timeSpan = TimeSpan.FromSeconds(Math.Min(30, 2 * _failureCount));
                        _failureCount += 1;

                        // A delay cancelled by Close ends as canceled, and the restart is skipped.
                        // Otherwise Start enqueues a fresh attempt.
                        TaskFactory.Delay(timeSpan, LocalCancellationTokenSource.Token).ContinueWith(t =>
                        {
                            if (!t.IsCanceled)
                                Start();
                        }, System.Threading.Tasks.TaskScheduler.Default);
                    }
                }
            });
        }

        public override System.Threading.Tasks.Task Stop()
        {
            // A queue that was never started has no socket to close, so an already completed task
            // is returned.
            if(!Queue.IsStarted)
                return System.Threading.Tasks.Task.CompletedTask;

            // The returned task completes once the close has actually run on the queue.
            return Queue.TaskEnqueue(() =>
            {
                Close(WebSocketCloseStatus.NormalClosure);
            });
        }

        private bool Connect(ClientWebSocket socket, CancellationToken token)
        {
            // A heartbeat of 0 leaves KeepAliveInterval at the ClientWebSocket default. Any other
            // value is taken as seconds.
            if (_userPreferenceCacheService.Misc.CtiHeartBeatSecs != 0)
            {
                LogService.Info(
                    $"Remote Web Socket. Using heartbeat. CtiHeartBeatSecs={_userPreferenceCacheService.Misc.CtiHeartBeatSecs}",
                    Loggers.Local);
                socket.Options.KeepAliveInterval = TimeSpan.FromSeconds(_userPreferenceCacheService.Misc.CtiHeartBeatSecs);
            }

            // Set before the attempt so listeners see Connecting while the connect blocks.
            UpdateStateConnection(ConnectionState.Connecting);

            try
            {
                // A fresh access token is fetched on every attempt. The sub-protocol and bearer
                // header must be set before ConnectAsync, and Wait blocks this queue action until
                // the connect finishes, fails or the token is cancelled.
                var accessToken = _accessTokenManager.GetAccessToken(token);
                socket.Options.AddSubProtocol("Tls");
                socket.Options.SetRequestHeader(Authorization, $"Bearer {accessToken.Token}");
                socket.ConnectAsync(new Uri(_url), token).Wait(token);
            }
            catch (Exception e)
            {
                // The first failure in a run is logged as an error. Later retries, with
                // _failureCount above 1, are logged as warnings to limit noise while reconnecting.
                if (_failureCount <= 1)
                {
                    new LogEventBuilder(LogService)
                        .Message("Remote Web Socket Exception")
                        .Properties(new Dictionary<string, string> {{"failureCount", _failureCount.ToString()}})
                        .Exception(e)
                        .Error();
                }
                else
                {
                    new LogEventBuilder(LogService)
                        .Message("Remote Web Socket Exception Occured on Retry")
                        .Properties(new Dictionary<string, string> {{"failureCount", _failureCount.ToString()}})
                        .Exception(e)
                        .Warn();
                }
            }
            finally
            {
                // Runs whether or not the connect threw, so State always reflects the socket's
                // real state. The return value below depends on this.
                UpdateStateConnection(GetState(socket.State));

                if (socket.State == WebSocketState.Open)
                {
                    LogEndpointLocalPort(_url);
                }
            }

            return State == ConnectionState.Connected;
        }

        private void Close(WebSocketCloseStatus closeStatus)
        {
            if (Socket != null)
            {
                // A close handshake is attempted only in Open or CloseReceived, and waits at most
                // 5 seconds. A failed close is logged and not rethrown, so disposal still happens.
                if(Socket.State == WebSocketState.Open || Socket.State == WebSocketState.CloseReceived)
                {
                    try
                    {
                        UpdateStateConnection(ConnectionState.Disconnecting);
                        var closeStatusDescription = closeStatus == WebSocketCloseStatus.Empty ? string.Empty : closeStatus.ToString();
                        Socket.CloseAsync(
                                closeStatus,
                                closeStatusDescription,
                                CancellationToken.None)
                            .Wait(TimeSpan.FromSeconds(5));
                    }
                    catch (Exception e)
                    {
                        LogService.Warn($"Exception during socket close: {e.Message}");
                    }
                }

                // The token is cancelled before disposal so the receive worker stops looping on a
                // disposed socket.
                LocalCancellationTokenSource?.Cancel();
                Socket?.Dispose();
                Socket = null;
            }

            // Runs even when there was no socket, so the cancellation source is always cleared and
            // the state always ends at Disconnected.
            LocalCancellationTokenSource?.Cancel();
            LocalCancellationTokenSource?.Dispose();
            LocalCancellationTokenSource = null;

            UpdateStateConnection(ConnectionState.Disconnected);
        }

        private void StartReceiveWorker(ClientWebSocket socket, CancellationToken ct)
        {
            TaskFactory.StartNew(() =>
            {
                // One 2048-byte buffer is reused. A larger message arrives in several chunks,
                // which are appended to the stream until EndOfMessage.
                var buffer = new ArraySegment<byte>(new byte[2048]);
                while (!ct.IsCancellationRequested)
                {
                    using (var ms = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        try
                        {
                            do
                            {
                                // Blocks this worker thread. Cancellation or a socket failure
                                // throws, and the catch below handles it.
                                result = socket.ReceiveAsync(buffer, ct).Result;
                                ms.Write(buffer.Array, buffer.Offset, result.Count);
                            } while (!result.EndOfMessage);
                        }
                        catch (Exception)
                        {
                            new LogEventBuilder(LogService)
                                .Message("Remote websocket exception occurred during receiving from URL")
                                .Properties(new Dictionary<string, string> {{"url", _url}})
                                .Warn();

                            // Reconnects only if the failure was not caused by Close cancelling
                            // the token. Either way this worker ends.
                            if (!ct.IsCancellationRequested)
                                Start();

                            return;
                        }

                        switch (result.MessageType)
                        {
                            // Text frames are not an expected format. The content is logged as an
                            // error, and the loop carries on with the next message.
                            case WebSocketMessageType.Text:
                                ms.Seek(0, SeekOrigin.Begin);
                                using (var reader = new StreamReader(ms, Encoding.UTF8))
                                {
                                    var data = reader.ReadToEndAsync().Result;
                                    new LogEventBuilder(LogService)
                                        .Message("Remote Web Socket Error. Unexpected message format.")
                                        .Properties(new Dictionary<string, string>
                                        {
                                            {"data", data},
                                            {"result", result.MessageType.ToString()}
                                        })
                                        .Error();
                                }

                                break;
                            case WebSocketMessageType.Binary:
                                // Only happens on success
                                _closeCount = 1;
                                // Dispatch runs synchronously on this worker, so the next frame is
                                // not read until the handler returns.
                                var deserialized = ms.ToArray().DeSerialize<IncomingMessage>();
                                
                                BreakupMessage(deserialized, ct);

                                break;
                            case WebSocketMessageType.Close:
                                new LogEventBuilder(LogService)
                                    .Message("Remote Web Socket. Remote Close Requested.")
                                    .Properties(new Dictionary<string, string> {{"url", _url}})
                                    .Info();

                                // Uses the same min(30, 2 × n) backoff as connecting, on its own
                                // counter. For example, a third close in a row without a binary
                                // frame in between waits 6 seconds.
                                var timeSpan = TimeSpan.FromSeconds(Math.Min(30, 2 * _closeCount));
                                _closeCount += 1;

                                TaskFactory.DelayAndContinue(timeSpan, ct, t =>
                                {
                                    if (!ct.IsCancellationRequested)
                                        Start();
                                });

                                // Ends this worker. The delayed Start, if not cancelled, creates a
                                // new socket and a new worker.
                                return;
                        }
                    }
                }
            });
        }

        private void PollForChanges()
        {
            // Runs only after a reconnect, letting each long-running handler catch up on changes
            // using the current connection's token.
            foreach (var handler in Handlers.OfType<ILongRunnable>())
            {
                handler.ExecutePoll(LocalCancellationTokenSource.Token);
            }
        }

        /// <summary>
        /// Maps the socket state onto the controller's states. Any value not listed keeps the
        /// current state.
        /// </summary>
        protected ConnectionState GetState(WebSocketState socketState)
        {
            switch (socketState)
            {
                    case WebSocketState.Connecting:
                    return ConnectionState.Connecting;
                case WebSocketState.Open:
                    return ConnectionState.Connected;
                case WebSocketState.CloseSent:
                case WebSocketState.CloseReceived:
                    // Don't overwrite disconnected with disconnecting
                    return State != ConnectionState.Disconnected ? ConnectionState.Disconnecting : State;
                case WebSocketState.None:
                case WebSocketState.Closed:
                case WebSocketState.Aborted:
                    return ConnectionState.Disconnected;
            }
            return State;
        }

        private void StartLongRunning()
        {
            // The flag makes repeated failures start the long-running handlers only once, and
            // makes StopLongRunning a no-op unless they are running.
            if (!_longRunningStarted)
            {
                foreach (var handler in Handlers.OfType<ILongRunnable>())
                {
                    handler.Start();
                }
                _longRunningStarted = true;
            }
        }

        private void StopLongRunning()
        {
            if (_longRunningStarted)
            {
                foreach (var handler in Handlers.OfType<ILongRunnable>())
                {
                    handler.Stop();
                }

                _longRunningStarted = false;
            }
        }

        /// <summary>
        /// Hashes on the URL to match Equals, so two controllers for the same URL count as the same
        /// key.
        /// </summary>
        public override int GetHashCode()
        {
            return _url.GetHashCode();
        }

        protected override void OnConnectionStateChanged(ConnectionState oldState, ConnectionState newState)
        {
            // Only real changes are written to the shared state holder.
            if (oldState != newState)
            {
                RemoteControllerStateHolder.CTIWebsocketConnectionState = newState;
            }
        }

        public override bool Equals(object obj)
        {
            var item = obj as WebsocketRemoteControllerReceive;
            if (item == null)
            {
                return false;
            }
            return _url == item._url;
        }

        public static bool operator ==(WebsocketRemoteControllerReceive left, WebsocketRemoteControllerReceive right)
        {
            // Handles a null left operand without calling Equals. Two nulls compare equal.
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);
            return left.Equals(right);
        }

        public static bool operator !=(WebsocketRemoteControllerReceive left, WebsocketRemoteControllerReceive right)
        {
            return !(left == right);
        }
    }
}
