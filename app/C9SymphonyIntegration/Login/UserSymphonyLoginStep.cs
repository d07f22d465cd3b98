/*
 * Logs the user in with a JWT obtained over the named pipe rather than with a typed user name and
 * password. DoLogin first pings through the proxy, then waits with no time limit for the pipe to
 * connect. GetSymphonyToken then sends a JWT request and polls the shared cache until a token
 * appears. The token is set as the authentication header for one loginPartner REST call, and a
 * finally block clears it again. The HTTP status and the returned AuthenticationResult are mapped
 * to a LoginStepResult. SetRetry then decides whether the base flow retries or sends the user back
 * to the login screen, and saved credentials are blanked.
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using C9SymphonyIntegration.EventsArgs;
using QuabeVia.Components;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace C9SymphonyIntegration.Login
{
    /// <summary>
    /// The base class receives the rest of the login flow; this subclass overrides only how
    /// credentials are fetched, parameters are built, retries are judged and settings are saved.
    /// </summary>
    public class UserSymphonyLoginStep : UserLoginStepBase
    {
        /// <summary>
        /// Used twice per login: its ConnectionProvider runs the proxy ping and holds the temporary
        /// auth header, and GetAsync makes the login call.
        /// </summary>
        private readonly IRestCallService _restCallService;
        private readonly ILoginDataManager _loginDataManager;
        /// <summary>
        /// The source of the pipe connection state, the sender used to request the JWT, and the
        /// cache that receives it.
        /// </summary>
        private readonly ISymphonyIntegrationManager _symphonyIntegrationManager;
        private readonly ITaskFactory _taskFactory;

        /// <summary>
        /// The base gets restCallService.ConnectionProvider rather than the service itself, so both
        /// share the provider whose header this class sets and clears.
        /// </summary>
        public UserSymphonyLoginStep(ILogService logService, ILogFileUploadService logFileUploadService, IProtobufService protobufService, IApplicationSettingsCacheService applicationSettingsCacheService, IUserInfoCacheService userInfoCacheService, INetworkConnectivityService networkConnectivityService, IDatabaseQueueManager databaseQueueManager, IRecordingQueueDatabaseManager recordingQueueDatabaseManager, IDialogService dialogService, ITaskFactory taskFactory, ILogonLogoffServiceApi logonLogoffServiceApi, IRestCallService restCallService, IApplicationParameters applicationParameters, IAppSettingsService appSettings, IIpMonitor ipMonitor, IAesUtilities aesUtilities, ILoginDataManager loginDataManager, IRefreshLoginService refreshLoginService, ISymphonyIntegrationManager symphonyIntegrationManager, IAssemblyService assemblyService, IVdiModeService vdiModeService, IAccessTokenManager accessTokenManager) : base(logService, logFileUploadService, protobufService, applicationSettingsCacheService, userInfoCacheService, networkConnectivityService, databaseQueueManager, recordingQueueDatabaseManager, dialogService, taskFactory, logonLogoffServiceApi, applicationParameters, appSettings, ipMonitor, restCallService.ConnectionProvider, aesUtilities, loginDataManager, refreshLoginService, assemblyService, vdiModeService, accessTokenManager)
        {
            _restCallService = restCallService;
            _loginDataManager = loginDataManager;
            _symphonyIntegrationManager = symphonyIntegrationManager;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// Only userName from the credential arguments reaches the output, inside the blank-token
        /// log message; the token comes from the pipe instead.
        /// </summary>
        protected override async Task<LoginStepResult<T>> DoLogin<T>(Dictionary<string, string> parameter, CancellationTokenSource cancellationTokenSource, string userName, SecureString password, string ssoToken)
        {
            // The ping runs before any pipe waiting, so a proxy that needs credentials fails the
            // step at once.
            StatusResponse checkStatus = await _restCallService.ConnectionProvider.TestProxyPing();

            // A single result object is reused for every outcome; Data stays unset on all failure
            // paths.
            LoginStepResult<T> checkConnectionResult = new LoginStepResult<T>();
            // A 407 here gives OtherError, while the same status from the login call gives Retry.
            if (checkStatus.Status == 407)
            {
                checkConnectionResult.FailedReason = "Proxy Authentication Required...";
                checkConnectionResult.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                checkConnectionResult.ResultCode = LoginStepResultCode.OtherError;
                checkConnectionResult.LogMessage.Message = "Proxy Authentication Required...";
                return checkConnectionResult;
            }

            // first we must wait for Symphony to request that we boot
            while (!_symphonyIntegrationManager.IsNamedPipeConnected && !cancellationTokenSource.IsCancellationRequested)
            {
                // The loop has no time limit; it ends only when the pipe connects, cancellation is
                // requested, or the delay throws.
                await _taskFactory.Delay(TimeSpan.FromMilliseconds(500), cancellationTokenSource.Token);
            }

            // Needed because the loop above also exits on cancellation, which must not be treated
            // as a connected pipe.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                checkConnectionResult.FailedReason = "Cancel Requested";
                checkConnectionResult.ResultCode = LoginStepResultCode.OtherError;
                checkConnectionResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                checkConnectionResult.LogMessage.Message = $"description=Request for Symphony JWT cancelled";
                checkConnectionResult.Data = null;
                return checkConnectionResult;
            }

            // Get the token from Symphony
            LoginStepResult<string> getSymphonyTokenResult = await this.GetSymphonyToken(cancellationTokenSource);
            // The token step's reason, status, log message and code are copied across so the
            // caller sees why the JWT could not be fetched.
            if (getSymphonyTokenResult.ResultCode != LoginStepResultCode.Success)
            {
                checkConnectionResult.FailedReason = getSymphonyTokenResult.FailedReason;
                checkConnectionResult.StatusCode = getSymphonyTokenResult.StatusCode;
                checkConnectionResult.LogMessage = getSymphonyTokenResult.LogMessage;
                checkConnectionResult.ResultCode = getSymphonyTokenResult.ResultCode;
                return checkConnectionResult;
            }

            // There is no catch here: an exception from GetAsync propagates to the caller, but
            // only after the finally block has cleared the header.
            try
            {
                // The header is set on the shared connection provider just for this one call.
                _restCallService.ConnectionProvider.SetAuthenticationHeader(getSymphonyTokenResult.Data);
                StatusResponse<T> statusReponse =
                    await _restCallService.GetAsync<T>(parameters: parameter, errorMsgWhenFailDeserialize: "Error on Deserializing result from login Rest call.", cancellationTokenSource: cancellationTokenSource);
                // Status mapping, for example: 401 skips the 407 and 429 tests and lands in the
                // 400–499 branch as OtherLogonFailure with the "Invalid Partner token" reason,
                // which SetRetry turns into no retry; 500 reaches the last branch and stays
                // retryable.
                if (statusReponse.Status != 200)
                {
                    if (statusReponse.Status == 407)
                    {
                        checkConnectionResult.FailedReason = "Proxy Authentication Required...";
                        checkConnectionResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                        checkConnectionResult.ResultCode = LoginStepResultCode.Retry;
                        checkConnectionResult.LogMessage.Message = $"{statusReponse.StatusMsg} statusCode={statusReponse.Status} description=Server returned error at DoPartnerLogin.";
                    }
                    else if (statusReponse.Status == 429)
                    {
                        checkConnectionResult.FailedReason = "Too many requests. Please try again later.";
                        checkConnectionResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                        checkConnectionResult.ResultCode = LoginStepResultCode.OtherError;
                        checkConnectionResult.LogMessage.Message = $"{statusReponse.StatusMsg} statusCode={statusReponse.Status} description=Server returned error at DoPartnerLogin.";
                    }
                    else if (statusReponse.Status > 399 && statusReponse.Status < 500)
                    {
                        checkConnectionResult.FailedReason = "Invalid Partner token or token has expired";
                        checkConnectionResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                        checkConnectionResult.ResultCode = LoginStepResultCode.OtherLogonFailure;
                        checkConnectionResult.LogMessage.Message = $"{statusReponse.StatusMsg} statusCode={statusReponse.Status} description=Server returned error at DoPartnerLogin.";
                    }
                    else
                    {
                        checkConnectionResult.FailedReason = "Authentication Failed.";
                        checkConnectionResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                        checkConnectionResult.ResultCode = LoginStepResultCode.OtherLogonFailure;
                        checkConnectionResult.LogMessage.Message = "Authentication Failed.";
                    }

                    return checkConnectionResult;
                }

                // Only the first returned item is read, and a cast that does not match gives null,
                // which is reported the same as a blank auth token.
                AuthenticationResult authenticationResult = statusReponse.Data.FirstOrDefault() as AuthenticationResult;
                if (authenticationResult == null || String.IsNullOrEmpty(authenticationResult.AuthToken))
                {
                    checkConnectionResult.FailedReason = "Server returned blank auth token";
                    checkConnectionResult.ResultCode = LoginStepResultCode.OtherError;
                    checkConnectionResult.StatusCode = statusReponse.Status;
                    checkConnectionResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                    checkConnectionResult.LogMessage.Message = $"{statusReponse.StatusMsg} statusCode={statusReponse.Status} username={userName} description=Server returned blank auth token at DoPartnerLogin.";
                    return checkConnectionResult;
                }

                // A token alone is not enough; an empty username also fails the step with
                // OtherError.
                if (String.IsNullOrEmpty(authenticationResult.Username))
                {
                    checkConnectionResult.FailedReason = "Empty username response";
                    checkConnectionResult.ResultCode = LoginStepResultCode.OtherError;
                    checkConnectionResult.StatusCode = statusReponse.Status;
                    checkConnectionResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                    checkConnectionResult.LogMessage.Message = $"{statusReponse.StatusMsg} statusCode={statusReponse.Status} description==Username is empty.";
                    return checkConnectionResult;
                }

                // The flag is set only on this success path, after both the token and username
                // checks have passed.
                _loginDataManager.IsSymphonyLogin = true;
                checkConnectionResult.Data = authenticationResult as T;
                checkConnectionResult.ResultCode = LoginStepResultCode.Success;
                return checkConnectionResult;
            }
            finally
            {
                // This runs on every return and on exceptions, so the JWT never stays in the
                // header after this method ends.
                _restCallService.ConnectionProvider.SetAuthenticationHeader(null);
            }
        }

        protected override string GenerateNetworkDownMessage()
        {
            return $"No Network Connection.";
        }

        /// <summary>
        /// Logs whether a host token is present, in place of a user name, for this login kind.
        /// </summary>
        protected override string GetCredentialMessage(string username, string symphonyToken)
        {
            return $"symphonyToken={(string.IsNullOrEmpty(symphonyToken) ? "<empty>" : "<present>")}";
        }

        /// <summary>
        /// The base prepares the dictionary first; these two keys then overwrite any values it set.
        /// Example: useOAuth2 true gives cmd=oauth2 and action=loginPartner, and false gives
        /// cmd=authenticate.
        /// </summary>
        protected override Dictionary<string, string> PrepareParameter(Dictionary<string, string> parameter, bool useOAuth2)
        {
            parameter = base.PrepareParameter(parameter, useOAuth2);

            parameter["cmd"] = useOAuth2 ? "oauth2" : "authenticate";
            parameter["action"] = "loginPartner";

            return parameter;
        }

        /// <summary>
        /// Every result is marked for retry except an OtherError or OtherLogonFailure whose reason
        /// contains "Invalid Partner Token" in any case; that one goes to the login screen.
        /// </summary>
        protected override void SetRetry<T>(LoginStepResult<T> result)
        {
            // The default is to retry, including for a 407 ping failure and 429.
            result.Retry = true;
            // The match ignores case, so the reason "Invalid Partner token or token has
            // expired" set above matches this text.
            if ((result.ResultCode == LoginStepResultCode.OtherError || result.ResultCode == LoginStepResultCode.OtherLogonFailure) && !string.IsNullOrEmpty(result.FailedReason) && result.FailedReason.IndexOf("Invalid Partner Token", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // invalid partner token needs to go to the login screen
                result.Retry = false;
                // The original reason is overwritten, so the status-code detail is kept only in
                // LogMessage.Message.
                result.FailedReason = $"Dalmemex Notice{Environment.NewLine}The Dalmemex session has expired. Please login using your Single Sign On";
            }
        }

        /// <summary>
        /// Ignores its arguments: whatever savePassword is, the cached login settings get a null
        /// password and an empty user name.
        /// </summary>
        protected override void SetUserNameAndPassword(IApplicationSettingsCacheService applicationSettingsCacheService, bool savePassword, string userName, SecureString password)
        {
            applicationSettingsCacheService.LoginSettings.Password = null;
            applicationSettingsCacheService.LoginSettings.UserName = string.Empty;
        }

        /// <summary>
        /// Requests a JWT over the pipe and waits for it to show up in the shared cache. Every
        /// failure returns OtherError with Data null, so DoLogin can copy the fields across without
        /// checking which case occurred.
        /// </summary>
        private async Task<LoginStepResult<string>> GetSymphonyToken(CancellationTokenSource cancellationTokenSource)
        {
            LoginStepResult<string> getSymphonyTokenResult = new LoginStepResult<string>();
            // Checked before sending, so no JWT request goes out once the login has already been
            // cancelled.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                getSymphonyTokenResult.FailedReason = "Cancel Requested";
                getSymphonyTokenResult.ResultCode = LoginStepResultCode.OtherError;
                getSymphonyTokenResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                getSymphonyTokenResult.LogMessage.Message = $"description=Request for Symphony JWT cancelled";
                getSymphonyTokenResult.Data = null;
                return getSymphonyTokenResult;
            }

            try
            {
                // The reply is not returned here; the method only watches Cache.SymphonyToken, so
                // a token already in the cache from earlier ends the wait at once.
                _symphonyIntegrationManager.PipeSender.SendJwtRequest();

                // Like the pipe wait, this has no time limit and ends only on a non-empty token,
                // cancellation, or an exception.
                while (string.IsNullOrEmpty(_symphonyIntegrationManager.Cache.SymphonyToken) && !cancellationTokenSource.IsCancellationRequested)
                {
                    await _taskFactory.Delay(TimeSpan.FromMilliseconds(500), cancellationTokenSource.Token);
                }

                // Cancellation wins even if a token also arrived, because this check comes before
                // the token is read.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    getSymphonyTokenResult.FailedReason = "Cancel Requested";
                    getSymphonyTokenResult.ResultCode = LoginStepResultCode.OtherError;
                    getSymphonyTokenResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                    getSymphonyTokenResult.LogMessage.Message = $"description=Request for Symphony JWT cancelled during Get";
                    getSymphonyTokenResult.Data = null;
                    return getSymphonyTokenResult;
                }

                // The cache is read again here rather than trusting the loop condition, so a token
                // cleared after the loop exited still fails the step.
                if (string.IsNullOrEmpty(_symphonyIntegrationManager.Cache.SymphonyToken))
                {
                    getSymphonyTokenResult.FailedReason = "Exception getting Symphony Token";
                    getSymphonyTokenResult.ResultCode = LoginStepResultCode.OtherError;
                    getSymphonyTokenResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                    getSymphonyTokenResult.LogMessage.Message = $"description=Request for Symphony JWT errored.";
                    getSymphonyTokenResult.Data = null;
                    return getSymphonyTokenResult;
                }

                getSymphonyTokenResult.ResultCode = LoginStepResultCode.Success;
                // The token is read from the cache a third time; this read is the value handed to
                // DoLogin for the header.
                getSymphonyTokenResult.Data = _symphonyIntegrationManager.Cache.SymphonyToken;
                getSymphonyTokenResult.LogMessage.TraderLogLevel = TraderLogLevel.Info;
                getSymphonyTokenResult.LogMessage.Message = $"description=Got JWT token";
            }
            catch (TaskCanceledException)
            {
                getSymphonyTokenResult.FailedReason = "Cancel Requested";
                getSymphonyTokenResult.ResultCode = LoginStepResultCode.OtherError;
                getSymphonyTokenResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                getSymphonyTokenResult.LogMessage.Message = $"description=Request for Symphony JWT cancelled during Get";
                getSymphonyTokenResult.Data = null;
                return getSymphonyTokenResult;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Error calling Partner API", Loggers.File);
                getSymphonyTokenResult.FailedReason = "Exception getting Symphony Token";
                getSymphonyTokenResult.ResultCode = LoginStepResultCode.OtherError;
                getSymphonyTokenResult.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                getSymphonyTokenResult.LogMessage.Message = $"description=Request for Symphony JWT errored. error={e.Message}";
                getSymphonyTokenResult.Data = null;
                return getSymphonyTokenResult;
            }

            // Reached only after the success branch, since every other path returns inside the try
            // or the catches.
            return getSymphonyTokenResult;
        }
    }
}
