/*
 * Runs the SAML login in a visible embedded browser, so the user can sign in at the identity
 * provider. DoLogin shows the browser through SpSsoIdpViewModel and gives it SamlLoginPath, with
 * this step as the request handler. It then waits on the shared completion source filled by the
 * base class, and hides the browser again whatever the outcome.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.Authentication.SAMLSso.ViewModels;
using Prism.Ioc;
using CefSharp.Wpf;
using C9Logging.Contracts;

namespace QuabeVia.Components.Authentication.SAMLSso
{
    public class SpInitiatedWithIdpLoginStep : SpInitiatedRequestStepBase
    {
        private readonly IContainerProvider _containerProvider;
        private SpSsoIdpViewModel _spSsoIdpViewModel;

        public SpInitiatedWithIdpLoginStep(LoginManager loginManager, ILogService logService,
            IApplicationSettingsCacheService applicationSettingsCacheService, IConnectionProvider connectionProvider, ITaskFactory taskFactory, IContainerProvider containerProvider, IApplicationParameters applicationParameters)
            : base(loginManager,logService, applicationSettingsCacheService,
                connectionProvider, taskFactory, applicationParameters)
        {
            _containerProvider = containerProvider;
        }

        public override async Task<LoginStepResult<T>> DoLogin<T>(TimeSpan timeoutSpan, CancellationTokenSource cancellationTokenSource,
            LoginStepResult<T> result)
        {
            _spSsoIdpViewModel = _containerProvider.Resolve<SpSsoIdpViewModel>();

            var settings = new CefSettings
            {
                PersistSessionCookies = true
            };

            // Has no effect if Cef is already running, for example after the IWA step's
            // constructor has initialized it.
            InitializeCefSharp(settings);

            _logService.Info("SP SSO Browser Attempt started: " + SamlLoginPath);

            _spSsoIdpViewModel.OpenBrowser();
            // Hands the start address, and this step as its CefSharp request handler, to the view
            // model; from then on the base class sees the browser's requests.
            _spSsoIdpViewModel.InitializeCall(SamlLoginPath, this);

            try
            {
                // There is no timeout here. The wait lasts until ProcessRequest or
                // GetResourceRequestHandler completes the source, and a faulted source rethrows
                // into the catch below.
                await BearerTokenTaskCompletionSource.Task;
                // The task is already complete after the await, so Result does not block here.
                var bearerToken = BearerTokenTaskCompletionSource.Task.Result;
                result.Data = bearerToken as T;
                result.ResultCode = LoginStepResultCode.Success;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
                result.LogMessage.Message = "Bearer token has been retrieved";
            }
            catch (Exception ex)
            {
                result.FailedReason = "Failed to retrieve the bearer token. Please contact support.";
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Fatal;
                result.LogMessage.Message = $"uname={Environment.UserName}, clientId={_applicationSettingsCacheService.LoginSettings.FirmId}, description={ex.Message}";
                result.LogMessage.Exception = ex;
            }finally
            {
                // Cef stays initialized for the process, because it cannot be initialized again
                // once shut down; later attempts in this run reuse it.
                _spSsoIdpViewModel.CloseBrowser();
            }

            return result;
        }
        

    }
}
