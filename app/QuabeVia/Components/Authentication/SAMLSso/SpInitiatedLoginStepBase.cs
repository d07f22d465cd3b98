/*
 * Drives a service-provider-initiated SAML sign-in inside a WebView2 control and turns the
 * identity provider's POST back to the app into a bearer token. StartAsync checks the firm id,
 * resets the shared static completion source once it has completed, and hands off to the
 * subclass's DoLogin. WebView2EnvironmentSetupForSso must run before the control is loaded: it
 * builds an environment with SSO browser arguments and a dedicated cache path, applies settings
 * and proxy credentials, and attaches a request handler. That handler catches the POST to the
 * assertion consumer URL and resends its form fields over HttpClient. It pulls the token from the
 * reply and completes the shared source, which DoLogin can await.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.WebView2;
using DrameNix.Common.Concurrency;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Prism.Ioc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using static DrameNix.Common.Components.Core.ConnectionProvider;

namespace QuabeVia.Components.Authentication.SAMLSso
{
    using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;

    /// <summary>
    /// Subclasses supply DoLogin; the base class supplies setup, token capture and the StartAsync
    /// entry point that feeds DoLogin.
    /// </summary>
    public abstract class SpInitiatedLoginStepBase : ILoginStep, ISpInitiatedLoginManager
    {
        protected readonly ILogService LogService;
        protected readonly IApplicationSettingsCacheService ApplicationSettingsCacheService;
        protected readonly ITaskFactory TaskFactory;
        protected readonly IContainerProvider ContainerProvider;
        private readonly IConnectionProvider _connectionProvider;

        /// <summary>
        /// Static, so it is shared by every instance; once completed it is replaced at the start of
        /// the next login.
        /// </summary>
        protected static TaskCompletionSource<string>
            BearerTokenTaskCompletionSource = new TaskCompletionSource<string>();

        /// <summary>
        /// Called by StartAsync with a fresh result object once the firm id has been checked and
        /// the token source is ready for this attempt.
        /// </summary>
        public abstract Task<LoginStepResult<T>> DoLogin<T>(TimeSpan timeoutSpan, CancellationTokenSource cancellationTokenSource, LoginStepResult<T> result) where T : class;

        

        /// <summary>
        /// Shared base for both the sign-in URL (cmd=signIn) and the assertion consumer URL
        /// (cmd=acs) that the request handler matches, so both must stay built from this same
        /// string.
        /// </summary>
        private const string ServiceProviderUrl =
            "/c9portalws/ws.php?v2=true&auth=AUTH_KEY_PLACEHOLDER";

        protected SpInitiatedLoginStepBase(ILogService logService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            ITaskFactory taskFactory,
            IContainerProvider containerProvider,
            IConnectionProvider connectionProvider)
        {
            LogService = logService;
            ApplicationSettingsCacheService = applicationSettingsCacheService;
            TaskFactory = taskFactory;
            ContainerProvider = containerProvider;
            _connectionProvider = connectionProvider;
        }

        public string StepDisplayMessage => "Loading SSO Credentials...";
        /// <summary>
        /// Starting page of the SSO flow: BearerServer, then this path, then
        /// cmd=signIn&amp;action=sso&amp;client=&lt;FirmId&gt;. For FirmId "F" it ends in
        /// "&amp;cmd=signIn&amp;action=sso&amp;client=F".
        /// </summary>
        protected string SamlLoginPath => $"{ApplicationSettingsCacheService.ApplicationParameters.BearerServer}{ServiceProviderUrl}&cmd=signIn&action=sso&client={ApplicationSettingsCacheService.LoginSettings.FirmId}";

        /// <summary>
        /// Runs for every web request the control raises; it returns early unless the request is
        /// the form POST to the assertion consumer URL. It does not set a response, so the
        /// browser's own request is left in place.
        /// </summary>
        private async Task OnSsoRequestReceived(object sender, CoreWebView2WebResourceRequestedEventArgs args, IConnectionProvider connectionProvider, ILogService logService)
        {
            // The SAML response arrives as a POST form, so GETs and other methods are ignored
            // before any deferral is taken.
            if (args.Request.Method != "POST")
            {
                return;
            }

            // The deferral holds the browser request until this async work finishes; the finally
            // block releases it on every exit path below, including early returns.
            var deferral = args.GetDeferral();

            try
            {
                if (logService.IsTraceEnabled())
                {
                    logService.Trace($"Processing request {args.Request.Method}:{HttpUtility.UrlDecode(args.Request.Uri)}");

                    // Only header names are logged, not their values.
                    foreach (var header in args.Request.Headers)
                    {
                        logService.Trace($"Request Header {header.Key}");
                    }
                }

                var requestUrl = args.Request.Uri;

                // Case-insensitive match against the full consumer URL; it differs from
                // SamlLoginPath only in cmd=acs. Any other POST, such as one to the identity
                // provider itself, returns here.
                if (!requestUrl.ToLowerInvariant().Equals((ApplicationSettingsCacheService.ApplicationParameters.BearerServer + ServiceProviderUrl + "&cmd=acs&action=sso&client=" + ApplicationSettingsCacheService.LoginSettings.FirmId).ToLowerInvariant(), StringComparison.InvariantCulture))
                {
                    return;
                }

                var stream = args.Request.Content;

                string requestBody;

                try
                {
                    // An empty or missing body has nothing to parse, so the handler returns
                    // without completing the token source.
                    if (stream != null && stream.Length > 0)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            requestBody = await reader.ReadToEndAsync();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    logService.Warn("Failed to read request content", e);

                    return;
                }

                // Without a SAMLResponse field there is nothing to exchange, so the token source
                // stays pending.
                var success = TryGetBearerParametersFromSamlResponse(requestBody, logService, out var bearerParameters);
                if (!success)
                {
                    return;
                }

                // The same form fields are posted from the app's own HttpClient to the same URL,
                // so the reply body can be read for the token.
                var httpClient = connectionProvider.GetHttpClient(requestUrl);

                using var content = new FormUrlEncodedContent(bearerParameters);

                using var response = await httpClient.PostAsync(requestUrl, content);

                if (!response.IsSuccessStatusCode)
                {
                    logService.Error($"SAML Response returned status code {(int)response.StatusCode}");
                    return;
                }

                var responseString = await response.Content.ReadAsStringAsync();

                logService.Trace($"BearerToken Response: Status {response.StatusCode}");

                success = TryGetBearer(logService, responseString, out var bearerToken);

                if (!success)
                {
                    return;
                }

                // TrySetResult means only the first token completes the source; later tokens are
                // ignored until StartAsync swaps in a new source.
                BearerTokenTaskCompletionSource.TrySetResult(bearerToken);

            }
            finally
            {
                deferral?.Dispose();
            }
        }

        /// <summary>
        /// Finds the first "quabevia:" followed by characters up to a double quote and returns only
        /// the part after the prefix, e.g. "quabevia:abc\"" gives "abc".
        /// </summary>
        public static bool TryGetBearer(ILogService logService, string responseString, out string bearerToken)
        {
            // Groups[0] is the whole match, prefix included, so the prefix length is cut off
            // below. For a reply containing quabevia:abc" the match is "quabevia:abc" and the
            // token is "abc". A bare "quabevia:" followed by a quote yields an empty token, yet
            // still returns true.
            var match = Regex.Match(responseString,
                "quabevia:([^\"]*)",
                RegexOptions.Compiled | RegexOptions.CultureInvariant);

            if (!match.Success ||
                match.Groups.Count == 0 ||
                match.Groups[0].Value == string.Empty)
            {
                logService.Warn("Could not read Bearer token from response");

                bearerToken = string.Empty;

                return false;
            }

            bearerToken = match.Groups[0].Value.Substring("quabevia:".Length);

            return true;
        }

        /// <summary>
        /// Returns true only when the body parses as a URL-encoded form holding a SAMLResponse
        /// field. On success every form field, not only SAMLResponse, is copied into the
        /// dictionary. On failure the out value is an empty dictionary, never null.
        /// </summary>
        public static bool TryGetBearerParametersFromSamlResponse(string requestBody, ILogService logService,
            out IDictionary<string, string> bearerParameters)
        {
            bearerParameters = new Dictionary<string, string>();

            if (string.IsNullOrEmpty(requestBody))
            {
                return false;
            }

            logService.Trace($"Request Content length: {requestBody.Length}");

            var nvc = HttpUtility.ParseQueryString(requestBody);

            var samlResponse = nvc.Get("SAMLResponse");

            if (samlResponse == null)
            {
                return false;
            }

            logService.Debug("Retrieved SAML response");

            logService.Trace($"Saml Response length: {samlResponse.Length}");

            // Keeps RelayState and any other fields, so the resent form matches the one the
            // browser posted.
            bearerParameters = nvc.AllKeys.ToDictionary(k => k, k => nvc[k]);
            return true;
        }

        /// <summary>
        /// Requires CoreWebView2 to exist, because it adds the filter and the event handler to it.
        /// </summary>
        private void AddSsoActionsInternal(WebView2 webView2, IConnectionProvider connectionProvider, ILogService logService)
        {
            webView2.AddLoggingActions(logService);

            // Event handlers here are async void, so any exception is caught and logged here
            // rather than left to escape the handler.
            EventHandler<CoreWebView2WebResourceRequestedEventArgs> onSsoRequestReceived = async (sender, eventArgs) =>
            {
                try
                {
                    await OnSsoRequestReceived(sender, eventArgs, connectionProvider, logService);
                }
                catch (Exception e)
                {
                    logService.Warn("Error in OnSsoRequestReceived", e);
                }
            };

            // The "*" filter with All contexts raises WebResourceRequested for every request;
            // OnSsoRequestReceived does the narrowing itself.
            webView2.CoreWebView2.AddWebResourceRequestedFilter("*",
                CoreWebView2WebResourceContext.All);

            webView2.CoreWebView2.WebResourceRequested -= onSsoRequestReceived;
            webView2.CoreWebView2.WebResourceRequested += onSsoRequestReceived;
        }

        /// <summary>
        /// When the control is not yet loaded, attaching waits for
        /// CoreWebView2InitializationCompleted, because the core object is not available before
        /// then.
        /// </summary>
        private void AddSsoActions(WebView2 webView2, IConnectionProvider connectionProvider, ILogService logService)
        {
            if (webView2.IsLoaded)
            {
                AddSsoActionsInternal(webView2, connectionProvider, logService);
            }
            else
            {
                webView2.CoreWebView2InitializationCompleted +=
                    (_, _) => { AddSsoActionsInternal(webView2, connectionProvider, logService); };
            }
        }

        /// <summary>
        /// Must be called before the control is loaded, because an environment can only be given
        /// before CoreWebView2 is created.
        /// </summary>
        public async Task WebView2EnvironmentSetupForSso(WebView2 webView2, InitializedLoginState loginType)
        {
            if (webView2.IsLoaded)
            {
                throw new Exception(
                    "WebView2 Environment is already initialized. Setup can only be called before the WebView2 Environment is initialized");
            }

            // With no WebView2 runtime installed, setup is skipped silently and no token handler
            // is attached.
            if (!WebView2Check.IsWebView2RuntimeInstalled(out _))
            {
                return;
            }

            var webView2Environment =
                await GetWebView2EnvironmentForSso(SamlLoginPath, ApplicationSettingsCacheService, LogService, loginType);

            // The steps below touch CoreWebView2, so they must come after this await.
            await webView2.EnsureCoreWebView2Async(webView2Environment);

            ApplySettingsForSsoLogin(webView2, LogService);

            webView2.AddProxyCredentials(ApplicationSettingsCacheService.ProxyInfo, LogService);

            AddSsoActions(webView2, _connectionProvider, LogService);
        }

        private static void ApplySettingsForSsoLogin(WebView2 webView2, ILogService logService)
        {
            var settings = webView2.CoreWebView2.Settings;

            settings.IsBuiltInErrorPageEnabled = true;
            settings.IsStatusBarEnabled = false;
            settings.AreDefaultContextMenusEnabled = false;

            // Developer tools and zoom are turned on only while trace logging is on.
            settings.AreDevToolsEnabled = logService.IsTraceEnabled();
            settings.IsZoomControlEnabled = logService.IsTraceEnabled();
        }

        /// <summary>
        /// Unless options are passed in, they are built from the login type. The browser arguments
        /// are always rebuilt and put after additionalBrowserArguments. With the defaults the
        /// result is "  --enable-javascript --disable-gpu --disable-gpu-compositing", plus the
        /// allowlist flags when they apply.
        /// </summary>
        private static async Task<CoreWebView2Environment> GetWebView2EnvironmentForSso(string targetUrl, IApplicationSettingsCacheService applicationSettingsCacheService, ILogService logService, InitializedLoginState loginType, CoreWebView2EnvironmentOptions environmentOptions = null, string additionalBrowserArguments = "")
        {
            var options = environmentOptions ?? CreateWebView2EnvironmentOptionsForSso(loginType, applicationSettingsCacheService.LoginSettings);

            var builder = new StringBuilder();

            AddBrowserArgumentsForSso(builder, applicationSettingsCacheService);

            options.AdditionalBrowserArguments = $"{additionalBrowserArguments} {builder}";

            // A null browser folder makes WebView2 use the installed runtime. The user data goes
            // to the SSO-specific cache path.
            return await CoreWebView2Environment.CreateAsync(null, WebView2Extensions.CachePathSsoLogin, options);
        }
        private static CoreWebView2EnvironmentOptions CreateWebView2EnvironmentOptionsForSso(
            InitializedLoginState loginType,
            DrameNix.Common.Components.ApplicationConfiguration.LoginSettings loginSettings)
        {
            return new CoreWebView2EnvironmentOptions
            {
                Language = "en-US",
                EnableTrackingPrevention = false,
                AreBrowserExtensionsEnabled = false,
                IsCustomCrashReportingEnabled = true,
                AllowSingleSignOnUsingOSPrimaryAccount = loginType == InitializedLoginState.WithIwa && loginSettings.SpInitiatedWindowsAuto,
                ScrollBarStyle = CoreWebView2ScrollbarStyle.Default
            };
        }

        /// <summary>
        /// Adds the browser arguments used by the WebView2 browser.
        /// </summary>
        /// <param name="builder">The used <see cref="StringBuilder"/>.</param>
        /// <param name="applicationSettingsCacheService">The <see cref="IApplicationSettingsCacheService"/>  instance to use.</param>
        private static void AddBrowserArgumentsForSso(StringBuilder builder, IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            builder.Append(" --enable-javascript")
                .Append(" --disable-gpu")
                .Append(" --disable-gpu-compositing");

            // Allowlist flags are added only when IWA is enabled and a list is set. The same list
            // feeds both flags, so "a,b" gives --auth-server-allowlist="a,b"
            // --auth-delegate-allowlist="a,b".
            if (applicationSettingsCacheService.LoginSettings.IwaEnabled)
            {
                if (!string.IsNullOrEmpty(applicationSettingsCacheService.LoginSettings.AuthServerWhiteList))
                {
                    builder.Append(" --auth-server-allowlist=\"")
                        .Append(applicationSettingsCacheService.LoginSettings.AuthServerWhiteList)
                        .Append("\"")
                        .Append(" --auth-delegate-allowlist=\"")
                        .Append(applicationSettingsCacheService.LoginSettings.AuthServerWhiteList)
                        .Append("\"");
                }
            }
        }
        /// <summary>
        /// Adds the proxy arguments used by the WebView2 browser.
        /// </summary>
        /// <param name="builder">The used <see cref="StringBuilder"/>.</param>
        /// <param name="applicationSettingsCacheService">The <see cref="IApplicationSettingsCacheService"/>  instance to use.</param>
        /// <param name="logService">The <see cref="ILogService"/>  instance to use.</param>
        /// <param name="targetUrl">The target URL for the Content.</param>
        private static void AddBrowserArgumentsProxy(StringBuilder builder, IApplicationSettingsCacheService applicationSettingsCacheService,
            ILogService logService, string targetUrl)
        {
            // The proxy is resolved for this target URL, so a URL the proxy bypasses takes the
            // early return.
            var webProxyInUse = ConnectionProvider.CurrentProxy?.GetProxy(new Uri(targetUrl));

            if (webProxyInUse == null || string.IsNullOrEmpty(webProxyInUse.Host))
            {
                logService.Info($"WebView2 Proxy Setup - Proxy not used. URI: {targetUrl}");
                return;
            }

            builder.Append(" --proxy-server=\"http://");

            if (!string.IsNullOrEmpty(ConnectionProvider.NetworkCredential.UserName)
                    && !string.IsNullOrEmpty(ConnectionProvider.NetworkCredential.Password))
            {
                builder.Append(ConnectionProvider.NetworkCredential.UserName);
                builder.Append(":");
                builder.Append(ConnectionProvider.NetworkCredential.Password);
                builder.Append("@");
            }

            builder.Append(webProxyInUse.Host);
            builder.Append(":");
            builder.Append(webProxyInUse.Port);
            builder.Append("\"");

            if (!string.IsNullOrEmpty(applicationSettingsCacheService.LoginSettings.CefProxyBypassList))
            {
                builder.Append(" --proxy-bypass-list=\"");
                builder.Append(applicationSettingsCacheService.LoginSettings.CefProxyBypassList);
                builder.Append("\"");
            }

            logService.Info($"WebView2 Proxy Setup - Host:{webProxyInUse.Host}, Port:{webProxyInUse.Port}, ByPassList {applicationSettingsCacheService.LoginSettings.CefProxyBypassList}");
        }

        /// <summary>
        /// The first parameter, the extra params values and the publisher's second argument are not
        /// read beyond the Publish call; the timeout and cancellation source are passed straight to
        /// DoLogin.
        /// </summary>
        public async Task<LoginStepResult<T>> StartAsync<T>(bool loadCache, TimeSpan timeoutSpan, ILoginStateContextPublisher stateContextPublisher, CancellationTokenSource cancellationTokenSource, params object[] parameters) where T : class
        {
            stateContextPublisher.Publish(StepDisplayMessage, false);

            var stepResult = new LoginStepResult<T>();

            // A missing firm id would leave the client= part of both SSO URLs empty, so the step
            // fails before any browser work starts.
            if (string.IsNullOrEmpty(ApplicationSettingsCacheService.LoginSettings.FirmId))
            {
                stepResult.FailedReason = "Firm Id is not configured correctly. Please contact support.";
                stepResult.ResultCode = LoginStepResultCode.Failed;
                stepResult.LogMessage.TraderLogLevel = DrameNix.Common.TraderLogLevel.Error;
                stepResult.LogMessage.Message = "FirmId is missing from ini file";
                return stepResult;
            }

            // A completed source still holds the previous login's token, so it is replaced and
            // DoLogin waits for a fresh one. A pending source is kept, so a token already on its
            // way still completes it.
            if (BearerTokenTaskCompletionSource.Task.IsCompleted)
            {
                BearerTokenTaskCompletionSource = new TaskCompletionSource<string>();
            }

            return await DoLogin(timeoutSpan, cancellationTokenSource, stepResult);
        }
    }

}
