/*
 * Ends the user's session. It tears down the enhanced directory, neighbor and call-record
 * notification state, logs off the shell view, uploads logs and clears per-user log properties. It
 * then decides whether to end the REST session as well. If the access token manager is active and
 * logoutRest is false, it returns Success and keeps REST authentication. Otherwise it posts a
 * logout command with the cached session id under a 15-second timeout, clears the cached user info
 * on a 200 status, stops the access token manager, and maps the outcome into a StepResult.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.Neighbor;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Authentication;
using Newtonsoft.Json;

namespace QuabeVia.Components.Authentication.LoginServices.LogoffSteps
{
    public class UserLogoffStep : ILogoffStep
    {
        private readonly ILogService _logService;
        private readonly ILogFileUploadService _logFileUploadService;
        private readonly IRestCallService _restCallService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ICallRecordNotificationService _callRecordNotificationService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly IConnectionProvider _connectionProvider;
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly IAccessTokenManager _accessTokenManager;
        private readonly ILogonLogoffServiceApi _logonLogoffServiceApi;


        public UserLogoffStep(
            ILogService logService,
            ILogFileUploadService logFileUploadService,
            IRestCallService restCallService,
            IUserInfoCacheService userInfoCacheService,
            ICallRecordNotificationService callRecordNotificationService,
            ILoginDataManager loginDataManager,
            IConnectionProvider connectionProvider,
            IDynamicNeighborService dynamicNeighborService,
            IAccessTokenManager accessTokenManager,
            ILogonLogoffServiceApi logonLogoffServiceApi)
        {
            _logService = logService;
            _logFileUploadService = logFileUploadService;
            _restCallService = restCallService;
            _userInfoCacheService = userInfoCacheService;
            _callRecordNotificationService = callRecordNotificationService;
            _loginDataManager = loginDataManager;
            _connectionProvider = connectionProvider;
            _dynamicNeighborService = dynamicNeighborService;
            _accessTokenManager = accessTokenManager;
            _logonLogoffServiceApi = logonLogoffServiceApi;
        }

        /// <summary>
        /// logoutRest only controls the early return. The local teardown before it runs on every
        /// call.
        /// </summary>
        public async Task<StepResult> StartAsync(bool logoutRest)
        {
            _logonLogoffServiceApi.UnInitEnhancedDirectory();
            _dynamicNeighborService.TearDown();
            _callRecordNotificationService.OnLogOff();
            _logonLogoffServiceApi.LogOffView(UiViewsWithLogOnLogOff.ShellViewModel);
            // The log upload is awaited before the log service's own logout and before the six
            // named log event properties are cleared.
            await _logFileUploadService.OnLogout();
            _logService.OnLogout();
            _logService.ClearLogEventProperties("uname", "firmid", "v", "msi", "msv", "vdi");
            // The flag for a login made with cached data is reset on every path, including the
            // early return below.
            _loginDataManager.LoggedInWithCachedData = false;
            // The cached user info is read once here, before the early return. It supplies the
            // session id for the logout call and the user name for the timeout message.
            var userInfo = _userInfoCacheService.Value;

            var result = new StepResult();

            // Both conditions must hold for REST authentication to be kept. With an inactive token
            // manager, the logout call is made even when logoutRest is false.
            if (_accessTokenManager.IsActive && !logoutRest)
            {
                result.ResultCode = LoginStepResultCode.Success;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Information;
                result.LogMessage.Message = "Non-shutdown logout, retaining Rest authentication";

                return result;
            }

            // The 15-second timer starts before the REST call. If it fires while the post is
            // pending, the TaskCanceledException that results is turned into a timed-out result by
            // the catch below.
            var localCancellationTokenSource = new CancellationTokenSource();

            localCancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(15));

            try
            {
                if (userInfo != null)
                {
                    // The capacity of 9 only presizes the dictionary. Just the two entries, cmd
                    // and sessionId, are sent.
                    var restCallParameters = new System.Collections.Generic.Dictionary<string, string>(
                        9)
                    {
                        {
                            "cmd", "logout"
                        },
                        {
                            "sessionId", userInfo.SessionId
                        }
                    };

                    var statusResult = await _restCallService.PostAsync<dynamic>(restCallParameters,
                        "Error on Deserializing result from logout Rest call.",
                        cancellationTokenSource: localCancellationTokenSource);

                    // Any status other than 200 counts as failure and leaves the cached user info
                    // in place. The server's status message becomes both the failed reason and the
                    // start of the log message.
                    if (statusResult.Status != 200)
                    {
                        result.FailedReason = statusResult.StatusMsg;
                        result.ResultCode = LoginStepResultCode.Failed;
                        result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        result.LogMessage.Message =
                            $"{statusResult.StatusMsg} statusCode={statusResult.Status} description=Server returned error during logout.";
                    }
                    else
                    {
                        // Only a successful logout clears the cached user info, so after a failed
                        // attempt the session id is still available for another try.
                        _userInfoCacheService.Value = null;
                        result.ResultCode = LoginStepResultCode.Success;
                    }
                }
                else
                {
                    // With no cached user info the REST call is skipped, but the access token
                    // manager is still stopped below.
                    result.ResultCode = LoginStepResultCode.Failed;
                    result.LogMessage.TraderLogLevel =
                        TraderLogLevel.Critical; //Https anomaly, end of the world scenario
                    result.LogMessage.Message = "UserInfo is null on trying to logout.";
                }

                // Reached after both the 200 and non-200 branches and after the null-user branch.
                // It is skipped when the post times out, because the cancellation jumps straight
                // to the catch.
                await _accessTokenManager.StopAsync();
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                // The null-conditional keeps the timeout message well formed even when userInfo is
                // null.
                return result.TimedOut(
                    $"user={userInfo?.UserName} description=Logout timed out.",
                    "Log Out");
            }
            finally
            {
                // The token source is disposed on every path out of the try, including the timeout
                // return and any other exception that propagates to the caller.
                localCancellationTokenSource.Dispose();
            }

            return result;
        }
    }
}
