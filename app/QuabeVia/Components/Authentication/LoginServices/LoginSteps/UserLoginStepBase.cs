/*
 * Runs the user-authentication step of login and turns it into a single LoginStepResult.
 * StartAsync first fails fast on a down network, an SSL policy error or an already-cancelled
 * token. It then obtains an auth result through GetLoginToken, which tries an OAuth2 token first
 * and falls back to a plain rest login, both through the derived class's DoLogin. On success it
 * loads user info and buttons through the login data manager, sets connection headers, encryption,
 * log properties and saved settings, and starts the local SQLite queues and the IP monitor.
 * Derived classes supply the login call, the messages, the retry policy and credential storage,
 * while this class keeps the cached OAuth2 result and the run-once auto-update flag across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using QuabeVia.Components.Authentication.LoginServices.Context;
using DrariRia.Dto;
using Google.Protobuf.Collections;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using Newtonsoft.Json;
using static DrameNix.Common.Components.ApplicationConfiguration.ApplicationSettings;
using DrameNix.Common.Extensions;
using Unity;
using DrameNix.Common.Components.Gateway.Models;

namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    /// <summary>
    /// Base Class for any user level login service
    /// </summary>
    public abstract class UserLoginStepBase : ILoginStep
    {
        /// <summary>
        /// Written into the "auth" entry of every parameter dictionary built by PrepareParameter.
        /// </summary>
        private const string LoginToken = "LOGIN_TOKEN_PLACEHOLDER";
        /// <summary>
        /// User-facing failure reason for SSL errors; the log message for the same case is worded
        /// separately in CheckSslPolicy.
        /// </summary>
        protected const string SslCertificateError =
            "SSL Certificate Error. Please contact support";

        protected readonly ILogService _logService;
        private readonly ILogFileUploadService _logFileUploadService;
        private readonly IProtobufService _protobufService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly IRecordingQueueDatabaseManager _recordingQueueDatabaseManager;
        private readonly IDialogService _dialogService;
        private readonly INetworkConnectivityService _networkConnectivityService;
        private readonly ITaskFactory _taskFactory;
        private readonly ILogonLogoffServiceApi _logonLogoffServiceApi;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IIpMonitor _ipMonitor;
        private readonly IConnectionProvider _connectionProvider;
        private readonly IAesUtilities _aesUtilities;
        private readonly ILoginDataManager _loginDataManager;
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IAssemblyService _assemblyService;
        /// <summary>
        /// Per-instance flag so version management is started at most once, even across repeated
        /// login attempts on the same step object.
        /// </summary>
        private bool _hasAutoUpdateRun;
        private readonly IVdiModeService _vdiModeService;
        private readonly IAccessTokenManager _accessTokenManager;
        /// <summary>
        /// OAuth2 authentication result kept between calls; GetLoginToken reuses it only while the
        /// access token manager is active and its token is unexpired, and clears it whenever it
        /// falls back to the non-OAuth2 login.
        /// </summary>
        private AuthenticationResult _currentAuthResult;
        /// <summary>
        /// Read once in the constructor; it picks the auto-start type in UpdateUserInfo and the
        /// "msi" log property.
        /// </summary>
        private bool _isSquirrel;

        /// <summary>
        /// Performs the actual login request with the prepared parameters; GetLoginToken may call
        /// it twice per attempt, first for OAuth2 and then for the fallback login.
        /// </summary>
        protected abstract Task<LoginStepResult<T>> DoLogin<T>(Dictionary<string, string> parameter,
            CancellationTokenSource cancellationTokenSource, string userName, SecureString password, string ssoToken)
            where T : class;

        /// <summary>
        /// Its text is used as both the log message and the failure reason when the network check
        /// fails.
        /// </summary>
        protected abstract string GenerateNetworkDownMessage();

        /// <summary>
        /// Builds the prefix of the cancel and timeout log messages; StartAsync passes the SSO
        /// token as the token argument, which is empty for password logins.
        /// </summary>
        protected abstract string GetCredentialMessage(string username, string token);

        /// <summary>
        /// Lets the derived class decide Retry on a failed result; it is called for failed
        /// authentication, failed user info loading and failed button loading.
        /// </summary>
        protected abstract void SetRetry<T>(LoginStepResult<T> result);

        /// <summary>
        /// Called from UpdateUserInfo after the remember-password and auto-start settings are
        /// applied and before the settings cache is saved.
        /// </summary>
        protected abstract void SetUserNameAndPassword(IApplicationSettingsCacheService applicationSettingsCacheService, bool savePassword, string userName, SecureString password);

        protected UserLoginStepBase(ILogService logService, ILogFileUploadService logFileUploadService,
            IProtobufService protobufService, IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserInfoCacheService userInfoCacheService, INetworkConnectivityService networkConnectivityService,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager,
            IDialogService dialogService, ITaskFactory taskFactory, ILogonLogoffServiceApi logonLogoffServiceApi,
            IApplicationParameters applicationParameters, IAppSettingsService appSettingsService, IIpMonitor ipMonitor, IConnectionProvider connectionProvider,
            IAesUtilities aesUtilities, ILoginDataManager loginDataManager,
            IRefreshLoginService refreshLoginService, IAssemblyService assemblyService, IVdiModeService vdiModeService, IAccessTokenManager accessTokenManager)
        {
            this._logService = logService;
            this._logFileUploadService = logFileUploadService;
            this._protobufService = protobufService;
            this._applicationSettingsCacheService = applicationSettingsCacheService;
            this._userInfoCacheService = userInfoCacheService;
            this._networkConnectivityService = networkConnectivityService;
            this._databaseQueueManager = databaseQueueManager;
            this._dialogService = dialogService;
            this._taskFactory = taskFactory;
            this._logonLogoffServiceApi = logonLogoffServiceApi;
            this._applicationParameters = applicationParameters;
            this._ipMonitor = ipMonitor;
            this._connectionProvider = connectionProvider;
            this._aesUtilities = aesUtilities;
            this._loginDataManager = loginDataManager;
            this._recordingQueueDatabaseManager = recordingQueueDatabaseManager;
            this._refreshLoginService = refreshLoginService;
            this._assemblyService = assemblyService;
            this._vdiModeService = vdiModeService;
            this._accessTokenManager = accessTokenManager;
            _currentAuthResult = null;
            // A missing IsSquirrel setting yields null, which is treated as false.
            _isSquirrel = appSettingsService.Get(BooleanAppSetting.IsSquirrel) ?? false;
        }

        /// <summary>
        /// Message to display on login progress bar
        /// </summary>
        public string StepDisplayMessage => "Authenticating User...";

        /// <summary>
        /// When run, will create a parameter object for use in rest requests
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="useOAuth2"></param>
        /// <returns></returns>
        protected virtual Dictionary<string, string> PrepareParameter(Dictionary<string, string> parameter, bool useOAuth2)
        {
            // The notes value carries the client version and VDI mode, for example
            // "trader_version=x&vdi_type=VdiWorkFromHome&vdi_version=y". vdi_version is added only in
            // VdiWorkFromHome mode.
            string notes =
                "trader_version="
                + _assemblyService.GetLoginVersion().Trim();
            // VdiMode is written through its string form, so the notes carry the enum name.
            notes = $"{notes}&vdi_type={_vdiModeService.VdiMode}";
            // Only applicable to vdi but non disruptive number
            if (_vdiModeService.VdiMode == VdiMode.VdiWorkFromHome)
            {
                // For example, with login version "1.2" in VdiWorkFromHome mode and media service
                // version "5", notes becomes
                // "trader_version=1.2&vdi_type=VdiWorkFromHome&vdi_version=5".
                notes = notes + "&vdi_version=" + _vdiModeService.MediaServiceVersion;
            }
            // The dictionary passed in is changed in place and also returned, so any existing
            // "notes" or "auth" entries are overwritten.
            parameter["notes"] = notes;
            parameter["auth"] = LoginToken;

            return parameter;
        }

        /// <summary>
        /// Starts both local queues for the user and reports a combined error message when either
        /// one fails to start.
        /// </summary>
        private (bool, string) CheckDatabase(UserInfo userInfoOption)
        {
            // A null user yields a null user name here rather than an exception, thanks to the
            // null-conditional access.
            var isDatabaseQueueStarted = _databaseQueueManager.Start(userInfoOption?.UserName);
            // Both Start calls always run, so the recording queue is attempted even when the main
            // queue failed.
            var isDbRecordingQueueStarted = _recordingQueueDatabaseManager.Start(userInfoOption?.UserName);
            if (!isDatabaseQueueStarted || !isDbRecordingQueueStarted)
            {
                // If only the recording queue fails, the empty first part plus the separator gives
                // " Unable to create or access SQLite Recording Database. Please contact Support."
                // with a leading space. If both fail, both sentences appear in order.
                string errorMessage = (isDatabaseQueueStarted
                                          ? string.Empty
                                          : "Unable to create or access SQLite Database.")
                                      + " "
                                      + (isDbRecordingQueueStarted
                                          ? string.Empty
                                          : "Unable to create or access SQLite Recording Database.")
                                      + " Please contact Support.";
                return (false, errorMessage);
            }
            return (true, string.Empty);
        }

        /// <summary>
        /// Returns false and fills the result as a retryable failure when no network is available,
        /// otherwise it leaves the result untouched and returns true.
        /// </summary>
        private bool CheckNetwork<T>(LoginStepResult<T> result)
        {
            if (!_networkConnectivityService.IsNetworkAvailable())
            {
                result.LogMessage.Message = GenerateNetworkDownMessage();
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                result.ResultCode = LoginStepResultCode.Failed;
                result.FailedReason = result.LogMessage.Message;
                result.Retry = true;
                // Starts an internet probe after the result is filled, so a later retry can see a
                // refreshed connectivity state.
                _networkConnectivityService.ProbeInternetConnection();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fails the result as retryable when the connection provider has recorded an SSL policy
        /// error, keeping the technical text in the log and the support text as the failure reason.
        /// </summary>
        private bool CheckSslPolicy<T>(LoginStepResult<T> result)
        {
            if (_connectionProvider.SslPolicyError)
            {
                result.LogMessage.Message = "SslPolicyError detected on Certificate Validation.";
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                result.ResultCode = LoginStepResultCode.Failed;
                result.FailedReason = SslCertificateError;
                result.Retry = true;
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Obtains an AuthenticationResult for StartAsync, preferring an OAuth2 token managed by
        /// the access token manager and otherwise returning the result of a second DoLogin call
        /// made with useOAuth2 false.
        /// </summary>
        private async Task<LoginStepResult<T>> GetLoginToken<T>(CancellationTokenSource cancellationTokenSource, string userName, SecureString password,
            string ssoToken)
            where T : class
        {
            // All three conditions must hold to skip the network call; after a fallback login,
            // _currentAuthResult is null, so every later attempt logs in again.
            if (_accessTokenManager.IsActive && !_accessTokenManager.IsTokenExpired && _currentAuthResult != null)
            {
                _logService.Info("Access token manager already active, reusing existing Rest session"); 
                // The cached value is cast with as, so for a T other than AuthenticationResult the
                // Data here would be null; StartAsync calls this only with AuthenticationResult.
                return new LoginStepResult<T>
                {
                    ResultCode = LoginStepResultCode.Success,
                    Data = _currentAuthResult as T
                };
            }
            Dictionary<string, string> parameters = PrepareParameter(new Dictionary<string, string>(), useOAuth2: true);
            // The same credentials and cancellation source go to both DoLogin calls, so a timeout
            // during the OAuth2 attempt also stops the fallback.
            LoginStepResult<T> authTokenResult = await DoLogin<T>(parameters, cancellationTokenSource, userName, password, ssoToken);
            if (authTokenResult.ResultCode is LoginStepResultCode.Success)
            {
                var authToken = authTokenResult.Data as AuthenticationResult;
                if (authToken != null)
                {
                    // The manager is initialized with the returned auth token and is then checked
                    // again, because initialization can leave it inactive.
                    await _accessTokenManager.InitializeAsync(authToken.AuthToken,cancellationTokenSource.Token);
                    if (_accessTokenManager.IsActive)
                    {
                        _logService.Info("Access token manager initialized");
                        // The result is cached only once the manager is confirmed active, which is
                        // the only state in which it will be reused.
                        _currentAuthResult = authToken;
                        return authTokenResult;
                    }
                }
            }
            // fall back to non OAuth2 - rest/login
            _currentAuthResult = null;
            // The fallback is reached when DoLogin did not succeed, when its data is not an
            // AuthenticationResult, or when the token manager stayed inactive.
            _logService.Warn($"Could not obtain an OAuth2 token");
            parameters = PrepareParameter(new Dictionary<string, string>(), useOAuth2: false);
            // The fallback result is returned as it is, whatever its result code, and StartAsync
            // then handles failure or empty data.
            return await DoLogin<T>(parameters, cancellationTokenSource, userName, password, ssoToken);
        }

        /// <summary>
        /// The actual magic happens here, starts the login asynchronously
        /// </summary>
        /// <param name="loadLocalCache"></param>
        /// <param name="timeoutSpan"></param>
        /// <param name="stateContextPublisher"></param>
        /// <param name="cancellationTokenSource"></param>
        /// <param name="parameters"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public async Task<LoginStepResult<T>> StartAsync<T>(bool loadLocalCache, TimeSpan timeoutSpan,
            ILoginStateContextPublisher stateContextPublisher, CancellationTokenSource cancellationTokenSource,
            params object[] parameters) where T : class
        {
            // Publishes the progress text before any check, so the message shows even when the
            // step fails at once.
            stateContextPublisher.Publish(StepDisplayMessage);
            // Parameters are positional: user name, SecureString password, SSO token and a bool
            // save-password flag. Fewer than four items, or a non-bool fourth item, throws here
            // before the try block, so the exception reaches the caller.
            string userName = parameters[0]?.ToString() ?? string.Empty;
            SecureString password = parameters[1] as SecureString;
            string ssoToken = parameters[2]?.ToString() ?? string.Empty;
            bool savingPassword = (bool) parameters[3];
            
            var result = new LoginStepResult<T>();
            var obtainedAuth = false;
            // Clears the cached user info so that a failed attempt leaves no stale user behind.
            _userInfoCacheService.Value = null; // Clear cached UserInfoCache.

            if (!CheckNetwork(result))
            {
                return result;
            }
            if (!CheckSslPolicy(result))
            {
                return result;
            }

            if (cancellationTokenSource.IsCancellationRequested)
            {
                // A source that is already cancelled returns a cancelled result before any timeout
                // source or registration is created.
                return result.Cancelled(GetCredentialMessage(userName, ssoToken) + " description=Login cancelled.");
            }

            // this thing is used to handle login timeout
            var localCancellationTokenSource = new CancellationTokenSource();

            // Cancelling the caller's source cancels the local source through a task started by
            // the task factory, so the login can observe one token that covers both caller
            // cancellation and timeout.
            var cancelRegistration = cancellationTokenSource.Token.Register(() => _taskFactory.StartNew(() =>
            {
                localCancellationTokenSource.Cancel();
            }));

            // set a time-out for the loginProcess
            localCancellationTokenSource.CancelAfter(timeoutSpan);

            // An empty SSO token means a user name and password login, which decides below whether
            // the password is stored on the user info.
            bool isSso = !string.IsNullOrEmpty(ssoToken);

            try
            {
                var authResult =
                    await GetLoginToken<AuthenticationResult>(localCancellationTokenSource, userName, password, ssoToken);

                // A failed authentication is copied into the result and is not returned here;
                // control leaves the if chain and the result is returned at the end of the method.
                if (authResult.ResultCode is LoginStepResultCode.Failed)
                {
                    SetRetry(authResult);
                    result.CopyFrom(authResult);
                }
                else if (authResult.Data == null)
                {
                    // A non-failed result with no data is treated as a failure, and the status
                    // code from the authentication call is kept.
                    result.FailedReason = "Server returned blank auth token";
                    result.ResultCode = LoginStepResultCode.Failed;
                    result.StatusCode = authResult.StatusCode;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                    result.LogMessage.Message =
                        $@"{authResult.LogMessage.Message} statusCode={authResult.StatusCode} username={userName} description=Server returned empty data from DoLogin call.";
                    return result;
                }
                else
                {
                    // Signals that the rest authentication has completed before the user data is
                    // loaded.
                    stateContextPublisher.Publish(LoginStatus.LoggedInRest);

                    // Set once authentication has succeeded, so that a timeout in the later
                    // loading steps can still offer a retry from the local cache.
                    obtainedAuth = true;

                    // The data paths are set up with the user name the server returned, before the
                    // user info and buttons are loaded.
                    _loginDataManager.InitPath(authResult.Data.Username);

                    if (!_accessTokenManager.IsActive)
                    {
                        // Without an active OAuth2 manager, the legacy auth token becomes the
                        // authentication header for the requests that follow.
                        _connectionProvider.SetAuthenticationHeader(authResult.Data.AuthToken);
                    }
                    
                    // The returned task is not awaited, so version management runs alongside the
                    // rest of the login.
                    StartAutoUpdateAsync(authResult.Data.Version);
                    
                    StatusResponse<UserInfo> userJson =
                        await _loginDataManager.LoadUserInfoAsync(loadLocalCache, localCancellationTokenSource);

                    if (!userJson.IsSuccessStatusCode)
                    {
                        // A failure on a live load allows a retry from the local cache, while a
                        // failure that already used the cache does not.
                        result.RetryWithCache = !loadLocalCache;
                        result.FailedReason = userJson.StatusMsg;
                        result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        result.StatusCode = userJson.Status;
                        result.ResultCode = LoginStepResultCode.Failed;
                        SetRetry(result);

                        result.LogMessage.Message =
                            $"{userJson.StatusMsg} statusCode={userJson.Status} description=Server returned error at rest login.";

                        return result;
                    }
                    else
                    {
                        var userInfo = userJson.Data.FirstOrDefault();
                        var loginInfo = userInfo.LoginInfo;
                        
                        // Set so tokens
                        // soAuthToken is always refreshed
                        if (_accessTokenManager.IsActive)
                        {
                            _logService.Info("Successfully loaded user info with OAuth2 access token");
                            // With OAuth2 active, the so token comes from the SoAuthToken field of
                            // the authentication result.
                            loginInfo.SoAuthToken = authResult.Data.SoAuthToken;
                        }
                        else
                        {
                            // Without OAuth2, the legacy auth token doubles as the so token.
                            loginInfo.SoAuthToken = authResult.Data.AuthToken;
                        }
                        
                        
                        // set headers
                        _connectionProvider.SetLoginHeaders(userInfo.LoginInfo, loadLocalCache);
                        // The user name from the server overrides the user name that was typed.
                        userInfo.UserName = authResult.Data.Username;
                        if (!isSso)
                        {
                            // The password is kept on the user info only for password logins; SSO
                            // logins leave it unset.
                            userInfo.Password = password;
                        }

                        // Runs after the user name and password are set on the user info passed to
                        // the AES utilities.
                        _aesUtilities.Init(userInfo);
                        
                        // These properties are set on the log service before OnLogin and the
                        // success event below.
                        _logService.SetLogEventProperty("uname", userInfo.UserName);
                        _logService.SetLogEventProperty("firmid", userInfo.LoginInfo.FirmId.ToString()); 
                        _logService.SetLogEventProperty("v", _assemblyService.GetAssemblyVersion());
                        // Non-Squirrel installs log "1" and Squirrel installs log "0".
                        _logService.SetLogEventProperty("msi", _isSquirrel ? "0" : "1"); // squirrel users get something that evaluates to false                        
                        _logService.SetLogEventProperty("msv", _vdiModeService.MediaServiceVersion);
                        _logService.SetLogEventProperty("vdi", _vdiModeService.VdiMode.ToString());
                        _logService.SetLogEventProperty("vdiClientVersion", _vdiModeService.GetClientVersion());
                        
                        _logService.OnLogin(userInfo.UserName);
                        // The log service and the log file upload service are both told which user
                        // logged in.
                        _logFileUploadService.OnLogin(userInfo.UserName);
                        
                        new LogEventBuilder(_logService)
                            .Message("User authenticated successfully")
                            .Property("SSOFirmId", _applicationSettingsCacheService.LoginSettings.FirmId ?? "")
                            .Property("SpInitiatedSsoEnabled", _applicationSettingsCacheService.LoginSettings.SpInitiatedSsoEnabled.ToString() ?? "")
                            .Property("SpInitiatedWindowsAuto", _applicationSettingsCacheService.LoginSettings.SpInitiatedWindowsAuto.ToString() ?? "")
                            .Property("IwaEnabled", _applicationSettingsCacheService.LoginSettings.IwaEnabled.ToString() ?? "")
                            .Property("AuthServerWhiteList", _applicationSettingsCacheService.LoginSettings.AuthServerWhiteList ?? "")
                            .Info();

                        // load user buttons
                        StatusResponse<userButtonArrList> buttonsJson =
                            await _loginDataManager.LoadUserButtonsAsync(loadLocalCache, localCancellationTokenSource);

                        // A button load failure fails the whole step with the same cache-retry
                        // rule used for user info.
                        if (!buttonsJson.IsSuccessStatusCode)
                        {
                            result.RetryWithCache = !loadLocalCache;
                            result.FailedReason = "Failed to Load user buttons";
                            result.ResultCode = LoginStepResultCode.Failed;
                            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                            result.LogMessage.Message =
                                $"{buttonsJson.StatusMsg} statusCode={buttonsJson.Status}";

                            SetRetry(result);

                            return result;
                        }
                        else
                        {
                            RepeatedField<userButtonArr> userbuttonsdata =
                                buttonsJson.Data.FirstOrDefault()?.UserButtonArrs;
                            // Only the first response entry is read; a missing entry or a null
                            // button list leads to the empty list below.
                            if (userbuttonsdata is not null)
                            {
                                // The protobuf collection's string form is JSON, which Newtonsoft
                                // then reads into the ButtonArr model list.
                                List<ButtonArr> rdata =
                                    JsonConvert.DeserializeObject<List<ButtonArr>>(userbuttonsdata.ToString());
                                userInfo.ButtonArr = rdata;
                            }
                            else
                            {
                                userInfo.ButtonArr =
                                    new List<ButtonArr>(); // set this to empty to protect against null user buttons
                            }

                            // Order matters here: buttons are set and logged, settings are saved,
                            // hoot buttons are set up, and only then is the user info placed on
                            // the result and the databases started.
                            LogUserSettings(userInfo);
                            _applicationSettingsCacheService.LogSettings();
                            UpdateUserInfo(userInfo, savingPassword, userName, password, isSso);
                            SetUpHootButtons(userInfo);
                            // Data is assigned before the database check, so a database failure
                            // still returns the loaded user info.
                            result.Data = userInfo as T;

                            var (status, failureReason) = CheckDatabase(userInfo);
                            if (!status)
                            {
                                // A database failure is final: neither a live retry nor a cache
                                // retry is offered.
                                result.RetryWithCache = false;
                                result.ResultCode = LoginStepResultCode.Failed;
                                result.FailedReason = failureReason;
                                // Replaces the whole log message object instead of changing fields
                                // on the existing one.
                                result.LogMessage = new LogMessage
                                {
                                    Message = failureReason, TraderLogLevel = TraderLogLevel.Error
                                };
                                result.Retry = false;
                                return result;
                            }

                            // The IP monitor starts only after both database queues have started.
                            _ipMonitor.Start();

                            result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
                            result.ResultCode = LoginStepResultCode.Success;
                        }
                    }
                }
            }
            catch (TaskCanceledException) when (cancellationTokenSource.IsCancellationRequested ||
                                                localCancellationTokenSource.IsCancellationRequested) // cancelled manually
            {
                // Caller cancellation is checked first, so when both sources are cancelled the
                // result is reported as cancelled rather than timed out.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return result.Cancelled(GetCredentialMessage(userName, ssoToken) + " description=Login cancelled.");
                }
                else if (!cancellationTokenSource.IsCancellationRequested &&
                         localCancellationTokenSource.IsCancellationRequested)
                {
                    // A timeout offers a cache retry only after authentication has succeeded, and
                    // only when this attempt did not already use the cache.
                    if (obtainedAuth)
                    {
                        result.RetryWithCache = !loadLocalCache;
                    }

                    return result.TimedOut(GetCredentialMessage(userName, ssoToken) + " description=Login time out.", "User Login", _vdiModeService.VdiMode);
                }
            }
            catch (LoginInvalidDataException e)
            {
                // Invalid data is retryable both live and, after a live attempt, from the cache.
                result.Retry = true;
                result.RetryWithCache = !loadLocalCache;
                result.ResultCode = LoginStepResultCode.Failed;
                result.FailedReason = "Retrieved data is invalid";
                result.LogMessage.Message = e.Message;
                result.LogMessage.Exception = e;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                return result;
            }
            catch (FailToLoadLocalDataException e)
            {
                result.Retry = false;
                // Marks the local cache as faulty on the data manager, and the result is not
                // retryable.
                _loginDataManager.LocalCacheDataError = true;
                result.ResultCode = LoginStepResultCode.Failed;
                result.FailedReason = "Failed to load user cached data";
                result.LogMessage.Message = e.Message;
                result.LogMessage.Exception = e;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                return result;
            }
            catch (Exception e)
            {
                // Any other exception, including a cancellation exception whose filter did not
                // match, ends up here as a failure that allows a cache retry after a live attempt.
                result.RetryWithCache = !loadLocalCache;
                result.ResultCode = LoginStepResultCode.Failed;
                result.FailedReason = "Login exception occurred";
                // The logged message comes from the exception returned by e.Recurse(), while the
                // original exception is attached.
                var message = e.Recurse().Message;
                result.LogMessage.Message = message;
                result.LogMessage.Exception = e;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                return result;
            }
            finally
            {
                // Unregisters the callback tied to the caller's token before disposing the local
                // source it cancels; this runs on every path out of the try block.
                cancelRegistration.Dispose();
                localCancellationTokenSource.Dispose();
            }

            // Reached after a successful login or after a failed authentication copied from
            // GetLoginToken.
            return result;
        }

        private void SetUpHootButtons(UserInfo userInfo)
        {
            // The filter compares VcType to "hoot" with ordinal, case-sensitive equality.
            foreach (var userButton
                     in userInfo.ButtonArr.Where(barr => string.Equals(barr.VcType, "hoot")))
            {
                if (userButton.Hoot is null)
                {
                    // A hoot button without a Hoot attribute is only logged and stays unchanged.
                    _logService.Info("Button Hoot attribute is null for: " + userButton.C9RefNum + ".");
                }
                else if (ButtonArrHelper.IsNonMultiCastHootButton(userButton))
                {
                    // For non-multicast hoot buttons, the talker data from the Hoot attribute is
                    // copied onto the button itself.
                    userButton.Talkers = userButton.Hoot.Talkers;
                    userButton.MaxTalkers = userButton.Hoot.MaxTalkers;
                    // The user counts as a talker when any talker's UserId string equals the login
                    // user id in its string form.
                    userButton.IsTalker =
                        userButton.Hoot.Talkers.Any(t => t.UserId == userInfo.LoginInfo.UserId.ToString());
                }
            }
        }

        private async Task StartAutoUpdateAsync(string version)
        {
            // Skipped when it has already run on this instance or when the application parameters
            // ask to ignore auto-update.
            if (_hasAutoUpdateRun || _applicationParameters.IgnoreAutoUpdate)
            {
                return;
            }

            // The flag is set before awaiting, so a second call made while the first is still
            // running returns early.
            _hasAutoUpdateRun = true;
            await _logonLogoffServiceApi.StartVersionManagementAsync(version);
        }

        private void UpdateUserInfo(UserInfo userInfo, bool savePassword, string userName, SecureString password, bool isSso)
        {
            // With no settings cache or no login settings, nothing is changed, saved or sent to
            // the auto-start API.
            if (_applicationSettingsCacheService?.LoginSettings == null)
            {
                return;
            }

            _applicationSettingsCacheService.LoginSettings.RememberPassword = savePassword;

            // An SSO token in the application parameters turns auto-start off before it is sent to
            // the auto-start API.
            if (!string.IsNullOrEmpty(_applicationParameters.SsoToken))
            {
                _applicationSettingsCacheService.AutoStart = false;
            }
            // Sends the current auto-start setting with the Squirrel or standard type chosen from
            // _isSquirrel.
            _logonLogoffServiceApi.UpdateAutoStart(_applicationSettingsCacheService.AutoStart, _isSquirrel? UiAutoStartType.Squirrel: UiAutoStartType.Standard);

            SetUserNameAndPassword(_applicationSettingsCacheService, savePassword, userName, password);

            // Saves the remember-password, auto-start and credential changes made above in one
            // step.
            _applicationSettingsCacheService.Save();
        }

        private void LogUserSettings(UserInfo userInfo)
        {
            try
            {
                // Only logs problems and never changes the user info; the first failing check logs
                // its message and returns.
                if (userInfo?.ButtonArr == null)
                {
                    _logService.Error("description=Unable to validate users button array returned from Rest Server on login. Contains no data.");
                    return;
                }

                // Any button with a null, empty or whitespace C9RefNum triggers the error.
                if (userInfo?.ButtonArr != null && userInfo.ButtonArr.Any(x => string.IsNullOrWhiteSpace(x.C9RefNum)))
                {
                    _logService.Error("description=Rest Server returned buttons with missing C9RefNum on login.");
                    return;
                }
            }
            catch(Exception)
            {
                // An exception raised while checking the buttons is logged as invalid data and not
                // rethrown, so login continues.
                _logService.Error("description=Unable to validate users button array returned from Rest Server on login.  Contains invalid data.");            
            }
        }
    }
}
