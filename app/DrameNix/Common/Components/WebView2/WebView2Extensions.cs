using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Authentication;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Extensions;
using DrameNix.Common.Wpf.TouchSupport;
using C9Theme;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;

namespace DrameNix.Common.Components.WebView2
{
    using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;

    public static class WebView2Extensions
    {
        /// <summary>
        /// Configures the WebView2 Component with the supplied proxy credentials.
        /// Useful when using a proxy server that requires authentication.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="proxyInfo">The proxy configuration containing connection and authentication details.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void AddProxyCredentials(this WebView2 webView2, ProxyInfo proxyInfo, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(
                x =>
                {
                    bool credentialsAttempted = false;

                    x.CoreWebView2.BasicAuthenticationRequested -= OnBasicAuthenticationRequested;
                    x.CoreWebView2.BasicAuthenticationRequested += OnBasicAuthenticationRequested;
                    return;

                    void OnBasicAuthenticationRequested(object sender, CoreWebView2BasicAuthenticationRequestedEventArgs eventArgs)
                    {
                        if (!eventArgs.IsProxyRequest(logService))
                        {
                            logService.Info("WebView2 received non-proxy authentication request");
                            eventArgs.Cancel = true;
                            return;
                        }

                        if (credentialsAttempted)
                        {
                            logService.Warn("WebView2 proxy authentication failed, check proxy credentials in Dalmemex settings");
                            eventArgs.Cancel = true;
                            return;
                        }

                        if (!proxyInfo.EnableAutoProxyDetection)
                            logService.Info("WebView2 received a proxy authentication request but Dalmemex is configured to not automatically detect proxy settings.\n" +
                                            "This not is consistent with WebView2 behavior but not necessarily an issue.\n" +
                                            "If a proxy is being used it is generally advised to enable this setting");

                        if (proxyInfo.EnableProxy)
                            logService.Info("Dalmemex is configured to use a manually configured proxy but WebView2 always uses the OS proxy settings.\n" +
                                            "A different proxy configuration in Dalmemex will not affect WebView2 which might not connect correctly");

                        if (!proxyInfo.EnableProxyCredentials)
                        {
                            logService.Info("Dalmemex is configured to not use proxy credentials, " +
                                            "this will cause authentication requests from WebView2 to be ignored and " +
                                            "might cause connection issues if the proxy requires authentication");

                            eventArgs.Cancel = true;
                            return;
                        }

                        credentialsAttempted = true;
                        eventArgs.Response.UserName = proxyInfo.ProxyUserName;
                        eventArgs.Response.Password = proxyInfo.ProxyUserPassword.ConvertToUnsecureString();
                    }
                });
        }

        private static void ExecuteAfterInitialization(this WebView2 webView2, Action<WebView2> onInitializationCompleted)
        {
            if (webView2.CoreWebView2 != null)
            {
                onInitializationCompleted(webView2);
                return;
            }

            webView2.CoreWebView2InitializationCompleted += OnCoreWebView2InitializationCompleted;
            return;

            void OnCoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs a)
            {
                var webView2 = (WebView2) sender;
                onInitializationCompleted(webView2);
                webView2.CoreWebView2InitializationCompleted -= OnCoreWebView2InitializationCompleted;
            }
        }

        private static Task ExecuteAfterInitialization(this WebView2 webView2, Func<WebView2, Task> onInitializationCompleted)
        {
            if (webView2.CoreWebView2 != null)
            {
                return onInitializationCompleted(webView2);
            }

            webView2.CoreWebView2InitializationCompleted += OnCoreWebView2InitializationCompleted;

            return Task.CompletedTask;

            async void OnCoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs a)
            {
                var senderWebView2 = (WebView2) sender;
                await onInitializationCompleted(senderWebView2);
                webView2.CoreWebView2InitializationCompleted -= OnCoreWebView2InitializationCompleted;
            }
        }

        private static string MaskSensitiveHeaderValue(string headerName, string headerValue)
        {
            return string.Equals(headerName, "Authorization", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(headerName, "Proxy-Authorization", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(headerName, "Cookie", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(headerName, "Set-Cookie", StringComparison.OrdinalIgnoreCase)
                ? "***"
                : headerValue;
        }

        private static void LogTraceOnRedirect(object a, CoreWebView2NavigationStartingEventArgs args, ILogService logService)
        {
            if (!args.IsRedirected || !logService.IsTraceEnabled())
                return;

            logService.Trace($"Redirect detected {args.NavigationKind}:{HttpUtility.UrlDecode(args.Uri)}");

            foreach (KeyValuePair<string, string> requestHeader in args.RequestHeaders)
            {
                logService.Trace($"Request Header {requestHeader.Key} : {MaskSensitiveHeaderValue(requestHeader.Key, requestHeader.Value)}");
            }
        }

        private static async void LogTraceResponse(object a, CoreWebView2WebResourceResponseReceivedEventArgs args, ILogService logService)
        {
            string responseText = null;
            try
            {
                using var responseReader = new StreamReader((await args.Response.GetContentAsync())!);
                responseText = responseReader.ReadToEnd();
            }
            catch
            {
                // ignored
            }

            logService.Trace($"Response to request {args.Request.Method}:{HttpUtility.UrlDecode(args.Request.Uri)} {Environment.NewLine} {args.Response.StatusCode} Status: {args.Response.StatusCode}:{args.Response.ReasonPhrase} Content: {responseText}");
            foreach (KeyValuePair<string, string> requestHeader in args.Request.Headers)
            {
                logService.Trace($"Request Header {requestHeader.Key} : {MaskSensitiveHeaderValue(requestHeader.Key, requestHeader.Value)}");
            }

            foreach (KeyValuePair<string, string> responseHeader in args.Response.Headers)
            {
                logService.Trace($"Response Header {responseHeader.Key} : {MaskSensitiveHeaderValue(responseHeader.Key, responseHeader.Value)}");
            }
        }

        /// <summary>
        /// Configures the WebView2 Component to log all new requests and URL redirections.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void AddLoggingActions(this WebView2 webView2, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(
                x =>
                {
                    if (logService.IsTraceEnabled())
                    {
                        x.CoreWebView2.NavigationStarting -= OnNavigationStarting;
                        x.CoreWebView2.NavigationStarting += OnNavigationStarting;

                        x.CoreWebView2.WebResourceResponseReceived -= OnWebResourceResponseReceived;
                        x.CoreWebView2.WebResourceResponseReceived += OnWebResourceResponseReceived;
                    }
                    return;

                    void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs eventArgs) =>
                        LogTraceOnRedirect(sender, eventArgs, logService);

                    void OnWebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs eventArgs) =>
                        LogTraceResponse(sender, eventArgs, logService);
                });
        }

        private static void OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            dynamic eventData = JsonConvert.DeserializeObject(e.WebMessageAsJson);

            if (eventData.eventName == "RedirectLinkRemoved")
            {
                var removedUrl = (string) eventData.removedUrl;
                Console.WriteLine($"Removed from \"{eventData.linkText}\" the link {removedUrl} in the page {((CoreWebView2) sender).Source}");
            }
        }

        /// <summary>
        /// Configures the WebView2 Component to communicate with native code. A context menu is displayed during some actions and the
        /// interaction may be intercepted. If so requested the interaction arguments are forwarded for processing.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static Task AddNativeWebCommunication(this WebView2 webView2, ILogService logService)
        {
            return webView2.ExecuteAfterInitialization(
                async x =>
                {
                    try
                    {
                        x.CoreWebView2.WebMessageReceived -= OnWebMessageReceived;
                        x.CoreWebView2.WebMessageReceived += OnWebMessageReceived;

                        await x.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(
                            "// listen to events\n" +
                            "// events can be raised from anywhere with window.dispatchEvent(new Event('eventName'));\n" +
                            "window.addEventListener('eventName', event => {\n" +
                            "    // propagate event to webView2.CoreWebView2.WebMessageReceived\n" +
                            "    window.chrome.webview.postMessage(event);\n" +
                            "});"
                        );
                    }
                    catch (Exception e)
                    {
                        logService.Warn(e, "It is not possible to add native-web interaction logic to WebView2");
                    }
                });
        }

        /// <summary>
        /// Configures the WebView2 Component to clear all browsing data when the trader is started.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static Task StartOnClearSession(this WebView2 webView2, ILogService logService)
        {
            return webView2.ExecuteAfterInitialization(
                async x =>
                {
                    try
                    {
                        await x.CoreWebView2.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.AllProfile);
                    }
                    catch (Exception e)
                    {
                        logService.Warn(e, "Failed to clear WebView2 Component browsing data");
                    }
                });
        }

        /// <summary>
        /// Clears all browsing data up to N days ago because data is split and redistributed everyday at the configured start of day time.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        /// <param name="nDays">Days from today to start clearing data from.</param>
        public static Task ClearUpToNDaysAgo(this WebView2 webView2, ILogService logService, ushort nDays = 7)
        {
            return webView2.ExecuteAfterInitialization(
                async x =>
                {
                    try
                    {
                        await x.CoreWebView2.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.AllProfile, DateTime.Now.AddYears(-1), DateTime.Now.AddDays(-nDays));
                    }
                    catch (Exception e)
                    {
                        logService.Warn(e, "Failed to clear WebView2 Component browsing data");
                    }
                });
        }

        /// <summary>
        /// Clears the browsing data of the last N days.
        /// Can be useful to clear the data when it is known to be not useful anymore, e.g. when reopening C9SSO browser.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        /// <param name="nDays">Days from today to clear data from.</param>
        public static Task ClearLastNDays(this WebView2 webView2, ILogService logService, ushort nDays = 30)
        {
            return webView2.ExecuteAfterInitialization(
                async x =>
                {
                    try
                    {
                        await x.CoreWebView2.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.AllProfile, DateTime.Now.AddDays(-nDays), DateTime.Now);
                    }
                    catch (Exception e)
                    {
                        logService.Warn(e, "Failed to clear WebView2 Component browsing data");
                    }
                });
        }

        /// <summary>
        /// Configures the WebView2 Component to automatically authenticate with the supplied Bearer Token.
        /// The token is refreshed if it has already expired when subsequent requests are made.
        /// The header Authorization with value Bearer {authToken} is sent only with requests to the host the token belongs to.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="accessTokenManager">Used to manage tokens, provides the required token and stores an updated token on refresh.</param>
        /// <param name="tokenHost">The host the token belongs to; requests to any other host are sent without it.</param>
        public static void AddAuthWithBearerToken(this WebView2 webView2, IAccessTokenManager accessTokenManager, string tokenHost)
        {
            webView2.ExecuteAfterInitialization(
                x =>
                {
                    x.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
                    x.CoreWebView2.WebResourceRequested -= OnWebResourceRequested;
                    x.CoreWebView2.WebResourceRequested += OnWebResourceRequested;
                    return;

                    void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs eventArgs)
                    {
                        if (!Uri.TryCreate(eventArgs.Request.Uri, UriKind.Absolute, out Uri requestUri) ||
                            !string.Equals(requestUri.Host, tokenHost, StringComparison.OrdinalIgnoreCase))
                            return;

                        AccessToken accessToken = accessTokenManager.GetAccessToken(System.Threading.CancellationToken.None);
                        eventArgs.Request.Headers.SetHeader("Authorization", $"Bearer {accessToken.Token}");
                    }
                });
        }

        /// <summary>
        /// Configures the WebView2 Component to prevent external sites from embedding the web application.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        public static void RestrictCors(this WebView2 webView2)
        {
            webView2.ExecuteAfterInitialization(
                x =>
                {
                    x.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
                    x.CoreWebView2.WebResourceRequested -= OnResourceRequested;
                    x.CoreWebView2.WebResourceRequested += OnResourceRequested;
                    return;

                    void OnResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs eventArgs)
                    {
                        eventArgs.Request.Headers.SetHeader("X-Frame-Options", "SAMEORIGIN");
                        eventArgs.Request.Headers.SetHeader("Content-Security-Policy", "frame-ancestors 'self'");
                    }
                });
        }

        /// <summary>
        /// Configures the WebView2 Component to enforce the use of HTTPS only.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        public static void EnforceHttps(this WebView2 webView2)
        {
            webView2.ExecuteAfterInitialization(
                x =>
                {
                    x.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
                    x.CoreWebView2.NavigationStarting -= OnNavigationStarting;
                    x.CoreWebView2.NavigationStarting += OnNavigationStarting;
                    x.CoreWebView2.WebResourceRequested -= OnWebResourceRequested;
                    x.CoreWebView2.WebResourceRequested += OnWebResourceRequested;
                    return;

                    void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs eventArgs)
                    {
                        if (eventArgs.Uri.StartsWith("http://"))
                        {
                            webView2.CoreWebView2.Navigate(eventArgs.Uri.Replace("http://", "https://"));
                        }
                    }

                    void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs eventArgs)
                    {
                        eventArgs.Request.Headers.SetHeader("Strict-Transport-Security", "max-age=31536000; includeSubDomains");
                    }
                });
        }

        /// <summary>
        /// Configures the WebView2 Component to communicate with an object in the web application.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="hostObject">The <see cref="IHostObject"/> instance representing the object.</param>
        public static void AddHostObject(this WebView2 webView2, IHostObject hostObject)
        {
            webView2.ExecuteAfterInitialization(x => { x.CoreWebView2.AddHostObjectToScript(hostObject.Name, hostObject); });
        }

        /// <summary>
        /// Configures the WebView2 Component to ignore function keys when one of the function keys is pressed (whether alone or as a modifier key).
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void IgnoreFunctionKeys(this WebView2 webView2, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(x =>
            {
                if (logService.IsTraceEnabled())
                    return;

                x.PreviewKeyDown -= PreviewKeyDown;
                x.PreviewKeyDown += PreviewKeyDown;
            });
            return;

            void PreviewKeyDown(object sender, KeyEventArgs args)
            {
                Key key = args.Key;

                if (key >= Key.F1 && key <= Key.F24)
                    args.Handled = true;
            }
        }

        /// <summary>
        /// Configures the WebView2 component to prevent key presses other than
        /// safe basic key presses used for basic navigation and edition.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void OnlyAllowBasicKeybindings(this WebView2 webView2, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(
                x =>
                {
                    if (logService.IsTraceEnabled())
                        return;

                    x.PreviewKeyDown -= OnPreviewKeyDown;
                    x.PreviewKeyDown += OnPreviewKeyDown;
                });
            return;

            void OnPreviewKeyDown(object sender, KeyEventArgs args)
            {
                if (args.KeyboardDevice.Modifiers == ModifierKeys.None)
                    return;

                if (!(args.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control) ||
                      args.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift)) ||
                    (args.Key != Key.LeftCtrl && args.Key != Key.RightCtrl &&
                     args.Key != Key.LeftShift && args.Key != Key.RightShift &&
                     args.Key != Key.F && args.Key != Key.K &&
                     args.Key != Key.C && args.Key != Key.X && args.Key != Key.V &&
                     args.Key != Key.Z &&
                     args.Key != Key.A &&
                     args.Key != Key.Back &&
                     args.Key != Key.Left && args.Key != Key.Right &&
                     args.Key != Key.Up && args.Key != Key.Down &&
                     args.Key != Key.Home && args.Key != Key.End &&
                     args.Key != Key.PageUp && args.Key != Key.PageDown))
                    args.Handled = true;
            }
        }

        /// <summary>
        /// Configures the WebView2 Component to adjust its contents to the trader's UI size ratio, and to keep them updated when it changes.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="applicationSizeService">Used to apply on existing WebView2 Components and to listen for changes and update the zoom.</param>
        public static void AdjustZoomToTraderSize(this WebView2 webView2, IApplicationSizeService applicationSizeService)
        {
            webView2.ZoomFactor = applicationSizeService.SelectedRatio;

            void OnSelectedRatioChange(object _, System.ComponentModel.PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(IApplicationSizeService.SelectedRatio))
                {
                    webView2.ZoomFactor = applicationSizeService.SelectedRatio;
                }
            }


            applicationSizeService.PropertyChanged -= OnSelectedRatioChange;
            applicationSizeService.PropertyChanged += OnSelectedRatioChange;
        }

        /// <summary>
        /// Reduces WebView2 content opacity to 50%, maintains cursor icon and disables mouse interactions such as mouse clicks, text highlighting, etc.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        public static async Task FadeContent(this WebView2 webView2)
        {
            await webView2.CoreWebView2.ExecuteScriptAsync(
                "document.body.style.opacity = '0.5';\n" +
                "document.body.style.overflow = 'hidden'; // disable scrolling\n" +
                "document.body.style.userSelect = 'none'; // disable cursor highlight\n" +
                "document.body.style.pointerEvents = 'none'; // disable mouse clicks"
            );
        }

        /// <summary>
        /// Restores WebView2 contents if they were faded beforehand.
        /// This is called automatically when new contents are loaded.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        public static async Task ShowContent(this WebView2 webView2)
        {
            await webView2.CoreWebView2.ExecuteScriptAsync(
                "document.body.style.opacity = '1';\n" +
                "document.body.style.overflow = 'auto'; // restore scrolling\n" +
                "document.body.style.userSelect = 'auto'; // restore cursor highlight\n" +
                "document.body.style.pointerEvents = 'auto'; // restore mouse clicks"
            );
        }

        /// <summary>
        /// Configures the WebView2 Component to ignore requests that attempt to open new windows and instead open them in the current view.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void OpenNewWindowRequestsInCurrentView(this WebView2 webView2, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(
                x =>
                {
                    x.CoreWebView2.NewWindowRequested -= OnNewWindowRequested;
                    x.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
                    return;

                    void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs args)
                    {
                        args.Handled = true;
                        if (string.IsNullOrEmpty(args.Uri))
                        {
                            logService.Info($"Received empty new window redirect request from {x.CoreWebView2.Source}, will be ignored");
                            return;
                        }

                        logService.Info($"Received new window redirect request from {x.CoreWebView2.Source} to {args.Uri}, will be opened in current view");
                        x.CoreWebView2.Navigate(args.Uri);
                    }
                });
        }

        /// <summary>
        /// Causes the current loaded document to play a fade-in from left animation once.
        /// This can be used to better communicate visible state changes to the user.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        public static async Task PlayFadeInFromLeftEntryAnimationOnce(this WebView2 webView2)
        {
            await webView2.CoreWebView2.ExecuteScriptAsync(
                "    (function() {\n" +
                "        const existingTransition = document.body.style.transition;\n" +
                "        document.body.style.transition = '';\n" +
                "        document.body.style.opacity = '0';\n" +
                "        document.body.style.marginLeft = '-30px';\n" +
                "        void document.body.offsetWidth;\n\n" +

                "        document.body.style.transition = 'opacity 0.5s ease, margin 0.5s ease';\n" +
                "        document.body.style.opacity = '1';\n" +
                "        document.body.style.marginLeft = '0';\n" +
                "        setTimeout(() => {\n" +
                "            document.body.style.transition = existingTransition;\n" +
                "        }, 500);\n" +
                "    })();"
            );
        }

        /// <summary>
        /// Causes the current loaded document to play a fade-in from left animation when it's changed from invisible to visible.
        /// This can be used to better communicate visible state changes to the user.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void PlayFadeInFromLeftEntryAnimationOnVisibilityChange(this WebView2 webView2, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(x =>
            {
                x.IsVisibleChanged -= OnIsVisibleChanged;
                x.IsVisibleChanged += OnIsVisibleChanged;
            });
            return;

            async void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                try
                {
                    if (sender is WebView2 { IsVisible: true } senderAsWebView2)
                    {
                        await senderAsWebView2.PlayFadeInFromLeftEntryAnimationOnce();
                    }
                }
                catch (Exception ex)
                {
                    logService.Warn(ex, "It is not possible to render the WebView2 component visibility animation");
                }
            }
        }

        /// <summary>
        /// Rebinds source to a replacement WebView2 component, this is useful when parent is not a WebView2 container.
        /// Useful to force proxy settings collection, using a <see cref="WebView2WithEnvironment"/> will allow you to configure proxy settings.
        /// Warning: New async environment setup provided might set <see cref="WebView2.SourceProperty"/> to a fallback address in case the operation fails.
        /// </summary>
        /// <param name="existingWebView2">The <see cref="WebView2"/> to recreate.</param>
        /// <param name="environmentSetup">New async environment setup for replacement. <see cref="WebView2.SourceProperty"/> will be bound.</param>
        public static async Task<WebView2> ReInitialize(this WebView2 existingWebView2, Func<WebView2, Task> environmentSetup)
        {
            var existingDecorator = (Decorator) existingWebView2.Parent;

            existingDecorator.Child = null;

            var newWebView2 = new WebView2();
            existingDecorator.Child = newWebView2;

            await environmentSetup(newWebView2);

            BindingOperations.SetBinding(
                newWebView2,
                WebView2.SourceProperty,
                BindingOperations.GetBinding(existingWebView2, WebView2.SourceProperty));

            existingWebView2.Dispose();
            return newWebView2;
        }

        /// <summary>
        /// Enables crash-recovery for this <see cref="WebView2"/>. <br/>
        /// <br/>
        /// In 2025-07-21, a problem with WebView2 was detected, in which a <see cref="WebView2.SourceProperty"/> change handler ends up throwing an exception after
        /// the rendering component exits unexpectedly in the OS. <br/>
        /// <br/>
        /// What is most vexing in this approach is that the <see cref="CoreWebView2.ProcessFailed"/> might be raised many times which this approach does not follow.
        /// Any exception is also swallowed and <paramref name="onError"/> is invoked instead, so any uncaught exception is also avoided.
        /// </summary>
        /// <param name="webView2">The <see cref="WebView2"/> control to recover.</param>
        /// <param name="environmentSetup">An async method to setup the <see cref="WebView2"/> settings, invoked after a crash in the UI dispatcher thread.</param>
        /// <param name="dispatcherProvider">Provides the application <see cref="System.Windows.Threading.Dispatcher"/>.</param>
        /// <param name="logService">A log service, used to log exceptions.</param>
        /// <param name="preInitializationSetup">An optional method called after a crash and before <see cref="WebView2WithEnvironment.ReloadEnvironment"/>.</param>
        /// <param name="onError">An optional method called when any exception happens.</param>
        public static void RecoverOnCrash(this WebView2 webView2, Func<Task> environmentSetup, IDispatcherProvider dispatcherProvider, ILogService logService, Action preInitializationSetup = null, Action onError = null)
        {
            webView2.ExecuteAfterInitialization(
                x =>
                {
                    x.CoreWebView2.ProcessFailed -= OnProcessFailed;
                    x.CoreWebView2.ProcessFailed += OnProcessFailed;
                    return;

                    async void OnProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs args)
                    {
                        try
                        {
                            logService.Warn($"WebView2 component has crashed and will be recovered. Current url: {x.Source}, reason: {args.Reason}, exit code: {args.ExitCode}, process description: {args.ProcessDescription}, failure kind: {args.ProcessFailedKind}, failure path: {args.FailureSourceModulePath}");

                            preInitializationSetup?.Invoke();
                            await dispatcherProvider.Dispatcher.BeginInvoke(environmentSetup);
                        }
                        catch (Exception ex)
                        {
                            logService.Error(ex, "It is not possible to recover the crashed WebView2 component, it will not be available until trader is restarted");
                            onError?.Invoke();
                        }
                    }
                });
        }

        /// <summary>
        /// Configures the WebView2 Component to suspend internal processes when it is not used.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void SuspendWhenNotInUse(this WebView2 webView2, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(x =>
            {
                x.IsVisibleChanged -= OnIsVisibleChanged;
                x.IsVisibleChanged += OnIsVisibleChanged;
            });
            return;

            async void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                try
                {
                    var senderAsWebView2 = sender as WebView2;
                    if (senderAsWebView2 != null && !senderAsWebView2.IsVisible && !await senderAsWebView2.CoreWebView2.TrySuspendAsync())
                    {
                        logService.Info($"It is not possible to suspend the WebView2 component while at address {senderAsWebView2.Source}");
                    }
                }
                catch (Exception ex)
                {
                    logService.Warn(ex, "Error while suspending the WebView2 component");
                }
            }
        }

        /// <summary>
        /// Configures the WebView2 Component to use dark Trader theme colors.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        public static void UseTraderColors(this WebView2 webView2)
        {
            var backgroundColor = (System.Windows.Media.Color) Application.Current.Resources[MetroPalette.BackgroundColor];
            webView2.DefaultBackgroundColor = System.Drawing.Color.FromArgb(backgroundColor.A, backgroundColor.R, backgroundColor.G, backgroundColor.B);
        }

        /// <summary>
        /// Uses <see cref="WebView2.IsVisibleChanged"/> to add touch support for cursor visibility.
        /// </summary>
        public static void AddTouchSupportForCursorVisibility(this WebView2 webView2)
        {
            webView2.ExecuteAfterInitialization(x =>
            {
                x.IsVisibleChanged -= OnWebView2VisibilityChanged;
                x.IsVisibleChanged += OnWebView2VisibilityChanged;
            });
            return;

            void OnWebView2VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                object newValue = e.NewValue;
                if (newValue is bool and false)
                {
                    TouchSupportHelper.OnWebView2VisibilityDisabled();
                }
            }
        }

        private static readonly string CachePathBase = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            @"Dalmemex_Technologies\QuabeVia\WebView2Data");

        public static readonly string CachePathSsoLogin = Path.Combine(CachePathBase, "SsoLogin");
        public static readonly string CachePathEnhancedDirectory = Path.Combine(CachePathBase, "EnhancedDirectory");

        /// <summary>
        /// Prevents downloads from WebView2 Component.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void ForbidDownloads(this WebView2 webView2, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(x =>
            {
                x.CoreWebView2.DownloadStarting -= OnDownloadStarting;
                x.CoreWebView2.DownloadStarting += OnDownloadStarting;
            });
            return;

            void OnDownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs args)
            {
                logService.Info($"Download prevented to path {args.ResultFilePath}");
                args.Cancel = true;
            }
        }

        public static readonly DependencyProperty LastConnectionStatusProperty =
            DependencyProperty.RegisterAttached(
                "LastConnectionStatus",
                typeof(bool?),
                typeof(WebView2Extensions),
                new PropertyMetadata(null));

        /// <summary>
        /// Provides a way to track when the connection status changes, helpful to notify graceful network/DNS failures and then recover them gracefully.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="onConnectionRestored">Triggers on regaining connection to the web page.</param>
        /// <param name="onConnectionFailed">Triggers on losing connection to the web page.</param>
        /// <param name="beforeStateChangeAction">Always triggers when there's a change in state, either when losing or regaining configured.</param>
        public static void OnConnectionStatusChange(this WebView2 webView2, Action onConnectionRestored = null, Action onConnectionFailed = null, Action beforeStateChangeAction = null)
        {
            webView2.ExecuteAfterInitialization(x =>
            {
                webView2.SetValue(LastConnectionStatusProperty, true);
                x.CoreWebView2.NavigationCompleted -= OnNavigationCompleted;
                x.CoreWebView2.NavigationCompleted += OnNavigationCompleted;
            });
            return;

            void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs args)
            {
                bool internetConnectionAvailable = args.IsInternetConnectionAvailable();
                if (internetConnectionAvailable == (bool) webView2.GetValue(LastConnectionStatusProperty))
                    return;

                beforeStateChangeAction?.Invoke();

                if (internetConnectionAvailable)
                {
                    webView2.SetValue(LastConnectionStatusProperty, true);
                    onConnectionRestored?.Invoke();
                    return;
                }

                webView2.SetValue(LastConnectionStatusProperty, false);
                onConnectionFailed?.Invoke();
            }
        }

        /// <summary>
        /// Dismisses modals silently using standard responses. Will prevent back and forth URL navigation caused by JavaScript
        /// logic that forces reloading or navigation back to a page based on a user choice.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void DismissModals(this WebView2 webView2, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(x =>
            {
                x.CoreWebView2.ScriptDialogOpening -= OnScriptDialogOpening;
                x.CoreWebView2.ScriptDialogOpening += OnScriptDialogOpening;
            });
            return;

            void OnScriptDialogOpening(object sender, CoreWebView2ScriptDialogOpeningEventArgs args)
            {
                logService.Info($"{args.Kind} modal dismissed from {args.Uri} with message \"{args.Message}\", result message \"{args.ResultText}\"");
                args.Accept();
            }
        }

        /// <summary>
        /// Hosts should define clear boundaries within they should interact. For example, a primary WebView2 Component that should communicate with the web application
        /// so the user can work but should not redirect the user to other external websites, since we do not track or trust external websites. The purpose of this method is
        /// to hinder any such actions initiated inside the web page (e.g. if a link opens).
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        public static void DenyAccessOutsideOfHost(this WebView2 webView2, ILogService logService)
        {
            webView2.ExecuteAfterInitialization(x =>
            {
                x.CoreWebView2.PermissionRequested -= OnOnPermissionRequested;
                x.CoreWebView2.PermissionRequested += OnOnPermissionRequested;
            });
            return;

            void OnOnPermissionRequested(object sender, CoreWebView2PermissionRequestedEventArgs args)
            {
                logService.Info($"Blocked permission request for {args.PermissionKind} from {args.Uri}");
                args.State = CoreWebView2PermissionState.Deny;
            }
        }

        /// <summary>
        /// When no internet connection, reload the configured page after N seconds.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        /// <param name="logService">The log service instance used to write log messages.</param>
        /// <param name="toAddress">Overrides navigation to a custom address instead. Useful when you are using this to wait for a server on the same machine to be started, you would rather let the local server start then navigate to your configured address, using 'localhost' may work. 'https://localhost:7185/' for example.</param>
        /// <param name="nSeconds">How long to wait before reloading, 5 by default.</param>
        public static void OnConnectionErrorReloadOrNavigateToAddressSilentlyEveryNSeconds(this WebView2 webView2, ILogService logService, string toAddress = null, ushort nSeconds = 5)
        {
            webView2.ExecuteAfterInitialization(x =>
            {
                x.CoreWebView2.NavigationCompleted -= OnNavigationCompleted;
                x.CoreWebView2.NavigationCompleted += OnNavigationCompleted;
            });
            return;

            async void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs args)
            {
                try
                {
                    bool internetConnectionAvailable = args.IsInternetConnectionAvailable();
                    webView2.SetValue(LastConnectionStatusProperty, internetConnectionAvailable);

                    if (internetConnectionAvailable)
                        return;

                    if (args.HttpStatusCode == 407)
                    {
                        logService.Warn("Failed WebView2 proxy authentication");
                        return;
                    }

                    await Task.Delay(TimeSpan.FromSeconds(nSeconds));

                    var coreWebView2 = (CoreWebView2) sender;

                    if (toAddress != null)
                    {
                        coreWebView2.Navigate(toAddress);
                        return;
                    }

                    // do not recover if there's no address to recover
                    if (coreWebView2.Source == "about:blank" ||
                        coreWebView2.Source == BindingOperations.GetBinding(webView2, WebView2.SourceProperty)?.FallbackValue as string)
                    {
                        return;
                    }

                    coreWebView2.Reload();
                }
                catch (Exception exception)
                {
                    logService.Warn(exception, $"It is not possible to reload the WebView2 connection to {((CoreWebView2) sender).Source}");
                }
            }
        }

        /// <summary>
        /// Disables horizontal scrolling on the WebView2 component. If scrolling down (vertically) is not applicable, it will be disabled too.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        public static async Task DisableHorizontalScrolling(this WebView2 webView2)
        {
            await webView2.CoreWebView2.ExecuteScriptAsync(
                "    document.documentElement.style.overflowX = 'hidden';\n" +
                "    document.body.style.overflowX = 'hidden';");
        }

        /// <summary>
        /// Re-enables horizontal scrolling if it was previously disabled via <see cref="DisableHorizontalScrolling"/>. Removes custom css changes included by <see cref="DisableHorizontalScrolling"/>.
        /// </summary>
        /// <param name="webView2">The WebView2 Component instance to configure.</param>
        public static async Task EnableHorizontalScrolling(this WebView2 webView2)
        {
            await webView2.CoreWebView2.ExecuteScriptAsync(
                "    document.documentElement.style.overflowX = '';\n" +
                "    document.body.style.overflowX = '';");
        }
    }
}
