/*
 * Logs a user in through Symphony instead of with a stored password. It first pings through the
 * proxy and then waits for the Symphony named pipe to connect. Next it requests a JWT over the
 * pipe and polls the integration cache until the token appears. Finally it calls the REST login
 * with the JWT as the authentication header, checking that the reply contains an auth token and a
 * username. The overrides set the login command, decide on retries, clear saved credentials and
 * shape the log and error messages.
 */
namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Security;
    using System.Threading;
    using System.Threading.Tasks;

    using DrameNix.Common;
    using DrameNix.Common.Authentication;
    using DrameNix.Common.Components.ActivityRecord;
    using DrameNix.Common.Components.ApplicationConfiguration;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.RestCall;
    using DrameNix.Common.Components.Squirrel;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Config;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.Models;
    using DrameNix.Common.Services;
    using DrameNix.Contracts;

    using QuabeVia.Components.Gateway;

    using C9SymphonyIntegration;
    using C9Logging.Contracts;

    public class UserSymphonyLoginStep : UserLoginStepBase
    {
        /// <summary>
        /// HTTP 429, compared as an int against response.Status in DoLogin.
        /// </summary>
        private const int TooManyRequestsStatusCode = 429;

        private readonly IRestCallService _restCallService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly ISymphonyIntegrationManager _symphonyIntegrationManager;
        private readonly ITaskFactory _taskFactory;

        public UserSymphonyLoginStep(
            ILogService logService,
            ILogFileUploadService logFileUploadService,
            DrameNix.Common.Components.OS.ISystemIOService ioService,
            IProtobufService protobufService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserInfoCacheService userInfoCacheService,
            INetworkConnectivityService networkConnectivityService,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager,
            IDialogService dialogService,
            ITaskFactory taskFactory,
            IRestCallService restCallService,
            IVersionManager versionManager,
            IApplicationParameters applicationParameters,
            IAppSettings appSettings,
            IIpMonitor ipMonitor,
            MineTra.Components.Gateway.IAesUtilities aesUtilities,
            ILoginDataManager loginDataManager,
            IRefreshLoginService refreshLoginService,
            ISymphonyIntegrationManager symphonyIntegrationManager,
            IAssemblyService assemblyService,
            IVdiModeService vdiModeService,
            IAccessTokenManager accessTokenManager)
            : base(
                logService,
                logFileUploadService,
                ioService,
                protobufService,
                applicationSettingsCacheService,
                userInfoCacheService,
                networkConnectivityService,
                databaseQueueManager,
                recordingQueueDatabaseManager,
                dialogService,
                taskFactory,
                versionManager,
                applicationParameters,
                appSettings,
                ipMonitor,
                restCallService.ConnectionProvider,
                aesUtilities,
                loginDataManager,
                refreshLoginService,
                assemblyService,
                vdiModeService,
                accessTokenManager)
        {
            _restCallService = restCallService;
            _loginDataManager = loginDataManager;
            _symphonyIntegrationManager = symphonyIntegrationManager;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// Each failure path returns a filled-in result instead of throwing. Only a successful
        /// login sets IsSymphonyLogin and returns the AuthenticationResult as Data.
        /// </summary>
        protected override async Task<LoginStepResult<T>> DoLogin<T>(
            Dictionary<string, string> parameter,
            CancellationTokenSource cancellationTokenSource,
            string userName,
            SecureString password,
            string ssoToken)
        {
            // A 407 from this ping ends the step before any waiting on the pipe. Any other ping
            // status lets the login continue.
            var testProxyPing = await _restCallService.ConnectionProvider.TestProxyPing();
            var result = new LoginStepResult<T>();
            if (testProxyPing.Status == (int)HttpStatusCode.ProxyAuthenticationRequired)
            {
                result.FailedReason = "Proxy Authentication Required...";
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.Message = "Proxy Authentication Required...";

                return result;
            }

            // Polls every 500 ms with no upper bound, so the loop ends only when the pipe connects
            // or cancellation is requested.
            while (!_symphonyIntegrationManager.IsNamedPipeConnected && !cancellationTokenSource.IsCancellationRequested)
            {
                await _taskFactory.Delay(TimeSpan.FromMilliseconds(500), cancellationTokenSource.Token);
            }

            // Checked after the loop because the loop also exits on cancellation while the pipe is
            // still disconnected.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                result.FailedReason = "Cancel Requested";
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Warning;
                result.LogMessage.Message = "description=Request for Symphony JWT cancelled";
                result.Data = default(T);

                return result;
            }

            // A failed token fetch passes its reason, status, log message and result code straight
            // through to the caller.
            var symphonyTokenResult = await GetSymphonyToken(cancellationTokenSource);
            if (symphonyTokenResult.ResultCode != LoginStepResultCode.Success)
            {
                result.FailedReason = symphonyTokenResult.FailedReason;
                result.StatusCode = symphonyTokenResult.StatusCode;
                result.LogMessage = symphonyTokenResult.LogMessage;
                result.ResultCode = symphonyTokenResult.ResultCode;

                return result;
            }

            try
            {
                // The JWT is placed on the shared connection provider only for this call. The
                // finally block resets it to null on every exit, including early returns and
                // exceptions thrown by GetAsync.
                _restCallService.ConnectionProvider.SetAuthenticationHeader(symphonyTokenResult.Data);

                var response = await _restCallService.GetAsync<T>(
                                   parameter,
                                   "Error on Deserializing result from login Rest call.",
                                   timeout: cancellationTokenSource);
                if (response.Status != (int)HttpStatusCode.OK)
                {
                    // Sorts non-200 replies into two groups. A 407, a 429, any other status below
                    // 400 (such as 204 or 302) and any status of 500 or above give Failed. Other
                    // 4xx replies such as 401 or 404 give Unauthorized. For example, 503 gives
                    // Failed with "Invalid Partner token or token has expired", and 401 gives
                    // Unauthorized with "Authentication Failed."
                    if (response.Status == (int)HttpStatusCode.ProxyAuthenticationRequired
                        || response.Status == TooManyRequestsStatusCode
                        || response.Status < (int)HttpStatusCode.BadRequest
                        || response.Status >= (int)HttpStatusCode.InternalServerError)
                    {
                        result.FailedReason = response.Status == TooManyRequestsStatusCode
                            ? "Too many requests. Please try again later."
                            : response.Status == (int)HttpStatusCode.ProxyAuthenticationRequired
                                ? "Proxy Authentication Required..."
                                : "Invalid Partner token or token has expired";
                        result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        result.ResultCode = LoginStepResultCode.Failed;
                        result.LogMessage.Message = $"{response.StatusMsg} statusCode={response.Status} description=Server returned error at DoPartnerLogin.";

                        return result;
                    }

                    result.FailedReason = "Authentication Failed.";
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                    result.ResultCode = LoginStepResultCode.Unauthorized;
                    result.LogMessage.Message = "Authentication Failed.";

                    return result;
                }

                // If Data is empty, or its first item is not an AuthenticationResult, this cast
                // gives null, which is reported the same as a blank auth token.
                var authenticationResult = response.Data.FirstOrDefault() as AuthenticationResult;
                if (authenticationResult == null || string.IsNullOrEmpty(authenticationResult.AuthToken))
                {
                    result.FailedReason = "Server returned blank auth token";
                    result.ResultCode = LoginStepResultCode.Failed;
                    result.StatusCode = response.Status;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                    result.LogMessage.Message =
                        $"{response.StatusMsg} statusCode={response.Status} username={userName} description=Server returned blank auth token at DoPartnerLogin.";

                    return result;
                }

                // A reply with a token but no username is still treated as a failure.
                if (string.IsNullOrEmpty(authenticationResult.Username))
                {
                    result.FailedReason = "Empty username response";
                    result.ResultCode = LoginStepResultCode.Failed;
                    result.StatusCode = response.Status;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                    result.LogMessage.Message = $"{response.StatusMsg} statusCode={response.Status} description==Username is empty.";

                    return result;
                }

                // Set only on this success path, after the token and username have both been
                // checked.
                _loginDataManager.IsSymphonyLogin = true;
                // The as-cast gives null if T is not compatible with AuthenticationResult, but the
                // result code is still Success.
                result.Data = authenticationResult as T;
                result.ResultCode = LoginStepResultCode.Success;

                return result;
            }
            finally
            {
                _restCallService.ConnectionProvider.SetAuthenticationHeader(null);
            }
        }

        protected override string GenerateNetworkDownMessage()
        {
            return "No Network Connection.";
        }

        /// <summary>
        /// The symphonyToken argument is replaced by "&lt;empty&gt;" or "&lt;present&gt;", so the
        /// token value itself never appears in the logged line.
        /// </summary>
        protected override string GetCredentialMessage(string username, string symphonyToken)
        {
            // The logged credential line tells only whether a partner token is present, and the
            // username parameter is ignored.
            return $"symphonyToken={(string.IsNullOrEmpty(symphonyToken) ? "<empty>" : "<present>")}";
        }

        /// <summary>
        /// The base parameters come first, then cmd and action overwrite any keys of the same name.
        /// The command is "oauth2" when OAuth2 is used and "authenticate" otherwise.
        /// </summary>
        protected override Dictionary<string, string> PrepareParameter(Dictionary<string, string> parameter, bool useOAuth2)
        {
            parameter = base.PrepareParameter(parameter, useOAuth2);
            parameter["cmd"] = useOAuth2 ? "oauth2" : "authenticate";
            parameter["action"] = "loginPartner";

            return parameter;
        }

        /// <summary>
        /// Retry is on for every result, including a successful one. It is switched off only in the
        /// case below.
        /// </summary>
        protected override void SetRetry<T>(LoginStepResult<T> result)
        {
            result.Retry = true;
            // Contains is an ordinal, case-sensitive match, so retry is disabled only when the
            // reason contains exactly "Invalid Partner Token" and the code is Failed.
            if (result.ResultCode == LoginStepResultCode.Failed && !string.IsNullOrEmpty(result.FailedReason)
                                                                && result.FailedReason.Contains(
                                                                    "Invalid Partner Token"))
            {
                result.Retry = false;
                // The original reason is replaced with a notice telling the user to log in again
                // with Single Sign On.
                result.FailedReason = "DORBEDEX Trader Notice" + Environment.NewLine
                                      + "The DORBEDEX Trader session has expired. Please login using your Single Sign On";
            }
        }

        /// <summary>
        /// Ignores all of its arguments and always clears the saved password and user name,
        /// whatever savePassword says.
        /// </summary>
        protected override void SetUserNameAndPassword(
            IApplicationSettingsCacheService applicationSettingsCacheService,
            bool savePassword,
            string userName,
            SecureString password)
        {
            applicationSettingsCacheService.LoginSettings.Password = null;
            applicationSettingsCacheService.LoginSettings.UserName = string.Empty;
        }

        /// <summary>
        /// Sends one JWT request and polls the integration cache every 500 ms until a token appears
        /// or cancellation is requested, with no timeout of its own. If the cache already holds a
        /// token, the loop ends at once and that token is returned. Every outcome returns a result
        /// object, and exceptions are caught below.
        /// </summary>
        private async Task<LoginStepResult<string>> GetSymphonyToken(CancellationTokenSource cancellationTokenSource)
        {
            var result = new LoginStepResult<string>();

            if (cancellationTokenSource.IsCancellationRequested)
            {
                result.FailedReason = "Cancel Requested";
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Warning;
                result.LogMessage.Message = "description=Request for Symphony JWT cancelled";
                result.Data = null;

                return result;
            }

            try
            {
                _symphonyIntegrationManager.PipeSender.SendJwtRequest();

                while (string.IsNullOrEmpty(_symphonyIntegrationManager.Cache.SymphonyToken)
                       && !cancellationTokenSource.IsCancellationRequested)
                {
                    await _taskFactory.Delay(TimeSpan.FromMilliseconds(500), cancellationTokenSource.Token);
                }

                if (cancellationTokenSource.IsCancellationRequested)
                {
                    result.FailedReason = "Cancel Requested";
                    result.ResultCode = LoginStepResultCode.Failed;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Warning;
                    result.LogMessage.Message = "description=Request for Symphony JWT cancelled during Get";
                    result.Data = null;
                }
                else if (string.IsNullOrEmpty(_symphonyIntegrationManager.Cache.SymphonyToken))
                {
                    result.FailedReason = "Exception getting Symphony Token";
                    result.ResultCode = LoginStepResultCode.Failed;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Warning;
                    result.LogMessage.Message = "description=Request for Symphony JWT errored.";
                    result.Data = null;
                }
                else
                {
                    result.ResultCode = LoginStepResultCode.Success;
                    result.Data = _symphonyIntegrationManager.Cache.SymphonyToken;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
                    result.LogMessage.Message = $"description=Got JWT token";
                }
            }
            catch (TaskCanceledException)
            {
                result.FailedReason = "Cancel Requested";
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Warning;
                result.LogMessage.Message = $"description=Request for Symphony JWT cancelled during Get";
                result.Data = null;
            }
            catch (Exception e)
            {
                // Any other failure, such as an error from SendJwtRequest, is logged to the remote
                // logger and reported as Failed at Warning level. The exception message is
                // included in the log text.
                _logService.Error(e, "Error calling Partner API", Loggers.Remote);
                result.FailedReason = "Exception getting Symphony Token";
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Warning;
                result.LogMessage.Message = $"description=Request for Symphony JWT errored. error={e.Message}";
                result.Data = null;
            }

            return result;
        }
    }
}
