/*
 * Performs the username/password REST login on top of UserLoginStepBase by overriding its hooks.
 * DoLogin writes the credentials into the request parameters and posts them. ProcessLoginResult
 * then turns the HTTP status and payload into a LoginStepResult<T>. PrepareParameter adds the
 * command fields, SetUserNameAndPassword stores the entered credentials, and GetCredentialMessage
 * and GenerateNetworkDownMessage supply text. SetRetry decides whether to retry by matching
 * phrases in FailedReason, several of which are produced by ProcessLoginResult, so the texts in
 * the two methods must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using MineTra.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Extensions;
// ReSharper disable ParameterHidesMember

namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    public class UserLoginStep : UserLoginStepBase
    {
        private readonly IRestCallService _restCallService;
        private readonly IConnectionProvider _connectionProvider;

        /// <summary>
        /// The base receives restCallService.ConnectionProvider, and _connectionProvider is set to
        /// that same object. The SSL check in ProcessLoginResult therefore reads the provider used
        /// by the REST call.
        /// </summary>
        public UserLoginStep(ILogService logService,
            ILogFileUploadService logFileUploadService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserInfoCacheService userInfoCacheService,
            INetworkConnectivityService networkConnectivityService,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager,
            IDialogService dialogService,
            ITaskFactory taskFactory,
            ILogonLogoffServiceApi logonLogoffServiceApi,
            IRestCallService restCallService,
            IApplicationParameters applicationParameters,
            IAppSettingsService appSettingsService,
            IIpMonitor ipMonitor,
            IConnectionProvider connectionProvider,
            IProtobufService protobufService,
            IAesUtilities aesUtilities,
            ILoginDataManager loginDataManager,
            IRefreshLoginService refreshLoginService,
            IAssemblyService assemblyService,
            IVdiModeService vdiModeService,
            IAccessTokenManager accessTokenManager)
            : base(logService,
                  logFileUploadService,
                  protobufService,
                  applicationSettingsCacheService,
                  userInfoCacheService,
                  networkConnectivityService,
                  databaseQueueManager,
                  recordingQueueDatabaseManager,
                  dialogService,
                  taskFactory,
                  logonLogoffServiceApi,
                  applicationParameters,
                  appSettingsService,
                  ipMonitor,
                  restCallService.ConnectionProvider,
                  aesUtilities,
                  loginDataManager,
                  refreshLoginService, assemblyService, vdiModeService, accessTokenManager)
        {
            _restCallService = restCallService;
            _connectionProvider = restCallService.ConnectionProvider;
        }

        protected override async Task<LoginStepResult<T>> DoLogin<T>(
            Dictionary<string, string> parameter,
            CancellationTokenSource cancellationTokenSource,
            string userName,
            SecureString password,
            string ssoToken)
        {
            // This writes into the caller's dictionary. The password is converted to a plain
            // string so it can be posted as an ordinary form value.
            parameter["username"] = userName;
            parameter["password"] = password.ConvertToUnsecureString();

            var result = await _restCallService.PostAsync<T>(
                parameter,
                "Error on Deserializing result from login Rest call.",
                cancellationTokenSource: cancellationTokenSource);

            return ProcessLoginResult(result, userName);
        }

        /// <summary>
        /// Checks run in a fixed order: 401, 429, status 0 with an SSL policy error, anything above
        /// 400, and then anything else not 200. A success still needs an AuthenticationResult with
        /// a token and a matching username. For example, 400 is not above 400, so it falls to the
        /// generic non-200 branch, and a 0 without the SSL flag does too.
        /// </summary>
        private LoginStepResult<T> ProcessLoginResult<T>(StatusResponse<T> result, string username) where T : class
        {
            var retVal = new LoginStepResult<T>();

            if (result.Status == 401)
            {
                string msg;
                if (result.StatusMsg.Contains("blocked IP"))
                {
                    var regex = new Regex(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b");
                    var match = regex.Matches(result.StatusMsg);

                    if (match.Count > 0)
                        msg = "Blocked IP:" + match[0];
                    else
                        msg = "Blocked IP";
                }
                else if (result.StatusMsg.Contains("attempted to login from country"))
                {
                    msg = "Login prevented: You appear to be attempting to log in from a restricted territory. Please contact your firm’s administrator.";
                    _logService.Kpi(username + " attempted to login to Trader from a restricted country");
                }
                else if (result.StatusMsg.Contains("You cannot log in with these credentials. Please use your SSO credentials"))
                {
                    msg = "You cannot log in with these credentials. Please use your SSO credentials.";
                    _logService.Kpi("SSO user " + username + " attempted to login with Trader credentials");
                }
                else
                {
                    msg = "Invalid Credentials";
                }

                retVal.FailedReason = msg;
                retVal.ResultCode = LoginStepResultCode.Failed;
                retVal.StatusCode = result.Status;

                retVal.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Warning;
                retVal.LogMessage.Message = $"{result.StatusMsg} statusCode={result.Status} description=Server returned error 401 Unauthorized on incorrect credentials provided at login.";

                return retVal;
            }

            if (result.Status == 429)
            {
                // Picks the first double-quote-delimited segment that starts with "Too many
                // failed". For example, {"error":"Too many failed login attempts"} becomes Too
                // many failed login attempts, which SetRetry then treats as not retryable. If no
                // segment matches, the raw message is kept.
                var status = result.StatusMsg?.Split('\"').FirstOrDefault(x => x.StartsWith("Too many failed"));

                if (status != null)
                {
                    result.StatusMsg = status;
                }
                retVal.FailedReason = result.StatusMsg;
                retVal.ResultCode = LoginStepResultCode.Failed;
                retVal.StatusCode = result.Status;

                retVal.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Warning;
                retVal.LogMessage.Message = $"{result.StatusMsg} statusCode={result.Status}";

                return retVal;
            }

            // A status of 0 counts as an SSL failure only when the provider has flagged a policy
            // error.
            if (result.Status == 0 && _connectionProvider.SslPolicyError)
            {
                retVal.FailedReason = "SSL Certificate Error. Please contact support";
                retVal.ResultCode = LoginStepResultCode.Failed;
                retVal.StatusCode = result.Status;

                retVal.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Warning;
                retVal.LogMessage.Message = $"{result.StatusMsg} statusCode={result.Status} ";

                return retVal;
            }

            if (result.Status > 400)
            {
                // Covers 402–599 and higher, since 401 and 429 have already returned; only 407
                // gets its own text.
                retVal.FailedReason = result.Status == 407 ? "Proxy Authentication Required..." : "Server error please contact support";
                retVal.ResultCode = LoginStepResultCode.Failed;
                retVal.StatusCode = result.Status;

                retVal.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Warning;
                retVal.LogMessage.Message = $"{result.StatusMsg} statusCode={result.Status} username={username}";

                return retVal;
            }

            if (result.Status != 200)
            {
                retVal.FailedReason = result.StatusMsg;
                retVal.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Warning;
                retVal.StatusCode = result.Status;
                retVal.ResultCode = LoginStepResultCode.Failed;
                retVal.LogMessage.Message = $"{result.StatusMsg} statusCode={result.Status} description=Server returned error at rest login.";

                return retVal;
            }

            // Null Data, an empty list, a first item that is not an AuthenticationResult, or an
            // empty token all lead to the blank-token failure below.
            var response = result.Data?.FirstOrDefault();

            if (!(response is AuthenticationResult authResult) || string.IsNullOrEmpty(authResult.AuthToken))
            {
                retVal.FailedReason = "Server returned blank auth token";
                retVal.ResultCode = LoginStepResultCode.Failed;
                retVal.StatusCode = result.Status;

                retVal.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Warning;
                retVal.LogMessage.Message = $"{result.StatusMsg} statusCode={result.Status} username={username} description=Server returned blank auth token at DoUserLogin.";

                return retVal;
            }

            // The comparison is ordinal and case-sensitive, so "user1" sent and "User1" returned
            // is rejected.
            if (!username.Equals(authResult.Username, StringComparison.Ordinal))
            {
                retVal.FailedReason = "Bad username response";
                retVal.ResultCode = LoginStepResultCode.Failed;
                retVal.StatusCode = result.Status;

                retVal.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Warning;
                retVal.LogMessage.Message = $"{result.StatusMsg} statusCode={result.Status} description==Usernames didn't match; received {authResult.Username}, expected {username}.";

                return retVal;
            }

            // response is already a T, so this cast is non-null once the checks above pass.
            retVal.Data = authResult as T;
            retVal.ResultCode = LoginStepResultCode.Success;
            retVal.StatusCode = result.Status;

            return retVal;
        }

        protected override string GenerateNetworkDownMessage()
        {
            return "Please check your network settings and contact IT support to verify your internet connection to Dalmemex (rest.voice-service.example)";
        }

        /// <summary>
        /// Only the username goes into the credential text; the token is left out.
        /// </summary>
        protected override string GetCredentialMessage(string username, string token)
        {
            return "username=" + username;
        }

        /// <summary>
        /// The base fills the dictionary first, and these keys then overwrite any values it set.
        /// When useOAuth2 is false, an existing "action" entry is left unchanged.
        /// </summary>
        protected override Dictionary<string, string> PrepareParameter(Dictionary<string, string> parameter, bool useOAuth2)
        {
            parameter = base.PrepareParameter(parameter, useOAuth2);

            parameter["cmd"] = "loginToken";
            parameter["tfValue"] = "";

            if (useOAuth2)
            {
                parameter["action"] = "oauth2";
            }

            return parameter;
        }

        /// <summary>
        /// Retry defaults to true, including on success. It is turned off only for failures whose
        /// reason contains one of these phrases, and the match is case-sensitive. "Invalid
        /// Credentials", "restricted territory" and "SSO credentials" come from the 401 branch, and
        /// "Too many failed login attempts" from the trimmed 429 text. Others such as "Blocked IP"
        /// or "Server error please contact support" stay retryable.
        /// </summary>
        protected override void SetRetry<T>(LoginStepResult<T> result)
        {
            result.Retry = true;

            if (result.ResultCode == LoginStepResultCode.Failed && result.FailedReason != null)
            {
                if (result.FailedReason.Contains("Incorrect")
                    || result.FailedReason.Contains("Invalid Credentials")
                    || result.FailedReason.Contains("restricted territory")
                    || result.FailedReason.Contains("SSO credentials")
                    || result.FailedReason.Contains("suspended status")
                    || result.FailedReason.Contains("Too many failed login attempts"))
                {
                    result.Retry = false;
                }
            }
        }

        protected override void SetUserNameAndPassword(IApplicationSettingsCacheService applicationSettingsCacheService, bool savePassword, string userName, SecureString password)
        {
            // When savePassword is false, any previously saved password is replaced with an empty
            // SecureString; the username is stored in both cases.
            applicationSettingsCacheService.LoginSettings.Password = savePassword ? password : new SecureString();
            applicationSettingsCacheService.LoginSettings.UserName = userName;
        }
    }
}
