/*
 * Runs a background re-login worker that gets a fresh auth token after a 401. A login event
 * enables the service and records whether a re-login should use single sign-on. RequestSoftRelogin
 * starts the worker. The worker posts form-encoded credentials, and on failures it waits through a
 * growing list of delays. On success it stores the new token and sets it on the HTTP connection.
 * If re-login is disabled or every retry is used up, the service flags that a full relogin is
 * required and may show a dialog. Start, stop and login changes are serialised on one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Concurrency;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace QuabeVia.Components.Authentication
{
    public class SoftLoginService : BindableBase, ISoftLoginService, ILoginAware
    {
        /// <summary>
        /// Raised on every assignment to IsAuthTokenInvalid, even when the value does not change.
        /// </summary>
        public event Action<AuthTokenInvalidChangedEventArgs> AuthTokenInvalidChanged;
        private readonly ILogService _logService;
        private readonly IConnectionProvider _connectionProvider;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAssemblyService _assemblyService;
        private readonly IRestCallErrorLogManager _restCallErrorLogManager;
        private readonly string _c9Notes;
        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Lets StopSoftLogin wake the worker early from a retry delay. Because it auto-resets,
        /// each Set releases a single WaitOne, or the next one if no wait is pending yet.
        /// </summary>
        private readonly AutoResetEvent _waitHandle;
        /// <summary>
        /// Delays between failed attempts, stepped through by _intervalPointer and reset to the
        /// first entry each time a worker starts.
        /// </summary>
        private readonly IList<TimeSpan> _waitIntervals;

        /// <summary>
        /// Cleared after re-login gives up, and set again by the next login or by a successful
        /// re-login. This keeps one exhausted run from starting another.
        /// </summary>
        private bool _allowSoftlogin;
        private CancellationTokenSource _cancellationTokenSource;
        private CancellationTokenSource _delayedSoftLoginCancellationTokenSource;
        private int _intervalPointer;
        private bool _isSsoLogin;
        private bool _running;
        private bool _softReloginEnabled;
        private Task _task;
        private bool _isAuthTokenInvalid;
        private bool _isReloginRequired;
        private IUserPreferenceCacheService _userPreferenceCacheService;
        private IAccessTokenManager _accessTokenManager;
        private readonly IApplicationParameters _applicationParameters;
        private readonly IContainerProvider _container;
        private readonly bool _isDisconnectOnComplianceLoss;
        private IGatewayService _gatewayService;
        private readonly DialogInfo _dialogInfo = new DialogInfo
        {
            Title = "Authentication Cannot Be Established",
            Message =
                "The application needs to be refreshed to allow you to access Community, Settings and Favorites features." +
                "\n" +
                "The application is unable to authenticate with Dalmemex’s services. The application will continue to allow you" +
                "\n" +
                "to make calls, but access to the Community, your Settings, and Dynamic Intercom calling is currently unavailable." +
                "\n" +
                "\n" +
                "To regain these features, please relog into the application. Prior to relogging, please check with your IT manager" +
                "\n" +
                "or Dalmemex account manager for more information on when to relogin.",
            Type = DialogType.OK
        };
        private const int ReloginIntervalInMinutes = 240;
        public const string LoginToken = "<login-token>";
        private readonly object _syncRoot = new object();

        public SoftLoginService(ILogService logService, IConnectionProvider connectionProvider,
            IUserInfoCacheService userInfoCacheService, IApplicationSettingsCacheService applicationSettingsCacheService, IEventAggregator eventAggregator,
            ITaskFactory taskFactory, IApplicationParameters applicationParameters, IContainerProvider container, IAssemblyService assemblyService, IRestCallErrorLogManager restCallErrorLogManager)
        {
            _logService = logService;
            _connectionProvider = connectionProvider;
            _userInfoCacheService = userInfoCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _eventAggregator = eventAggregator;
            _assemblyService = assemblyService;
            _restCallErrorLogManager = restCallErrorLogManager;
            _taskFactory = taskFactory;
            _applicationParameters = applicationParameters;
            _container = container;

            // Each LoginCompleted event re-reads the preferences and the SSO state through
            // OnLogin.
            eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLogin);

            _waitHandle = new AutoResetEvent(false);
            _waitIntervals = new List<TimeSpan>
            {
                TimeSpan.FromSeconds(10),
                TimeSpan.FromSeconds(30),
                TimeSpan.FromSeconds(60),
                TimeSpan.FromMinutes(5),
                TimeSpan.FromMinutes(10),
                TimeSpan.FromMinutes(30),
                TimeSpan.FromHours(1),
                TimeSpan.FromHours(2),
                TimeSpan.FromHours(6),
                TimeSpan.FromHours(12),
                TimeSpan.FromDays(1)
            };
            _c9Notes = _assemblyService.GetLoginVersion();
            // Read once at construction. If user info is not cached yet, the flag stays false for
            // the life of the service.
            _isDisconnectOnComplianceLoss = _userInfoCacheService.Value?.ReadOnlySettings.DisconnectOnComplianceLoss ?? false;
        }

        public bool IsAuthTokenInvalid
        {
            get => _isAuthTokenInvalid;
            // SetProperty raises PropertyChanged only on an actual change, but the event below
            // fires on every assignment.
            private set
            {
                SetProperty(ref _isAuthTokenInvalid, value);
                AuthTokenInvalidChanged?.Invoke(new AuthTokenInvalidChangedEventArgs() { AuthTokenInvalid = value });
            }
        }

        public void Login()
        {
            // The UserInfo argument is not used by OnLogin, so a manual Login behaves like the
            // LoginCompleted event.
            OnLogin(null);
        }

        public Task LoginAsync()
        {
            throw new NotSupportedException();
        }

        public void LogOff()
        {

            // Held so a logoff cannot run at the same time as a worker starting or a login
            // refreshing the flags.
            lock (_syncRoot)
            {
                // Resets the once-only guard in ShowRefreshDialog, so the dialog can appear again
                // in the next session.
                IsReloginRequired = false;
                _allowSoftlogin = false;

                if (_running)
                {
                    // Passing false keeps _allowSoftlogin off until the next login.
                    StopSoftLogin(false);
                }

                _delayedSoftLoginCancellationTokenSource?.Cancel();
                _delayedSoftLoginCancellationTokenSource?.Dispose();
            }
        }

        public Task LogOffAsync()
        {
            throw new NotSupportedException();
        }

        public bool IsReloginRequired
        {
            get => _isReloginRequired;
            set => SetProperty(ref _isReloginRequired, value);
        }

        private void ShowRefreshDialog()
        {
            // IsReloginRequired acts as a one-shot guard: the flags and the dialog are applied
            // once, until LogOff clears it.
            if (!IsReloginRequired)
            {
                IsAuthTokenInvalid = true;
                IsReloginRequired = true;

                // When this host parameter is non-empty, the flags are still raised but no dialog
                // is published.
                if (!string.IsNullOrEmpty(_applicationParameters.SymphonyHost))
                {
                    return;
                }

                _logService.Error("OK dialog displayed due to 401 error and soft relogin is not enabled");
                _eventAggregator.GetEvent<ShowDialog>().Publish(_dialogInfo);
            }
        }

        public void RequestSoftRelogin(string query, string content)
        {
            // With disconnect-on-compliance-loss set, a 401 never triggers re-login or the refresh
            // dialog.
            if (_isDisconnectOnComplianceLoss)
            {
                return;
            }

            lock (_syncRoot)
            {
                // Ignores 401s while a worker is already running, and also before any login or
                // after the retries have been used up.
                if (!_running && _allowSoftlogin)
                {
                    _logService.Error($"401 has occurred request_url={query} status_code=401 status_msg={content}");

                    if (!_softReloginEnabled)
                    {
                        // Runs inside the held lock, which is re-entrant. It turns off further
                        // requests before the dialog is shown.
                        StopSoftLogin(false);
                        ShowRefreshDialog();
                    }
                    else
                    {
                        _logService.Info("Soft relogin worker is requested to run");

                        // Each new run starts over at the shortest delay with a fresh cancellation
                        // source, so the previous run's cancellation does not carry over.
                        _intervalPointer = 0;
                        _cancellationTokenSource = new CancellationTokenSource();

                        _running = true;
                        _task = StartSoftLogin();
                    }
                }
            }
        }

        /// <summary>
        /// Never throws. Any exception, including cancellation of the post, comes back as Status 0,
        /// which the worker handles like any non-OK reply.
        /// </summary>
        private StatusResponse<SoftLoginResult> DoLogin(Dictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            var uri = GetUri() + "/cloud9Scripts/wsCS.php?v2=true";
            try
            {
                var content = new StringBuilder();
                // Builds a form body with only the values escaped. For example, cmd=relogin and
                // notes "a b" become "cmd=relogin&notes=a%20b". A null value is sent as an empty
                // string.
                foreach (var key in parameters.Keys)
                {
                    content.Append(key + "=" + Uri.EscapeDataString(parameters[key] ?? string.Empty));
                    content.Append('&');
                }

                // Removes the trailing '&'. An empty dictionary gives an empty body.
                if (content.Length > 0)
                {
                    content.Remove(content.Length - 1, 1);
                }

                var postdata = new StringContent(content.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
                _logService.Info("Executing soft relogin query");
                // Blocks the worker thread on both the post and the deserialisation. The
                // cancellation token can abort the post.
                var response = _connectionProvider.GetHttpClient(uri).PostAsync(uri, postdata, cancellationToken).Result.SafeDeserializeAsync<SoftLoginResult>("Failed to deserialize", _restCallErrorLogManager, parameters).Result;

                if (response.Status != (int)HttpStatusCode.OK)
                {
                    _logService.Error($"Soft relogin failed due to {response.StatusMsg}");
                }

                return response;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Exception during soft relogin");
                return new StatusResponse<SoftLoginResult>
                {
                    Status = 0,
                    StatusMsg = e.Message
                };
            }
        }

        private Dictionary<string, string> GetParameter()
        {
            return new Dictionary<string, string>
            {
                {"cmd", "relogin"},
                {"auth", LoginToken},
                {"username", _userInfoCacheService.Value?.UserName},
                {"password", _userInfoCacheService.Value?.Password.ConvertToUnsecureString()},
                {"notes", _c9Notes}
            };
        }

        private Dictionary<string, string> GetSsoParameter()
        {
            return new Dictionary<string, string>
            {
                { "cmd", "ssoRelogin" },
                { "auth", LoginToken },
                { "notes", _c9Notes },
                { "ssoToken", _userInfoCacheService.Value?.LoginInfo.SsoToken }
            };
        }

        private string GetUri()
        {
            // A direct connection uses the fixed backend host. Otherwise the configured REST
            // server is the base for the script path.
            if (_applicationSettingsCacheService.UseDirectConnection)
            {
                return @"https://api.backend.example";
            }

            return _applicationParameters.RestServer;
        }

        private void OnLogin(UserInfo data)
        {

            lock (_syncRoot)
            {
                // Resolved lazily on the first login and reused after that.
                _userPreferenceCacheService ??= _container.Resolve<IUserPreferenceCacheService>();
                _accessTokenManager ??= _container.Resolve<IAccessTokenManager>();

                _allowSoftlogin = true;

                IsAuthTokenInvalid = false;

                // If General preferences are missing, _softReloginEnabled keeps its previous
                // value, which is false before any login.
                if (_userPreferenceCacheService.General != null)
                {
                    // Soft re-login is turned off while the access token manager is active, even
                    // when the user preference enables it.
                    _softReloginEnabled = _userPreferenceCacheService.General.EnableSoftRelogin && !_accessTokenManager.IsActive;
                }

                _logService.Info($"Soft login enabled = {_softReloginEnabled}");
                _isSsoLogin = !string.IsNullOrEmpty(_userInfoCacheService.Value?.LoginInfo.SsoToken);
            }
        }

        private Task StartSoftLogin()
        {
            return _taskFactory.StartNew(() =>
            {
                // Loops until a token is obtained, cancellation is seen, or the last delay has run
                // out. Every exit is a return, and _running is cleared later by StopSoftLogin.
                while (_running)
                {
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    // Re-reads the cached credentials or SSO token on each attempt.
                    var response = DoLogin((_isSsoLogin ? GetSsoParameter() : GetParameter()), _cancellationTokenSource.Token);
                    // A reply counts as success only with status 200 and at least one result. The
                    // first result's token is used.
                    if (response.Status == (int)HttpStatusCode.OK && response.Data != null && response.Data.Any())
                    {
                        // If a stop was requested while the call was in flight, the new token is
                        // dropped.
                        if (!_cancellationTokenSource.IsCancellationRequested)
                        {
                            // StopSoftLogin waits on _task, which is this worker. It is scheduled
                            // on another task so the worker can return rather than wait on itself.
                            // The default true lets a later 401 start a new run.
                            _taskFactory.StartNew(() => StopSoftLogin());
                            var authToken = response.Data.First().AuthToken;
                            // Stores the new token in the cached login info and sets it as the
                            // header for later requests.
                            _userInfoCacheService.Value.LoginInfo.SoAuthToken = authToken;
                            _connectionProvider.SetAuthenticationHeader(authToken);
                            return;
                        }
                    }
                    else
                    {
                        if (!_cancellationTokenSource.IsCancellationRequested)
                        {
                            // Sleeps for the current delay unless StopSoftLogin sets the wait
                            // handle first. The check below then exits on cancellation.
                            _waitHandle.WaitOne(_waitIntervals[_intervalPointer]);

                            if (_cancellationTokenSource.IsCancellationRequested)
                            {
                                return;
                            }

                            // Trace with 11 delays: attempt 1 fails and waits 10s, then the
                            // pointer goes to 1. This repeats until attempt 11 fails at pointer 10
                            // and waits one day. Since 10 is not less than 10, the run ends after
                            // 11 attempts.
                            if (_intervalPointer < _waitIntervals.Count - 1)
                            {
                                _intervalPointer++;
                            }
                            else
                            {
                                // Stops with false, so no further 401 restarts the worker until
                                // the next login. The dialog then asks for a full relogin.
                                _taskFactory.StartNew(() => StopSoftLogin(false));
                                _logService.Error("OK dialog displayed due to reaching maximum failure of soft relogin");
                                ShowRefreshDialog();
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Called from LogOff, from RequestSoftRelogin, and from tasks the worker schedules. It
        /// cancels, wakes, waits for and disposes the worker, then clears _running, so a later
        /// request can start fresh.
        /// </summary>
        private void StopSoftLogin(bool allowSoftRelogin = true)
        {
            lock (_syncRoot)
            {
                _logService.Info($"Soft relogin worker is requested to stop, allow soft relogin later={allowSoftRelogin}");

                _allowSoftlogin = allowSoftRelogin;

                // Cancels first and then signals the wait handle, so a worker woken from its delay
                // sees the cancellation and returns.
                _cancellationTokenSource?.Cancel();
                _waitHandle?.Set();

                // Blocks until the worker exits before its cancellation source is disposed. This
                // keeps the worker from reading a disposed source.
                _task?.Wait();
                _task = null;

                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;

                _running = false;

                _logService.Info("Soft relogin worker is stopped");
            }
        }
    }

    /// <summary>
    /// One entry of the data list returned by the re-login call. Only AuthToken is read here.
    /// </summary>
    public class SoftLoginResult
    {
        public string LoginTime { get; set; }
        public string SessionId { get; set; }
        public string AuthToken { get; set; }
    }
}
