/*
 * Keeps the CTI websocket alive with application-level pings and restarts the remote controller
 * when pongs stop arriving. A connected state starts a periodic timer and a disconnected state
 * stops it. Each tick compares the time since the last pong with the allowed wait, then either
 * sends a ping with a fresh correlation ID or stops the timer and requests a restart. A pong only
 * refreshes the timestamp; a correlation mismatch is logged but does not affect the timeout.
 */
using System;
using System.Threading;
using C9Logging.Contracts;
using C9RemoteContracts;
using C9RemoteContracts.Model;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using DrameNix.Contracts.Common;
using ITimer = DrameNix.Contracts.Common.ITimer;

namespace QuabeVia.Components.RemoteControl.Services
{
    public sealed class CtiHeartbeatService: ICtiHeartbeatService, IDisposable
    {
        private readonly ILogService _logService;
        private readonly ITimerFactory _timerFactory;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Wrapped in Lazy, so the manager is obtained only when a ping is sent or a restart
        /// requested.
        /// </summary>
        private readonly Lazy<IRemoteControllerManager> _remoteControllerManager;

        private DateTime _lastPongReceivedTime;
        private ITimer _heartbeatTimer;
        /// <summary>
        /// A pong arriving before any ping has been sent is logged as a mismatch against this
        /// initial value.
        /// </summary>
        private string _lastSentCorrelationId = "<empty>";

        public CtiHeartbeatService(
            ILogService logService,
            ITimerFactory timerFactory,
            Lazy<IRemoteControllerManager> remoteControllerManager,
            IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            _timerFactory = timerFactory;
            _remoteControllerManager = remoteControllerManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public void OnConnectionStateChanged(ConnectionState newState)
        {
            // Other connection states leave the timer as it is.
            switch (newState)
            {
                case ConnectionState.Disconnected:
                    StopHeartbeat();
                    break;
                case ConnectionState.Connected:
                    StartHeartbeat();
                    break;
            }
        }

        public void OnPongReceived(string correlationId)
        {
            _lastPongReceivedTime = DateTime.UtcNow;
            if (correlationId != _lastSentCorrelationId)
            {
                _logService.Info($"CTI heartbeat received pong with different correlationId than last sent. Received:{correlationId ?? "null"}, Expected:{_lastSentCorrelationId}", Loggers.Hidden);
            }
        }

        private void StartHeartbeat()
        {
            // Stopping first means a repeated Connected state replaces the timer instead of adding
            // a second one.
            StopHeartbeat();

            var misc = _userPreferenceCacheService.Misc;
            // The interval has a 20-second floor and the wait is at least twice the interval; for
            // example, a 10-second preference gives 20 s, and a 30-second wait preference becomes
            // max(30, 40) = 40 s.
            var heartBeatInterval = TimeSpan.FromSeconds(Math.Max(misc.CtiWebSocketApplicationHeartBeatSecs, 20));
            var preferenceMaxWaitInterval =
                TimeSpan.FromSeconds(Math.Max(misc.CtiWebSocketApplicationMissedHeartBeatMaxWaitSecs,
                    heartBeatInterval.TotalSeconds * 2));
            // Resetting here gives the new connection a full wait before the first tick can time
            // out.
            _lastPongReceivedTime = DateTime.UtcNow; //start the timeout clock
            _heartbeatTimer = _timerFactory.Create(SendPing, preferenceMaxWaitInterval, heartBeatInterval, heartBeatInterval );
        }

        private void StopHeartbeat()
        {
            _heartbeatTimer?.Dispose();
            _heartbeatTimer = null;
        }

        private void SendPing(object timeoutObject)
        {
            var timeNow = DateTime.UtcNow;
            var elapsedSinceLastPong = timeNow - _lastPongReceivedTime;
            // The timer's state object is the maximum wait passed to the factory at creation.
            var timeoutTimeSpan = (TimeSpan) timeoutObject;

            if (elapsedSinceLastPong <= timeoutTimeSpan)
            {
                _lastSentCorrelationId = Guid.NewGuid().ToString();
                _remoteControllerManager.Value.Send(new DrariRia.Dto.HeartBeatPing { HeartBeatCorrelationId = _lastSentCorrelationId });
                return;
            }

            _logService.Warn($"CTI heartbeat pong not received for {elapsedSinceLastPong.TotalSeconds:F0} seconds (timeout is {timeoutTimeSpan.TotalSeconds}s). Last sent correlationId:{_lastSentCorrelationId}. Reconnecting...");
            // The timer is disposed before Restart is requested, so the heartbeat stays off until
            // a later Connected state starts it again.
            StopHeartbeat();
            _remoteControllerManager.Value.Restart();
        }

        public void Dispose()
        {
            _heartbeatTimer?.Dispose();
        }
    }
}
