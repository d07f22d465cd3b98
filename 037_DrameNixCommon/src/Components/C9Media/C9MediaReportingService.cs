/*
 * Watches a VDI recording transmit service and copies its logs into this application's log. In
 * VdiInOffice mode, OnLogin starts a background loop that checks the service's heartbeat through
 * the ServiceProxyWrappper singleton every 12 seconds. When the heartbeat is good, the loop
 * fetches the service's JSON logs and writes each one through NLog. When it fails, the loop tries
 * one disconnect-and-reconnect, and publishes a LogOff event if the heartbeat still fails. The
 * loop runs until the token source it was started with is cancelled by OnLogOff or a later
 * OnLogin. IsTransmitServiceRunning is a separate check that combines the Windows service state
 * with the proxy channel status.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using MineTra.Contracts;
using C9RecordingTransmitContract;
using NLog;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Events;

namespace DrameNix.Common.Components.C9Media
{
    public class C9MediaReportingService : IC9MediaReportingService
    {
        private readonly ITaskFactory _taskFactory;
        private readonly IGatewayService _gatewayService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IContainerProvider _containerProvider;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Resolved from the container on the first reconnect, then reused for every later
        /// reconnect.
        /// </summary>
        private IC9RpcClient _c9RpcClient;
        private CancellationTokenSource _cancellationTokenSource;
        private const int WaitTimeInSecs = 12;
        /// <summary>
        /// Compared exactly against each installed service's ServiceName in GetWindowsService.
        /// </summary>
        private const string TransmitWindowsService = @"VDIRecordingTransmitService";

        /// <summary>
        /// Text carried by the LogOffMessage that is published when neither the heartbeat nor the
        /// reconnect succeeds.
        /// </summary>
        public const string TrasmitServiceErrorMessage =
            @"Recording VDI Transmit Service is not running. Please contact your IT Support for assistance.";

        public C9MediaReportingService(ITaskFactory taskFactory, IGatewayService gatewayService, IEventAggregator eventAggregator, IContainerProvider containerProvider, IRecordingLocationService recordingLocationService, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _taskFactory = taskFactory;
            _gatewayService = gatewayService;
            _eventAggregator = eventAggregator;
            _containerProvider = containerProvider;
            _recordingLocationService = recordingLocationService;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        /// <summary>
        /// Returns at once in any VDI mode other than VdiInOffice, and then leaves any running loop
        /// and its token source alone.
        /// </summary>
        public void OnLogin()
        {
            if(_gatewayService.GetVdiMode() != VdiMode.VdiInOffice)
                return;

            // Cancelling and disposing the previous source stops a loop left over from an earlier
            // login, so only the newest loop keeps polling.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            // The loop captures this local reference, so it keeps watching its own source even
            // after the field is replaced or set to null.
            var localCancellationTokenSource = _cancellationTokenSource;
            _taskFactory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        // The wait comes before the first check, so the first heartbeat happens 12
                        // seconds after login. If the wait throws an AggregateException, as
                        // Task.Wait does for a cancelled task, the handler below ends the loop.
                        _taskFactory.Delay(TimeSpan.FromSeconds(WaitTimeInSecs), localCancellationTokenSource.Token).Wait();

                        // Catches a cancellation that arrives just as the delay completes.
                        if (localCancellationTokenSource?.IsCancellationRequested ?? false)
                            break;

                        if (GetTransmitServiceHeartBeat())
                        {
                            ProcessLogs();
                        }
                        else if (TransmitServiceReconnectSuccess(localCancellationTokenSource))
                        {
                            ProcessLogs();
                        }
                        else
                        {
                            Logger.Error("Trader unable to communicate with TransmitService. Logging off");
                            // The loop does not stop after publishing. It retries on every cycle
                            // until its token is cancelled.
                            _eventAggregator.GetEvent<LogOff>().Publish(new LogOffMessage(TrasmitServiceErrorMessage, false));
                        }
                    }
                    catch (AggregateException ae)
                    {
                        // Each inner exception of the flattened aggregate is logged on its own,
                        // and then polling stops until OnLogin runs again.
                        ae.Flatten().InnerExceptions.ToList().ForEach(ex => Logger.Error(ex, $"DORBEDEX Reporting service stopped, message={ex.Message}"));
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Other errors are logged and the loop goes on to the next 12-second
                        // cycle, unless its token has been cancelled.
                        Logger.Error(ex);
                        if (localCancellationTokenSource.IsCancellationRequested)
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Forces a fresh RPC connection and reports whether the heartbeat works afterwards. If the
        /// one-second pause is cancelled, the exception goes up to the loop's handlers.
        /// </summary>
        private bool TransmitServiceReconnectSuccess(CancellationTokenSource cancellationTokenSource)
        {
            if (_c9RpcClient == null)
            {
                _c9RpcClient = _containerProvider.Resolve<IC9RpcClient>();
            }
            Logger.Error("----------------------------- Starting RPC Disconnect");
            // The steps run in this order: disconnect, a one-second pause, set the recording
            // directory, then apply the RPC settings. Those settings are the client's address,
            // port and certificate plus the user's keep-alive times.
            ServiceProxyWrappper.Instance().DisconnectRpc();

            _taskFactory.Delay(TimeSpan.FromSeconds(1), cancellationTokenSource.Token).Wait();

            Logger.Error("----------------------------- Starting RPC Reconnect");
            ServiceProxyWrappper.Instance().SetRecordingDirectory(_recordingLocationService.RecordingPath);

            ServiceProxyWrappper.Instance().SetRpc(
                _c9RpcClient.GetIp(),
                _c9RpcClient.GetPort(),
                _c9RpcClient.GetCert(),
                _userPreferenceCacheService.General.KeepAliveTimeMs,
                _userPreferenceCacheService.General.KeepAliveTimeoutMs);

            Logger.Error("----------------------------- Starting Heartbeat check");
            // This one heartbeat decides whether the loop relays logs or publishes LogOff.
            return GetTransmitServiceHeartBeat();
        }

        private void ProcessLogs()
        {
      
            var logs = GetLogs();
            // Null means either the proxy returned nothing or GetLogs swallowed a read or parse
            // failure.
            if (logs == null)
            {
                Logger.Warn(@"Transmit Service - no logs received. Check service is running!");
                return;
            }

            Logger.Info($@"Transmit Service - Log Count=""{logs.Count}""");
            foreach (var log in logs)
            {
                // log date/time is supplied by AIR-DORBEDEX-Media-Stream
                // as it is when the log was written so we pass it over to transmit service
                // for logging
                Logger.Log(log.ToNLogLevel(), $@"TransmitService - LogDate=""{log.LogDate}"" Message=""{log.Message}""");
            }
        }

        private List<TransmitLog> GetLogs()
        {
            List<TransmitLog> logs = null;
            try
            {
                // The reply is JSON text. A null reply leaves the result null rather than an empty
                // list.
                var logsJson = ServiceProxyWrappper.Instance().GetLogs();
                if (logsJson != null)
                {
                    logs = JsonConvert.DeserializeObject<List<TransmitLog>>(logsJson);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the caller sees null.
                Logger.Error(e, $@"An error occured while reading transmit logs, message=""{e.Message}""");
            }
            return logs;
        }

        public bool IsTransmitServiceRunning()
        {
            var service = GetWindowsService();
            var serviceProxyStatus = ServiceProxyWrappper.Instance().CheckChannelStatus();
            Logger.Info($@"Transmit service status - {TransmitWindowsService} Windows Service Running={service?.Status}, Service Proxy Status={serviceProxyStatus}");
            // Both statuses are fetched before they are combined. A missing service gives a null
            // status, which is not equal to Running, so the result is false.
            return (service?.Status == ServiceControllerStatus.Running) & serviceProxyStatus;
        }

        private ServiceController GetWindowsService()
        {
            // Takes the first installed service whose name matches exactly, or null if there is
            // none.
            return ServiceController.GetServices().FirstOrDefault(p => p.ServiceName == TransmitWindowsService);
        }

        private bool GetTransmitServiceHeartBeat()
        {
            try
            {
                var heartBeatItem = ServiceProxyWrappper.Instance().CheckHeartBeat();
                Logger.Info(
                    $@"Transmit service - Is RPC Running={heartBeatItem?.IsRpcRunning ?? false}, RPC Channel Status={heartBeatItem?.ChannelState}, FileIoErrors={heartBeatItem?.IsIoError}");
                // A null heartbeat item counts as not running. Any exception also gives false.
                return heartBeatItem?.IsRpcRunning ?? false;
            }
            catch (Exception e)
            {
                Logger.Error(e, $@"An error occured while transmit service heartbeat, message=""{e.Message}""");
            }

            return false;
        }

        public void OnLogOff()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            // Setting the field to null lets a later OnLogin skip cancelling a source that is
            // already disposed.
            _cancellationTokenSource = null;
        }
    }
}
