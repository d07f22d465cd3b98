/*
 * Runs the SAML login step that uses a visible browser. It points the shared SpSsoIdpViewModel at
 * the base class's SamlLoginPath, shows the browser, waits for the base's bearer-token task, and
 * fills the passed-in result with success or failure. The view model is resolved once, in the
 * constructor. The browser is hidden again whether the wait succeeds or throws.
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
    public class SpInitiatedWithIdpLoginStep : SpInitiatedLoginStepBase
    {
        private readonly SpSsoIdpViewModel _spSsoIdpViewModel;

        public SpInitiatedWithIdpLoginStep(ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService, IConnectionProvider connectionProvider,
            ITaskFactory taskFactory, IContainerProvider containerProvider)
            : base(logService, applicationSettingsCacheService, taskFactory,containerProvider, connectionProvider)
        {
            _spSsoIdpViewModel = ContainerProvider.Resolve<SpSsoIdpViewModel>();
        }

        public override async Task<LoginStepResult<T>> DoLogin<T>(TimeSpan timeoutSpan, CancellationTokenSource cancellationTokenSource, LoginStepResult<T> result)
        {
            LogService.Info($"SP SSO Browser Attempt started: {SamlLoginPath}");

            try
            {
                _spSsoIdpViewModel.Address = SamlLoginPath;
                _spSsoIdpViewModel.OpenBrowser();

                // No time limit is applied here, so the step waits until the token task completes;
                // a faulted or cancelled task throws into the catch below.
                await BearerTokenTaskCompletionSource.Task;

                var bearerToken = BearerTokenTaskCompletionSource.Task.Result;
                // as T leaves Data null when the token is not a T, and the code still reports
                // Success.
                result.Data = bearerToken as T;
                result.ResultCode = LoginStepResultCode.Success;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
                result.LogMessage.Message = "Bearer token has been retrieved";
            }
            catch (Exception ex)
            {
                result.FailedReason = "Failed to retrieve the bearer token. Please contact support.";
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                result.LogMessage.Message = $"uname={Environment.UserName}, clientId={ApplicationSettingsCacheService.LoginSettings.FirmId}, description={ex.Message}";
                result.LogMessage.Exception = ex;
            }
            finally
            {
                // Runs on both paths, so the message pane replaces the browser even after a
                // failure.
                _spSsoIdpViewModel.CloseBrowser();
            }

            return result;
        }
    }
}
