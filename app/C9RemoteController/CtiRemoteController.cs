/*
 * Wraps a CtiWebSocketAdapter created in the constructor and forwards every call to it, so callers
 * depend only on ICtiRemoteController. Connect must run before events flow: it copies this
 * object's current event subscribers onto the adapter's events, and Close or LogOff detach them
 * once the adapter finishes.
 */
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;
using C9RemoteContracts;
using C9RemoteContracts.Event;
using C9RemoteCtiSocket;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using NLog;

namespace C9RemoteController
{
    public class CtiRemoteController : ICtiRemoteController
    {
        /// <summary>
        /// All work goes through this one adapter, built once and reused across reconnects.
        /// </summary>
        private readonly ICtiRemoteController _adapter;

        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public CtiRemoteController(IConcurrentActionQueueFactory concurrentActionQueueFactory,
            IApplicationParameters applicationParameters)
        {
            _adapter = new CtiWebSocketAdapter(concurrentActionQueueFactory, applicationParameters);
        }

        public event EventHandler<InitiateCallEventArgs> InitiateCallEvent;
        public event EventHandler<ConnectionStateEventArgs> ConnectionStateEvent;
        public event EventHandler<ReleaseCallEventArgs> ReleaseCallEvent;
        public event EventHandler<ActiveCallsRequestEventArgs> ActiveCallsRequestEvent;
        
        public async Task<bool> Connect(string url, string authToken)
        {
            // Removing before adding keeps a reconnect from attaching the same handler list twice.
            // Each event value is copied when these lines run, so handlers subscribed to this
            // controller afterward reach the adapter only on the next Connect.
            _adapter.InitiateCallEvent -= InitiateCallEvent;
            _adapter.ConnectionStateEvent -= ConnectionStateEvent;
            _adapter.ReleaseCallEvent -= ReleaseCallEvent;
            _adapter.ActiveCallsRequestEvent -= ActiveCallsRequestEvent;

            _adapter.InitiateCallEvent += InitiateCallEvent;
            _adapter.ConnectionStateEvent += ConnectionStateEvent;
            _adapter.ReleaseCallEvent += ReleaseCallEvent;
            _adapter.ActiveCallsRequestEvent += ActiveCallsRequestEvent;

            return await _adapter.Connect(url, authToken);
        }

        public void SendMessage<T>(T message) where T : class
        {
            _adapter.SendMessage(message);
        }

        public async Task Close(WebSocketCloseStatus closeStatus)
        {
            // Detaching happens after the await, so if the adapter's Close throws, the handlers
            // stay attached to the adapter.
            await _adapter.Close(closeStatus);
            _adapter.InitiateCallEvent -= InitiateCallEvent;
            _adapter.ConnectionStateEvent -= ConnectionStateEvent;
            _adapter.ReleaseCallEvent -= ReleaseCallEvent;
            _adapter.ActiveCallsRequestEvent -= ActiveCallsRequestEvent;
        }

        public async Task LogOff()
        {
            await _adapter.LogOff();
            _adapter.InitiateCallEvent -= InitiateCallEvent;
            _adapter.ConnectionStateEvent -= ConnectionStateEvent;
            _adapter.ReleaseCallEvent -= ReleaseCallEvent;
            _adapter.ActiveCallsRequestEvent -= ActiveCallsRequestEvent;
        }

        public void RetryProcess(IMessageRetry retryMessage)
        {
            _adapter.RetryProcess(retryMessage);
        }
    }
}
