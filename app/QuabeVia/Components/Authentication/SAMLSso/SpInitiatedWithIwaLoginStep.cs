/*
 * Runs the integrated Windows authentication variant of the SAML login step. It sets the
 * SpSsoIwaViewModel address to SamlLoginPath, then waits on the base class's bearer-token task
 * alongside a delay of timeoutSpan. Only the token task's state decides the outcome written to the
 * passed-in result: Success, TimedOut, or Failed through the catch. Unlike the browser step, it
 * changes no visibility.
 */
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Concurrency;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.Authentication.SAMLSso.ViewModels;
using Prism.Ioc;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuabeVia.Components.Authentication.SAMLSso
{
    public class SpInitiatedWithIwaLoginStep : SpInitiatedLoginStepBase
    {
        private readonly SpSsoIwaViewModel _spSsoIwaViewModel;

        public SpInitiatedWithIwaLoginStep(ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService, IConnectionProvider connectionProvider,
            ITaskFactory taskFactory, IContainerProvider containerProvider)
            : base(logService, applicationSettingsCacheService, taskFactory, containerProvider, connectionProvider)
        {
            _spSsoIwaViewModel = ContainerProvider.Resolve<SpSsoIwaViewModel>();
        }

        public override async Task<LoginStepResult<T>> DoLogin<T>(TimeSpan timeoutSpan, CancellationTokenSource cancellationTokenSource, LoginStepResult<T> result)
        {
            LogService.Info($"IWA Attempt started: uname={Environment.UserName}, {SamlLoginPath}");

            try
            {
                _spSsoIwaViewModel.Address = SamlLoginPath;

                // Example: with a timeoutSpan of 30 seconds and a token that arrives after 5, the
                // token task is complete when this wait returns. If no token has come by 30
                // seconds, the task is still incomplete and the else branch reports TimedOut.
                await TaskFactory.WhenAny(BearerTokenTaskCompletionSource.Task, Task.Delay(timeoutSpan));

                // IsCompleted is also true for a faulted or cancelled task; Result then throws,
                // and the catch reports Failed instead of Success.
                if (BearerTokenTaskCompletionSource.Task.IsCompleted)
                {
                    var bearerToken = BearerTokenTaskCompletionSource.Task.Result;
                    // as T yields null Data when the token is not a T.
                    result.Data = bearerToken as T;
                    result.ResultCode = LoginStepResultCode.Success;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
                    result.LogMessage.Message = "Bearer token has been retrieved";
                }

                else
                {
                    result.FailedReason = "Authentication timed out. Please restart Dalmemex";
                    result.ResultCode = LoginStepResultCode.TimedOut;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Warn;
                    result.LogMessage.Message = "IWA authentication timed out";
                }
            }
            catch (Exception ex)
            {
                result.FailedReason = "Failed to retrieve the bearer token. Please contact support.";
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                result.LogMessage.Message = $"uname={Environment.UserName}, clientId={ApplicationSettingsCacheService.LoginSettings.FirmId}, description={ex.Message}";
                result.LogMessage.Exception = ex;
            }

            return result;
        }
    }
}
