/*
 * Performs the SSO variant of a user login step. DoLogin exchanges an SSO token for an
 * authentication result over the REST service, and the other overrides adapt the shared base step
 * to SSO. DoLogin first pings through the proxy, then sends the token as the authentication header
 * for one POST and clears the header in a finally block. Failures come back as a LoginStepResult
 * carrying a reason and a log message rather than as exceptions, and SetRetry later reads that
 * reason to decide on retry. The stored username and password are wiped instead of saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using MineTra.Components.Gateway;
using IApplicationSettingsCacheService = DrameNix.Common.Components.ApplicationConfiguration.IApplicationSettingsCacheService;
using IRefreshLoginService = DrameNix.Common.Components.ActivityRecord.IRefreshLoginService;

namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
	public class UserSsoLoginStep : UserLoginStepBase
	{
		private readonly IRestCallService _restCallService;

		/// <summary>
		/// The base step receives only the connection provider; the full REST service is kept here
		/// for the POST in DoLogin.
		/// </summary>
		public UserSsoLoginStep(
			ILogService logService,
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
			IProtobufService protobufService,
			IAesUtilities aesUtilities,
			ILoginDataManager loginDataManager,
			IRefreshLoginService refreshLoginService,
			IAssemblyService assemblyService,
			IVdiModeService vdiModeService,
			IAccessTokenManager accessTokenManager)
			: base(
				logService,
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
				refreshLoginService,
				assemblyService,
				vdiModeService,
				accessTokenManager)
		{
			_restCallService = restCallService;
		}

		protected override async Task<LoginStepResult<T>> DoLogin<T>(Dictionary<string, string> parameter, CancellationTokenSource cancellationTokenSource, string userName, SecureString password, string ssoToken)
		{
			// The proxy is checked before any header is set, so a 407 here returns early without
			// touching the connection's authentication header.
			var proxyResult = await _restCallService.ConnectionProvider.TestProxyPing();
			LoginStepResult<T> result = new LoginStepResult<T>();

			if (proxyResult.Status == (int)HttpStatusCode.ProxyAuthenticationRequired)
			{
				result.FailedReason = "Proxy Authentication Required...";
				result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
				result.ResultCode = LoginStepResultCode.Failed;
				result.LogMessage.Message = "Proxy Authentication Required...";
				return result;
			}

			new LogEventBuilder(_logService).Message("SSO Login - Proxy ping result").Property("Status", proxyResult.Status.ToString()).Property("Message", proxyResult.StatusMsg).Info();

			try
			{
				// The SSO token is installed on the shared connection provider for this call only.
				// The finally block resets it to null after a success, after each early return and
				// after an exception.
				_restCallService.ConnectionProvider.SetAuthenticationHeader(ssoToken);

				var data = await _restCallService.PostAsync<T>(parameter,
					"Error on Deserializing result from DoSsoLogin Rest call.",
					cancellationTokenSource: cancellationTokenSource);

				if (data.Status != (int)HttpStatusCode.OK)
				{
					// Status mapping: 429 means too many requests, 407 means proxy authentication,
					// and any other non-200 code is reported as an invalid or expired token, which
					// SetRetry treats as not retryable.
					if (data.Status == 429)
						result.FailedReason = "Too many requests. Please try again later.";
					else if (data.Status == (int)HttpStatusCode.ProxyAuthenticationRequired)
						result.FailedReason = "Proxy Authentication Required...";
					else
						result.FailedReason = "Invalid SSO token or token has expired";

					result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
					result.ResultCode = LoginStepResultCode.Failed;
					result.LogMessage.Message = string.Format(
						"{0} statusCode={1} description=Server returned error at DoSsoLogin.",
						data.StatusMsg,
						data.Status
					);
					return result;
				}

				// An empty list, or a first item of another type, yields null here, and the
				// null-conditional check below reports that as a blank token.
				var authenticationResult = data.Data.FirstOrDefault() as AuthenticationResult;
				if (string.IsNullOrEmpty(authenticationResult?.AuthToken))
				{
					result.FailedReason = "Server returned blank auth token";
					result.ResultCode = LoginStepResultCode.Failed;
					result.StatusCode = data.Status;
					result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
					result.LogMessage.Message = string.Format(
						"{0} statusCode={1} username={2} description=Server returned blank auth token at DoUserLogin.",
						data.StatusMsg,
						data.Status,
						userName
					);
					return result;
				}

				if (string.IsNullOrEmpty(authenticationResult.Username))
				{
					result.FailedReason = "Empty username response";
					result.ResultCode = LoginStepResultCode.Failed;
					result.StatusCode = data.Status;
					result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
					result.LogMessage.Message = string.Format(
						"{0} statusCode={1} description==Username is empty.",
						data.StatusMsg,
						data.Status
					);
					return result;
				}

				new LogEventBuilder(_logService).Message("SSO Login - Fetched SSO Token").Property("Status", data.Status.ToString()).Property("Message", data.StatusMsg).Info();

				// Data is set only on success; the failure paths leave it at its default.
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
		/// The credential message tells only whether there is an SSO token; the username is ignored.
		/// </summary>
		protected override string GetCredentialMessage(string username, string ssoToken)
		{
			return $"ssoToken={(string.IsNullOrEmpty(ssoToken) ? "<empty>" : "<present>")}";
		}

		protected override Dictionary<string, string> PrepareParameter(Dictionary<string, string> parameter,
			bool useOAuth2)
		{
			parameter = base.PrepareParameter(parameter, useOAuth2);
			// The command is always overwritten after the base parameters are built. The action is
			// added only for OAuth2; otherwise any action the base added is left as is.
			parameter["cmd"] = "ssoLoginToken";
			if (useOAuth2)
			{
				parameter["action"] = "oauth2";
			}
			return parameter;
		}

		protected override void SetRetry<T>(LoginStepResult<T> result)
		{
			result.Retry = true;
			// Retry hinges on the text "Invalid SSO" that DoLogin writes for unexpected non-200
			// statuses, so rewording that text in DoLogin makes those failures retryable. A match
			// also replaces the reason with a session-expired notice for the user.
			if (result.ResultCode == LoginStepResultCode.Failed &&
			    !string.IsNullOrEmpty(result.FailedReason) &&
			    result.FailedReason.Contains("Invalid SSO"))
			{
				result.Retry = false;
				result.FailedReason = "Dalmemex Notice" + Environment.NewLine +
				                      "The Dalmemex session has expired. Please login using your Single Sign On";
			}
			new LogEventBuilder(_logService).Message("SSO Login - Set Retry").Property("ResultCode", result.ResultCode.ToString()).Property("FailedReason", result.FailedReason).Info();
		}

		protected override void SetUserNameAndPassword(IApplicationSettingsCacheService applicationSettingsCacheService,
			bool savePassword, string userName, SecureString password)
		{
			// Clears the cached credentials whatever savePassword and the passed values are, so an
			// SSO login leaves no username or password saved.
			applicationSettingsCacheService.LoginSettings.Password = null;
			applicationSettingsCacheService.LoginSettings.UserName = string.Empty;
		}
	}
}
