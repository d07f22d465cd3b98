/*
 * Runs the SAML login without a visible window, relying on Integrated Windows Authentication. The
 * constructor initializes Cef with the auth whitelist switches. DoLogin then loads SamlLoginPath
 * in an off-screen browser whose request handler is this step. It waits for the shared completion
 * source or the given timeout, whichever comes first, and maps the outcome to Success, TimeOut or
 * Failed.
 */
using CefSharp;
using CefSharp.OffScreen;
using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using CefSharp.Handler;
using Prism.Ioc;
using C9Logging.Contracts;

namespace QuabeVia.Components.Authentication.SAMLSso
{
    public class SpInitiatedWithIwaLoginStep : SpInitiatedRequestStepBase
    {
        private readonly IContainerProvider _containerProvider;

        public SpInitiatedWithIwaLoginStep(LoginManager loginManager, ILogService logService,
            IApplicationSettingsCacheService applicationSettingsCacheService, IConnectionProvider connectionProvider,
            ITaskFactory taskFactory, IContainerProvider containerProvider, IApplicationParameters applicationParameters)
            : base(loginManager, logService, applicationSettingsCacheService, connectionProvider, taskFactory, applicationParameters)
        {
            _containerProvider = containerProvider;

            // The same configured list goes to both Chromium switches. auth-server-whitelist lets
            // the browser answer Windows authentication challenges from those servers, and
            // auth-delegate-whitelist allows credentials to be delegated to them.
            var setting = new CefSettings
            {
                CefCommandLineArgs =
                {
                    {"auth-delegate-whitelist", _applicationSettingsCacheService.LoginSettings.AuthServerWhiteList},
                    {"auth-server-whitelist", _applicationSettingsCacheService.LoginSettings.AuthServerWhiteList}
                },
            };

            // This runs at construction, so merely creating this step can initialize Cef for the
            // whole process.
            InitializeCefSharp(setting);
        }

        public override async Task<LoginStepResult<T>> DoLogin<T>(TimeSpan timeoutSpan, CancellationTokenSource cancellationTokenSource, LoginStepResult<T> result)
        {
            _logService.Info($"IWA Attempt started: uname={Environment.UserName}, {SamlLoginPath}");

            // Each attempt gets its own RequestContext and off-screen browser; assigning
            // RequestHandler routes the browser's requests to the base class.
            var samlWindow = new ChromiumWebBrowser(SamlLoginPath, new BrowserSettings(false),
                new RequestContext(new RequestContextSettings()), true, null, true)
            {
                RequestHandler = this
            };

            try
            {
                // Task.Delay supplies the timeout. For example, with a 30-second span and no
                // matching SAML post, the delay finishes first and the source stays incomplete.
                await TaskFactory.WhenAny(BearerTokenTaskCompletionSource.Task, Task.Delay(timeoutSpan));

                // IsCompleted is also true for a faulted source. In that case Result throws, and
                // the catch reports Failed rather than TimeOut.
                if (BearerTokenTaskCompletionSource.Task.IsCompleted)
                {
                    var bearerToken = BearerTokenTaskCompletionSource.Task.Result;
                    result.Data = bearerToken as T;
                    result.ResultCode = LoginStepResultCode.Success;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
                    result.LogMessage.Message = "Bearer token has been retrieved";
                }
                else
                {
                    result.FailedReason = "Authentication timed out. Please restart DORBEDEX Trader";
                    result.ResultCode = LoginStepResultCode.TimeOut;
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                    result.LogMessage.Message = "IWA authentication timed out";
                }

            }
            catch (Exception ex)
            {
                result.FailedReason = "Failed to retrieve the bearer token. Please contact support.";
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Fatal;
                result.LogMessage.Message = $"uname={Environment.UserName}, clientId={_applicationSettingsCacheService.LoginSettings.FirmId}, description={ex.Message}";
                result.LogMessage.Exception = ex;
            }
            finally
            {
                // Disposed in every outcome, so the off-screen browser does not outlive the
                // attempt.
                samlWindow.Dispose();
            }

            return result;
        }
    }
}
