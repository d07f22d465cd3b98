/*
 * Runs login, relogin, logoff and cancel for the login screen and hands each operation to the
 * ILoginStrategy that Initialize gets from the factory. Initialize must run first, because most
 * members read LoginStrategy and the shared CancellationTokenSource that it creates. DoLogin and
 * Initialize each replace that token source, Cancel signals it, and DoLogout passes its token to
 * access-token validation. LogOff and ReLogin events from the event aggregator feed DoLogout and
 * DoRelogin after a log entry with recording upload counts. The strategy's progress state decides
 * whether a logout runs at all and which path a relogin takes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.Authentication.LoginServices.Strategy;

namespace QuabeVia.Components.Authentication.LoginServices
{
    public class LoginManager : BindableBase, ILoginManager, ILoginHelper
    {
        private readonly ILogService _logService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IConnectionProvider _connectionProvider;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IEventAggregator _eventAggregator;
        private readonly IGatewayService _gatewayService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly ILogonLogoffServiceApi _logonLogoffServiceApi;
        private readonly ILoginFactory _loginFactory;
        private readonly IAccessTokenManager _accessTokenManager;
        /// <summary>
        /// Delay in milliseconds for DoLoopbackTest, read from the application parameters; zero or
        /// less turns the test off.
        /// </summary>
        private readonly int _loopback;
        private readonly ITaskFactory _taskFactory;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Shared by login, cancel and logout; replaced on each DoLogin or Initialize and null
        /// until one of them runs.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private bool _highlightForgotPassword;
        private bool _isGatewayDisconnect;
        private bool _isVDIDisconnect;
        /// <summary>
        /// Null until Initialize assigns it; the command handlers and event handlers all go through
        /// it.
        /// </summary>
        private ILoginStrategy _loginStrategy;

        public TimeSpan LoginWaitTime { get; set; } = TimeSpan.FromSeconds(20);
        public TimeSpan CachedLoginWaitTime { get; set; } = TimeSpan.FromSeconds(5);

        public LoginManager(ILogService logService,
	        IApplicationSettingsCacheService applicationSettingsCacheService,
	        IUserPreferenceCacheService userPreferenceCacheService,
	        IDispatcherProvider dispatcherProvider,
            ITaskFactory taskFactory,
            IApplicationParameters applicationParameters,
            IGatewayService gatewayService,
            IEventAggregator eventAggregator,
	        IConnectionProvider connectionProvider,
            ILoginDataManager loginDataManager,
            ILogonLogoffServiceApi logonLogoffServiceApi,
            ILoginFactory loginFactory,
            IAccessTokenManager accessTokenManager,
			DrameNix.Common.Components.RecordingIndicator.IRecordingIndicatorService recordingIndicatorService,
			DrameNix.Common.Components.OS.ISystemService systemService)
        {
            _logService = logService;
            _loopback = applicationParameters.Loopback;

            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _dispatcherProvider = dispatcherProvider;
            _taskFactory = taskFactory;
            _applicationParameters = applicationParameters;
            _gatewayService = gatewayService;
            _loginDataManager = loginDataManager;
            _logonLogoffServiceApi = logonLogoffServiceApi;
            _loginFactory = loginFactory;
            _eventAggregator = eventAggregator;
            _connectionProvider = connectionProvider;
            _accessTokenManager = accessTokenManager;

            // Settings are loaded before DetermineLoginType, because it reads LoginSettings from
            // this cache.
            applicationSettingsCacheService.Load();

			// Fixed for the lifetime of the manager; later changes to the settings do not change
			// the login type.
			LoginType = DetermineLoginType(applicationSettingsCacheService.LoginSettings, applicationParameters);

            // Handled on the UI thread; the final true keeps the handler's reference alive, so the
            // subscription does not depend on a weak reference to this lambda.
            eventAggregator.GetEvent<LogOff>().Subscribe(async (s) =>
            {
                // Unless the event asks for the message to be cleared, its text is published with
                // the flag set to true before the logout starts.
                if (!s.ClearMessage)
                {
                    _loginStrategy.LoginStateContextPublisher.Publish(s.Message, true);
                }

				new LogEventBuilder(_logService)
					.Message($"Compliance Report on Trader Shell Logoff: {s.Message}")
					.Property("TotalRecordings", recordingIndicatorService.PendingUploadCount.ToString())
					.Property("ProcessingRecordings", recordingIndicatorService.ProcessingUploadCount.ToString())
					.Property("MachineName", systemService.GetMachineName())
					.Info();

				// Uses tryCancel true, so the strategy may cancel a login that is still running;
				// clearMessage comes from the event.
				await DoLogout(s.Message, true, s.ClearMessage);
            }, ThreadOption.UIThread, true);

            // Runs on a background thread, so DoRelogin is marshalled to the dispatcher: DoLogin
            // and Cancel log an error and return when called off the UI thread.
            eventAggregator.GetEvent<ReLogin>().Subscribe((s) =>
            {
				new LogEventBuilder(_logService)
					.Message($"Compliance Report on Trader Shell Relogin: {s}")
					.Property("TotalRecordings", recordingIndicatorService.PendingUploadCount.ToString())
					.Property("ProcessingRecordings", recordingIndicatorService.ProcessingUploadCount.ToString())
					.Property("MachineName", systemService.GetMachineName())
					.Info();
				
				_dispatcherProvider.Dispatcher.BeginInvoke(new Func<Task>(() => DoRelogin(s)));
            }, ThreadOption.BackgroundThread, true);

            // The async lambda becomes an async void handler, so the command returns when DoLogin
            // reaches its first await.
            LoginCommand = new DelegateCommand(async () =>
            {
                await DoLogin();
            });
            CancelCommand = new DelegateCommand(() =>
            {
                Cancel("User Cancelled");
            });

            ForgotPasswordCommand = new DelegateCommand(OnForgotPassword);
            QuitCommand = new DelegateCommand(OnQuit);
        }

        public string CancelReason { get; set; }

        public InitializedLoginState LoginType { get; }

        /// <summary>
        /// Only SP and IdP logins count as external, and Initialize disables them when no browser
        /// can be launched.
        /// </summary>
        public bool IsLoginExternal => LoginType == InitializedLoginState.WithSp || LoginType == InitializedLoginState.WithIdp;

        /// <summary>
        /// Checks run in priority order: IWA, then SP-initiated SSO, then a non-empty SsoToken,
        /// then traditional login. For example, if both IwaEnabled and SpInitiatedSsoEnabled are
        /// true, the result is WithIwa.
        /// </summary>
        private static InitializedLoginState DetermineLoginType(LoginSettings loginSettings, IApplicationParameters applicationParameters)
        {
            if (loginSettings.IwaEnabled)
            {
                return InitializedLoginState.WithIwa;
            }

            if (loginSettings.SpInitiatedSsoEnabled)
            {
                return InitializedLoginState.WithSp;
            }

            if (!string.IsNullOrEmpty(applicationParameters.SsoToken))
            {
                return InitializedLoginState.WithIdp;
            }

            return InitializedLoginState.WithTraditionalLogin;
        }

        public bool IsLoggingOut()
        {
            return LoginStrategy.GetLoginProgressState() == Context.LoginProgressState.LoggingOut;
        }

        public DelegateCommand LoginCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public void Logoff()
        {
            // DoLogout is not awaited here, so Logoff returns before the logoff steps finish;
            // isShutDown is false and the message is cleared once the logoff completes.
            DoLogout(string.Empty, true, true, false);
        }

        public void Relogin()
        {
            DoRelogin(string.Empty);
        }

        public DelegateCommand ForgotPasswordCommand { get; }

        public DelegateCommand QuitCommand { get; }

        public ILoginStrategy LoginStrategy
        {
            get => _loginStrategy;
            set => SetProperty(ref _loginStrategy, value);
        }

        public bool HighlightForgotPassword
        {
            get => _highlightForgotPassword;
            set => SetProperty(ref _highlightForgotPassword, value);
        }

        public bool IsGatewayDisconnect
        {
            get => _isGatewayDisconnect;
            set => SetProperty(ref _isGatewayDisconnect, value);
        }

        public bool IsVDIDisconnect
        {
            get => _isVDIDisconnect;
            set => SetProperty(ref _isVDIDisconnect, value);
        }

        /// <summary>
        /// message is logged and passed to the strategy; allowRetry is forwarded to TryLogin
        /// unchanged.
        /// </summary>
        public async Task DoLogin(string message = "", bool allowRetry = true)
        {
	        if (!_dispatcherProvider.Dispatcher.CheckAccess())
	        {
		        _logService.Error("Login must be started from UI thread");
		        return;
	        }

            // The strategy's state context decides whether a login may start, for example while
            // one is already running.
            if (!LoginStrategy.CanLogin())
            {
                return;
            }
			
			HighlightForgotPassword = false;

            // Any earlier run is cancelled and its source disposed before a new one is created, so
            // a login still in flight sees cancellation and cannot share the new token.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();

            _cancellationTokenSource = new CancellationTokenSource();

            // Cleared so that the reason from an earlier Cancel does not carry into this attempt.
            CancelReason = string.Empty;
            _logService.Info($"Initiating Login. {message}");
            _connectionProvider.PreLogin(_userPreferenceCacheService);
            _loginDataManager.ActivateCacheLogin = false;
			await LoginStrategy.TryLogin(this, message, allowRetry, _cancellationTokenSource);
		}

        public async Task DoRelogin(string message)
        {
            HighlightForgotPassword = false;
            // A relogin that arrives while logging in cannot log out first. Instead it marks the
            // strategy so that InvokeRelogin republishes ReLogin later, and it cancels the current
            // attempt if the strategy allows.
            var progressState = LoginStrategy.GetLoginProgressState();
			if (progressState == Context.LoginProgressState.LoggingIn)
            {
                LoginStrategy.PrepareRelogin();

                _logService.Warn("Relogin Called during Login. INVESTIGATE");
                if (LoginStrategy.CanCancel())
                {
                    Cancel(message);
                }
            }
            else
            {
                try
                {
	                // tryCancel is false and the message is cleared once the logoff completes. An
	                // exception is only logged, so login is still tried; a NotRan result from an
	                // already logged-off state also falls through to login.
	                await DoLogout(message, false, true);
                }
                catch (Exception exception)
                {
                    _logService.Error(
	                    $"Exception during Logoff on Re-login. Attempting Login. Exception: {exception}");
                }
				await DoLogin(message);
            }
        }

        /// <summary>
        /// Returns NotRan when already logged off or already logging out, so repeated logoff
        /// requests are ignored while one is in progress.
        /// </summary>
        public async Task <LogOffResult> DoLogout(string message, bool tryCancel = false, bool clearMessage = false, bool isShutDown = false, bool logoutRest = true)
        {
            if (LoginStrategy.GetLoginStatus() == LoginStatus.LoggedOff
                || IsLoggingOut()
            )
            {
                return LogOffResult.NotRan;
            }

            // Set before the strategy starts its logoff steps.
            _accessTokenManager.PendingLoginLogout = true;
			var logOffResult = await LoginStrategy.LogOff(this, isShutDown, message, logoutRest, tryCancel);

            // A result other than Completed is returned at once, skipping token validation and
            // clearing of the message.
            if (logOffResult != LogOffResult.Completed)
            {
                return logOffResult;
            }

            // After a completed logoff, a token manager that is still active has its token
            // validated. A false result makes the application exit with ExitFrom.LogoffFailure.
            if (_accessTokenManager.IsActive)
            {
               var result = await _accessTokenManager.ValidateAccessTokenAsync(_cancellationTokenSource.Token);
               if (!result)
               {
                   _logService.Error("Possibly lost 'close' message. Exiting.");
                    await _logonLogoffServiceApi.ExitAsync(ExitFrom.LogoffFailure);
               }
            }

            if (clearMessage)
            {
                LoginStrategy.LoginStateContextPublisher.Publish(string.Empty, false);
            }

            return logOffResult;
		}

        /// <summary>
        /// Resolves a new strategy on every call, so calling it again replaces the strategy and
        /// resets the published state.
        /// </summary>
        public async Task Initialize(string message = "", bool allowRetry = true)
        {
            LoginStrategy = _loginFactory.GetLoginStrategy();
			_cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();

            _cancellationTokenSource = new CancellationTokenSource();

            // External logins need a browser launch; without it login is disabled with a message
            // and InitializeAsync is never called.
            var shouldDisableLogin = IsLoginExternal && !_logonLogoffServiceApi.CanLaunchBrowser();
            // The initial state is published in a single batch: NotLoggedIn, LoggedOff, then
            // either the disable message with its flag set or an empty message.
            LoginStrategy.LoginStateContextPublisher.WithBuilder().Publish(Context.LoginProgressState.NotLoggedIn)
                .Publish(LoginStatus.LoggedOff, false)
                .Publish(
                    shouldDisableLogin
                        ? ("Single Sign-On (SSO) login is unavailable because the WebView2 component is not installed on your system. Please contact support.")
                        : string.Empty,
                    shouldDisableLogin).PublishAll();

            if (shouldDisableLogin)
            {
                return;
            }
            var initialized = await LoginStrategy.InitializeAsync(this, _cancellationTokenSource);

            // When strategy initialization fails, no auto-login is attempted.
            if (!initialized)
            {
                return;
            }

            if (LoginStrategy.CanAutoLogin())
            {
                // DoLogin is not awaited, so Initialize completes once the login has started
                // rather than when it ends.
                DoLogin(message, allowRetry);
            }
        }

        public void Cancel(string message)
        {
			if (!_dispatcherProvider.Dispatcher.CheckAccess())
			{
				_logService.Error("Login cancellation must be started from UI thread");
				return;
			}
            // Cancelling only has an effect while a login is in progress; in any other state the
            // call does nothing.
            if (LoginStrategy.GetLoginProgressState() != Context.LoginProgressState.LoggingIn)
            {
                return;
            }
			
            LoginStrategy.LoginStateContextPublisher.Publish(Context.LoginProgressState.Cancelling);
            // The reason is stored before the token is signalled, so code reacting to the
            // cancellation can already read CancelReason.
            CancelReason = message;

            _cancellationTokenSource.Cancel();
        }

        public async Task DoLoopbackTest()
        {
            // For example, with _loopback at 500 the method waits 500 ms, then publishes ReLogin
            // with "Loopback". The subscription above turns that into DoRelogin on the dispatcher.
            if (_loopback > 0)
            {
                await _taskFactory.Delay(TimeSpan.FromMilliseconds(_loopback));
                _eventAggregator.GetEvent<ReLogin>().Publish("Loopback");
            }
        }

        private void OnForgotPassword()
        {
            _logService.Kpi("User clicked the Forgot Password link on Login screen");
            _logonLogoffServiceApi.ShowView(UiViewsAtLogOn.ForgotPassword);
        }

        private void OnQuit()
        {
            _logService.Kpi("User pressed quit button during network disconnection");
            // The exit task is started without being awaited.
            _logonLogoffServiceApi.ExitAsync(ExitFrom.LogonView);
        }

        /// <summary>
        /// Maps the step's TraderLogLevel to a log call: Low to Info, Medium to Warn, High to Error
        /// (with the exception when one is attached); any other level writes nothing. For example,
        /// a null Message for step "Connect" gives "Msg not provided step=Connect resultcode=…
        /// reason".
        /// </summary>
        public static void LogMessage(ILogService logService, StepResult result, string step)
        {
            switch (result.LogMessage.TraderLogLevel)
            {
                case TraderLogLevel.Low:
                    var message =
                        $"{result.LogMessage.Message ?? "Msg not provided"} step={step} resultcode={result.ResultCode.ConvertToString()} {result.FailedReason}";
                    logService.Info(message);
                    break;
                case TraderLogLevel.Medium:
                    var message2 =
                        $"{result.LogMessage.Message ?? "Msg not provided"} step={step} resultcode={result.ResultCode.ConvertToString()} {result.FailedReason}";
                    logService.Warn(message2);
                    break;
                case TraderLogLevel.High:
                    var message3 =
                        $"{result.LogMessage.Message ?? "Msg not provided"} step={step} resultcode={result.ResultCode.ConvertToString()} {result.FailedReason}";
                    if (result.LogMessage?.Exception != null)
                    {
                        logService.Error(result.LogMessage?.Exception, message3);
                    }
                    else
                    {
                        logService.Error(message3);
                    }
                    break;
            }

            // Runs for every level, so after the call the result no longer holds the logged text
            // or exception.
            result.LogMessage = new LogMessage();
        }
    }
}
