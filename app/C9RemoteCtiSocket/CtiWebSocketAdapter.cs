/*
 * Keeps one authenticated WebSocket connection to a remote CTI service, turns its binary messages
 * into call events, and sends call status, rejection and active-status messages back with retries.
 * Connect loops: it opens the socket, sits in Receive until the socket closes or fails, waits a
 * growing delay and connects again until Close or LogOff cancels the shared token source. Outgoing
 * sends, their completions and every touch of the retry list or the started flag happen inside
 * actions handed to _queue. MessageRetry objects call back into RetryProcess after their delay,
 * and the adapter decides whether the resend still applies.
 */
using DrariRia;
using DrariRia.Dto;
using C9RemoteContracts;
using C9RemoteContracts.Model;
using Event = C9RemoteContracts.Event;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace C9RemoteCtiSocket
{
    public class CtiWebSocketAdapter : ICtiRemoteController
    {

        private static readonly string Authorization = "Authorization";
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly IApplicationParameters _applicationParameters;
        private ClientWebSocket _socket;
        private CancellationTokenSource _localCancellationTokenSource;
        private ConnectionState _state;
        /// <summary>
        /// Reconnect backoff counter: the wait before the next attempt is min(30, 2 * _delta)
        /// seconds, so 2 s, 4 s, 6 s and so on, capped at 30 s from the fifteenth attempt on; reset
        /// to 1 after each successful connect.
        /// </summary>
        private int _delta = 1;
        /// <summary>
        /// Headers copied into every outgoing message by SocketSend; the Authorization value stays
        /// null until Connect stores the bearer token.
        /// </summary>
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>
        {
            {Authorization, null}
        };
        private readonly IConcurrentActionPriorityQueue _queue;
        /// <summary>
        /// Messages that were sent or are waiting to be resent; the list is read and changed only
        /// inside actions handed to _queue.
        /// </summary>
        private readonly List<IMessageRetry> _messageRetries;
        /// <summary>
        /// Gate checked by queued sends and retries; it is set and cleared only inside queued
        /// actions, so each change takes its place among the work already queued.
        /// </summary>
        private bool _isQueueStarted;

        public CtiWebSocketAdapter(IConcurrentActionQueueFactory concurrentActionQueueFactory, IApplicationParameters applicationParameters)
        {
            _applicationParameters = applicationParameters;
            _queue = concurrentActionQueueFactory.Create();
            _messageRetries = new List<IMessageRetry>();
        }

        public event EventHandler<Event.InitiateCallEventArgs> InitiateCallEvent;
        public event EventHandler<Event.ConnectionStateEventArgs> ConnectionStateEvent;
        public event EventHandler<Event.ReleaseCallEventArgs> ReleaseCallEvent;
        public event EventHandler<Event.ActiveCallsRequestEventArgs> ActiveCallsRequestEvent;

        public ConnectionState State
        {
            get { return _state; }
            // Raises ConnectionStateEvent only when the value actually changes, so repeated
            // SetState calls with the same state stay silent.
            private set
            {
                if (value != _state)
                {
                    _state = value;
                    ConnectionStateEvent?.Invoke(this, new Event.ConnectionStateEventArgs { ConnectionState = value });
                }
            }
        }

        /// <summary>
        /// After each drop or failure this waits and calls itself again, so the returned task
        /// completes only once the loop stops, normally after Close or LogOff has cancelled the
        /// token source; every path returns false.
        /// </summary>
        public async Task<bool> Connect(string url, string authToken)
        {
            if (!string.IsNullOrEmpty(_applicationParameters.CtiWebSocketUrl))
            {
                _logger.Warn("Remote Web Socket using overwritten url. expected=" + url + " used=" + _applicationParameters.CtiWebSocketUrl);
                url = _applicationParameters.CtiWebSocketUrl;
            }

            // Closing first tears down any previous socket and token source and clears pending
            // retries, so each attempt starts from a fresh socket.
            await Close(WebSocketCloseStatus.Empty);
            _headers[Authorization] = "Bearer " + authToken;
            // StartQueue runs after Close, so its flag-setting action is enqueued after Close's
            // retry-clearing action.
            StartQueue();
            _localCancellationTokenSource = new CancellationTokenSource();

            try
            {
                _socket = new ClientWebSocket();
                // A new ClientWebSocket reports None, which SetState maps to Disconnected.
                SetState(_socket.State);
                // A zero interval turns off the client's automatic keep-alive pings.
                _socket.Options.KeepAliveInterval = TimeSpan.Zero;
                _socket.Options.AddSubProtocol("Tls");
                // The bearer token goes on the handshake request here and, through _headers, into
                // the headers of each OutgoingMessage sent later.
                _socket.Options.SetRequestHeader(Authorization, "Bearer " + authToken);
                await _socket.ConnectAsync(new Uri(url), _localCancellationTokenSource.Token);
                SetState(_socket.State);
                // Only a successful open resets the backoff, so failures in a row keep lengthening
                // the wait.
                _delta = 1;
                // Receive holds this method until the peer closes the socket, the token is
                // cancelled or a receive fails; in every case control falls through to the
                // reconnect decision below.
                await Receive();
            }
            catch (WebSocketException e)
            {
                SetState(_socket?.State ?? WebSocketState.Closed);
                _logger.Error(e, "Remote Web Socket Exception. message=" + e.Message);
                // A rejected handshake surfaces as a WebException inside the WebSocketException; a
                // 401 response is reported as FailedAuthentication, though the reconnect below
                // still runs and later state changes replace it.
                if (e.InnerException != null && e.InnerException is WebException we)
                {
                    if (we.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        State = ConnectionState.FailedAuthentication;
                        _logger.Error(we, "Remote Web Socket Exception. Unauthorized. message=" + we.Message);
                    }
                }
            }
            catch (Exception e)
            {
                SetState(_socket?.State ?? WebSocketState.Closed);
                _logger.Error(e, "Remote Web Socket Exception. message=" + e.Message);
            }

            // A live, uncancelled token source means no stop was requested, so the connection is
            // retried; Close cancels and nulls the source to end the loop.
            if (_localCancellationTokenSource != null && !_localCancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // Example: with _delta at 3 the wait is min(30, 6) = 6 s; cancelling the token
                    // during the wait throws here and ends the loop as Disconnected.
                    await Task.Delay(TimeSpan.FromSeconds(Math.Min(30, 2 * _delta)),
                        _localCancellationTokenSource.Token);
                }
                catch (Exception e)
                {
                    State = ConnectionState.Disconnected;
                    _logger.Error(e, "Remote Web Socket. Connection closed. Message=" + e.Message);
                    return false;
                }
                _delta++;
                // The recursive call's own result is ignored; when it returns, this level reports
                // Disconnected and false as well.
                await Connect(url, authToken);
            }
            else if (_localCancellationTokenSource != null)
            {
                SetState(_socket?.State ?? WebSocketState.Closed);
                await Close(WebSocketCloseStatus.NormalClosure);
                SetState(_socket?.State ?? WebSocketState.Closed);
            }
            State = ConnectionState.Disconnected;
            _logger.Info("Remote Web Socket. Connection closed.");
            return false;
        }

        public async Task<bool> SocketSend(OutgoingMessage message)
        {
            try
            {
                // Headers are replaced, not merged, so a resent message carries the current
                // Authorization value. Any exception, including one from a socket or token source
                // already nulled by Close, is logged and reported as false for the retry logic.
                message.Headers.Clear();
                message.Headers.Add(_headers);
                await _socket.SendAsync(new ArraySegment<byte>(message.Serialize()), WebSocketMessageType.Binary, true,
                    _localCancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Remote Web Socket Send Error. message={message}");
                return false;
            }
            return true;
        }

        public void SendMessage<T>(T message) where T : class
        {
            TryProcess(message, SocketSend);
        }

        /// <summary>
        /// Can be called when nothing is open: the null checks skip the parts that no longer exist.
        /// </summary>
        public async Task Close(WebSocketCloseStatus closeStatus)
        {
            //Stop retries and clear retry list as user invokes close manually.
            _queue.Enqueue(() =>
            {
                foreach (var retry in _messageRetries)
                    retry.StopRetry();
                _messageRetries.Clear();
            });

            // Closing is shown only while leaving a non-disconnected state, so an already
            // disconnected adapter never flips to Closing.
            if (State != ConnectionState.Disconnected)
                State = ConnectionState.Closing;
            if (_localCancellationTokenSource != null && !_localCancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // The close status name doubles as the close description; errors, such as
                    // closing a socket that never opened, are ignored because the socket is
                    // discarded anyway.
                    await _socket.CloseAsync(closeStatus, closeStatus.ToString(), _localCancellationTokenSource.Token);
                }
                catch { }
            }
            if (_localCancellationTokenSource != null)
            {
                // Cancelling ends the Receive loop and any reconnect wait in Connect; the null
                // field then stops Connect from reconnecting.
                _localCancellationTokenSource.Cancel();
                _localCancellationTokenSource.Dispose();
                _localCancellationTokenSource = null;
            }
            _socket?.Dispose();
            _socket = null;
            State = ConnectionState.Disconnected;
        }

        public async Task LogOff()
        {
            // StopQueue clears the started flag, so queued sends and retries that run after it are
            // dropped, and Close then ends the connection loop.
            StopQueue();
            await Close(WebSocketCloseStatus.NormalClosure);
        }

        private async Task Receive()
        {
            // Fragments arrive through a 2048-byte buffer and are gathered in a MemoryStream until
            // EndOfMessage, so larger messages are reassembled before deserialising.
            var buffer = new ArraySegment<byte>(new byte[2048]);
            while (!_localCancellationTokenSource.IsCancellationRequested)
            {
                using (var ms = new MemoryStream())
                {
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await _socket.ReceiveAsync(buffer, _localCancellationTokenSource.Token);
                        ms.Write(buffer.Array, buffer.Offset, result.Count);
                    }
                    while (!result.EndOfMessage);

                    // A close frame only leaves the loop; Connect then treats it like any other
                    // drop and schedules a reconnect.
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        _logger.Info("Remote Web Socket. Remote Close Requested.");
                        break;
                    }
                    else if (result.MessageType == WebSocketMessageType.Binary)
                    {
                        IncomingMessage message = ms.ToArray().DeSerialize<IncomingMessage>();
                        BreakupEvents(message);
                    }
                    else if (result.MessageType == WebSocketMessageType.Text)
                    {
                        // Text frames are not handled as messages; they are decoded as UTF-8 only
                        // to be logged.
                        ms.Seek(0, SeekOrigin.Begin);
                        using (var reader = new StreamReader(ms, Encoding.UTF8))
                        {
                            var text = await reader.ReadToEndAsync();
                            _logger.Error($"Remote Web Socket Error. Unexpected message format. data={text} result={result.MessageType}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first non-null part in the order InitiateCall, ReleaseCall,
        /// ActiveStatusRequest, Reject is handled, and a message with none set is ignored. Events
        /// fire on the receiving task, so Receive waits until handlers return.
        /// </summary>
        private void BreakupEvents(IncomingMessage message)
        {
            if (message.InitiateCall != null)
            {
                InitiateCallEvent?.Invoke(this, new Event.InitiateCallEventArgs { InitiateCall = message.InitiateCall });
            }
            else if (message.ReleaseCall != null)
            {
                ReleaseCallEvent?.Invoke(this, new Event.ReleaseCallEventArgs { ReleaseCall = message.ReleaseCall });
            }
            else if (message.ActiveStatusRequest != null)
            {
                ActiveCallsRequestEvent?.Invoke(this, new Event.ActiveCallsRequestEventArgs { ActiveStatusRequest = message.ActiveStatusRequest });
            }
            else if (message.Reject != null)
            {
                _logger.Error($"Remote Web Socket Error. Reject Message Received. message={message.Reject}");
            }
        }

        /// <summary>
        /// Maps the socket's own state onto ConnectionState; CloseSent and CloseReceived only yield
        /// Closing while not already Disconnected, matching the rule in Close.
        /// </summary>
        void SetState(WebSocketState socketState)
        {
            switch (socketState)
            {
                case WebSocketState.Connecting:
                    State = ConnectionState.Connecting;
                    break;

                case WebSocketState.Open:
                    State = ConnectionState.Connected;
                    break;

                case WebSocketState.CloseSent:
                case WebSocketState.CloseReceived:
                    if (State != ConnectionState.Disconnected)
                        State = ConnectionState.Closing;
                    break;

                case WebSocketState.None:
                case WebSocketState.Closed:
                case WebSocketState.Aborted:
                    State = ConnectionState.Disconnected;
                    break;
            }
        }

        /// <summary>
        /// Wraps a CallStatus, RejectMessage or ActiveStatus in an OutgoingMessage and hands the
        /// send to _queue. Inside the queued action nothing is sent unless the queue is started and
        /// the state is Connected; such messages are dropped, not kept for later.
        /// </summary>
        private void TryProcess<T>(T message, Func<OutgoingMessage, Task<bool>> invoke) 
        {
            var outGoingMessage = new OutgoingMessage();
            if (message is CallStatus status)
            {
                outGoingMessage.CallStatus = status;
            }
            else if (message is RejectMessage rejectMessage)
            {
                outGoingMessage.Reject = rejectMessage;
            }
            else if (message is ActiveStatus activeStatus)
            {
                outGoingMessage.ActiveStatus = activeStatus;
            }
            else
            {
                _logger.Error("Remote Web Socket Error. Invalid Message. message=" + message);
            }

            _queue.Enqueue(() =>
            {
                if (!_isQueueStarted || State != ConnectionState.Connected)
                    return;

                // A newer status for the same C9RefNumber supersedes an older one still being
                // retried, so a stale status is not resent after a fresher one.
                if (outGoingMessage.CallStatus != null)
                {
                    var current = _messageRetries.FirstOrDefault(r =>
                        r.RetryMessageType == RetryMessageType.CallStatus &&
                        r.Message.CallStatus.ConnectionId.C9RefNumber == outGoingMessage.CallStatus.ConnectionId.C9RefNumber);

                    if (current != null)
                    {
                        current.StopRetry();
                        _messageRetries.Remove(current);
                    }
                }
                else if (outGoingMessage.ActiveStatus != null)
                {
                    // An active-status snapshot drops every pending CallStatus retry; ToList
                    // copies the matches before they are removed from the list being enumerated.
                    foreach (var retry in _messageRetries.Where(r => r.RetryMessageType == RetryMessageType.CallStatus).ToList())
                    {
                        retry.StopRetry();
                        _messageRetries.Remove(retry);
                    }
                }

                //Try send message.
                var retryMessage = new Model.MessageRetry(outGoingMessage, this);
                // The message is tracked before sending so that Close, StopQueue or a superseding
                // message can cancel it while the send is in flight.
                _messageRetries.Add(retryMessage);

                // The completion is pushed back onto _queue rather than handled in the
                // continuation, keeping every access to _messageRetries inside queued actions.
                SocketSend(outGoingMessage).ContinueWith(r =>
                {
                    _queue.Enqueue(() =>
                    {
                        // If the entry was removed meanwhile, by a superseding message or by Close
                        // or StopQueue, the send result is ignored.
                        if (_messageRetries.Contains(retryMessage))
                        {
                            if (!r.Result)
                            {
                                // A failed send schedules a retry; when StartRetry refuses because
                                // the limit is reached or the retry was stopped, the entry is
                                // dropped just like after a success.
                                if (retryMessage.StartRetry())
                                    return;
                            }

                            retryMessage.StopRetry();
                            _messageRetries.Remove(retryMessage);
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Starts the shared queue once and sets the started flag from inside a queued action, the
        /// counterpart of StopQueue.
        /// </summary>
        private void StartQueue()
        {
            if (!_queue.IsStarted)
            {
                _queue.Start();
            }

            _queue.Enqueue(() =>
            {
                if (!_isQueueStarted)
                    _isQueueStarted = true;
            });
        }

        private void StopQueue()
        {
            _queue.Enqueue(() =>
            {
                //Stop retries and clear retry list as user invokes close manually.
                _isQueueStarted = false;
                foreach (var retry in _messageRetries)
                    retry.StopRetry();
                _messageRetries.Clear();
            });
        }

        /// <summary>
        /// Called by MessageRetry once its delay has elapsed. It resends only entries still tracked
        /// and only while started and Connected; if skipped while disconnected, nothing new is
        /// scheduled and the entry stays listed until cleared or superseded.
        /// </summary>
        public void RetryProcess(IMessageRetry retryMessage)
        {
            _queue.Enqueue(() =>
            {
                if (!_isQueueStarted || State != ConnectionState.Connected)
                    return;

                if (_messageRetries.Contains(retryMessage))
                {
                    SocketSend(retryMessage.Message).ContinueWith(r =>
                    {
                        _queue.Enqueue(() =>
                        {
                            if (_messageRetries.Contains(retryMessage))
                            {
                                if (!r.Result)
                                {
                                    //Call has happened and still result is false then retry.
                                    if (retryMessage.StartRetry())
                                        return;
                                }
                                retryMessage.StopRetry();
                                _messageRetries.Remove(retryMessage);
                            }
                        });
                    });
                }
            });
        }

        public void Dispose()
        {
        }
    }
}
