/*
 * Keeps the shared-object gateway session alive. Gateway exceptions, gateway disconnect events and
 * VDI client disconnect events all lead to TryGatewayReconnect. That method logs out, then
 * repeatedly waits and logs back in until the login strategy reports LoggedInGateway or the access
 * token manager becomes inactive. Non-VDI retries use a growing delay, while VDI retries first try
 * to reestablish VDI mode. A failed reconnect exits the application, and a gateway force logout
 * exits it at once. The triggers are all delivered on the UI thread, and _reconnectInProgress
 * keeps a single reconnect loop running at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.UserInterfaceControl;
using QuabeVia.Components.Authentication.LoginServices;
using Prism.Events;

namespace QuabeVia.Components.Authentication
{
    public class GatewayConnectionManager : IGatewayConnectionManager, IDisposable
    {
        /// <summary>
        /// Non-VDI retry delay grows by this step per attempt and is capped at
        /// WebsocketExceptionWaitTimeMsecMax.
        /// </summary>
        private const int WebsocketExceptionWaitTimeMsec = 2000;
        private const int WebsocketExceptionWaitTimeMsecMax = 45000;
        private readonly ILogService _logService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ITaskFactory _taskFactory;
        private readonly ILoginManager _loginManager;
        private readonly IGatewayService _gatewayService;
        private readonly IAccessTokenManager _accessTokenManager;
        private readonly IUserInterfaceControlService _userInterfaceControlService;
        private readonly IVdiModeService _vdiModeService;
        /// <summary>
        /// Set before the first await in TryGatewayReconnect and cleared in its finally block.
        /// </summary>
        private bool _reconnectInProgress;
        private int _gatewayExceptionWaitTime;

        public GatewayConnectionManager(ILogService logService,
            IEventAggregator eventAggregator,
            IDispatcherProvider dispatcherProvider,
            ITaskFactory taskFactory,
            ILoginManager loginManager,
            IGatewayService gatewayService,
            IAccessTokenManager accessTokenManager,
            IUserInterfaceControlService userInterfaceControlService,
            IVdiModeService vdiModeService)
        {
            _logService = logService;
            _eventAggregator = eventAggregator;
            _dispatcherProvider = dispatcherProvider;
            _taskFactory = taskFactory;
            _loginManager = loginManager;
            _gatewayService = gatewayService;
            _accessTokenManager = accessTokenManager;
            _userInterfaceControlService = userInterfaceControlService;
            _vdiModeService = vdiModeService;
            _reconnectInProgress = false;

            // Both handlers are attached here, so they are live for as long as this instance
            // exists.
            _gatewayService.Exception += OnGatewayException;
            _gatewayService.ForceLogout += OnGatewayForcelogout;

            _eventAggregator.GetEvent<DrameNix.Common.Events.GatewayDisconnectEvent>().Subscribe(
                () => TryGatewayReconnect(false), ThreadOption.UIThread);

            _eventAggregator.GetEvent<DrameNix.Common.Events.VdiClientDisconnectEvent>().Subscribe(
                () => TryGatewayReconnect(true), ThreadOption.UIThread);
        }

        public void Dispose()
        {
            _gatewayService.Exception -= OnGatewayException;
        }

        private void OnGatewayException(string message)
        {
            _logService.Error("Failed to connect to shared object server: " + message + ". Retrying.");

            // The reconnect is queued on the dispatcher, so exceptions raised on other threads
            // join the UI-thread triggers.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () => await TryGatewayReconnect(false)));
        }

        private void OnGatewayForcelogout(string message)
        {
            _logService.Error("Media force logout trader because: " + message + ".");

            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
                await _userInterfaceControlService.ExitApplicationAsync(ExitFrom.RemoteForceLogout)));
        }

        private async Task WaitUntilNextAttempt(bool isVdi)
        {
            if (!isVdi)
            {
                // The delay is reset to 0 at the start of each reconnect, so the waits run 2000,
                // 4000, … 44000 ms. From the 23rd attempt on, each wait is capped at 45000 ms.
                _gatewayExceptionWaitTime = Math.Min(_gatewayExceptionWaitTime + WebsocketExceptionWaitTimeMsec, WebsocketExceptionWaitTimeMsecMax);

                await _taskFactory.Delay(TimeSpan.FromMilliseconds(_gatewayExceptionWaitTime));
            }
            else if (!await _vdiModeService.ReestablishVdiModeAsync(CancellationToken.None))
            {
                _logService.Error($"Failed to reestablish VDI mode. Exiting application.");
                await _userInterfaceControlService.ExitApplicationAsync(ExitFrom.VdiClientDisconnect);
            }
        }

        private async Task TryGatewayReconnect(bool isVdiDisconnect)
        {
            // A second trigger arriving while a reconnect runs is only logged, so overlapping
            // disconnect events never start parallel logout and login loops.
            if (_reconnectInProgress)
            {
                _logService.Info($"Gateway reconnection already in progress - ignoring (isVdi={isVdiDisconnect})");
                return;
            }

            _reconnectInProgress = true;
            _gatewayExceptionWaitTime = 0;
            string message = isVdiDisconnect ? "VDI connection lost" : "Gateway connection lost";

            _logService.Kpi("User lost connection to " + (isVdiDisconnect ? "VDI" : "SO"));

            try
            {
                _loginManager.IsGatewayDisconnect = true;
                _loginManager.IsVDIDisconnect = isVdiDisconnect;

                // A logout that times out shuts the application down synchronously on the
                // dispatcher.
                if (await _loginManager.DoLogout(message) == LoginServices.LogoffSteps.LogOffResult.TimedOut)
                {
                    _logService.Error("DoLogout timed out during Gateway Reconnect. Shutting Down");

                    _dispatcherProvider.Dispatcher.Invoke(() => { _userInterfaceControlService.ShutDownApplication(ExitFrom.LogoffWarningTimeOut); });
                }

                // Each pass waits and then logs in again. The loop stops once the strategy reports
                // LoggedInGateway or the access token is no longer active, such as after a logout
                // elsewhere.
                while (_accessTokenManager.IsActive && !_loginManager.LoginStrategy.GetLoginStatus().HasFlag(LoginServices.LoginSteps.LoginStatus.LoggedInGateway))
                {
                    await WaitUntilNextAttempt(isVdiDisconnect);
                    await _loginManager.DoLogin(message, true);
                }

                _logService.Kpi("User automatically reconnected to " + (isVdiDisconnect ? "VDI" : "SO"));
            }
            catch (Exception ex)
            {
                _logService.Error($"Exception during Gateway Reconnect. Shutting Down. Exception: {ex}");
                _dispatcherProvider.Dispatcher.Invoke(() => { _userInterfaceControlService.ShutDownApplication(ExitFrom.LogoffUnexpectedError); });
            }
            finally
            {
                // Cleared in finally so that a later disconnect can start a new reconnect even
                // after an exception.
                _loginManager.IsGatewayDisconnect = false;
                _loginManager.IsVDIDisconnect = false;
                _reconnectInProgress = false;
            }

            // Runs after the flags are cleared. If the gateway login was not reached, the app
            // exits with a VDI or shared-object disconnect reason.
            if (!_loginManager.LoginStrategy.GetLoginStatus().HasFlag(LoginServices.LoginSteps.LoginStatus.LoggedInGateway))
            {
                await _userInterfaceControlService.ExitApplicationAsync(isVdiDisconnect ? ExitFrom.VdiClientDisconnect : ExitFrom.SharedObjectServerDisconnect);
            }
        }
    }
}
