/*
 * Drives a service-provider-initiated SAML login inside an embedded Chromium browser and turns the
 * SAML response into a bearer token. Derived steps point a browser at SamlLoginPath with this
 * object as its request handler, and CefSharp calls GetResourceRequestHandler for every request it
 * makes. That method passes each request to ProcessRequest, which waits for a POST carrying a
 * SAMLResponse whose Destination points back at the configured service-provider server. It then
 * re-posts that response itself and completes BearerTokenTaskCompletionSource with the token, or
 * faults it. DoLogin awaits that source, so it is the only channel between the browser callbacks
 * and the login step.
 */
using CefSharp;
using CefSharp.Handler;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.SAMLSso.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using C9Logging.Contracts;

namespace QuabeVia.Components.Authentication.SAMLSso
{
    public abstract class SpInitiatedRequestStepBase : RequestHandler, ILoginStep, ISpInitiatedLoginManager
    {
        /// <summary>
        /// Single-use result channel: it completes once per instance. The first token or exception
        /// set here is what every later await on this instance sees.
        /// </summary>
        protected readonly TaskCompletionSource<string> BearerTokenTaskCompletionSource = new TaskCompletionSource<string>();
        protected readonly ILogService _logService;
        protected readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IConnectionProvider _connectionProvider;
        protected readonly ITaskFactory TaskFactory;

        /// <summary>
        /// Path and query of the service-provider endpoint. It is both part of SamlLoginPath and
        /// the text a SAML Destination must contain. It is all lowercase, which matches the
        /// lowercased Destination checked in ProcessRequest.
        /// </summary>
        private const string SERVICE_PROVIDER_URL = "/c9portalws/ws.php?v2=true&auth=login-your-auth-key";

        protected SpInitiatedRequestStepBase(LoginManager loginManager, 
            ILogService logService,
            IApplicationSettingsCacheService applicationSettingsCacheService, IConnectionProvider connectionProvider, ITaskFactory taskFactory, IApplicationParameters applicationParameters)
        {
            _logService = logService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _connectionProvider = connectionProvider;
            TaskFactory = taskFactory;
        }

        public string StepDisplayMessage
        {
            get { return "Loading SSO Credentials..."; }
        }

        /// <summary>
        /// Rebuilt from the cached settings on every read: the BearerServer base, then
        /// SERVICE_PROVIDER_URL, then &amp;cmd=signIn&amp;action=sso&amp;client= followed by the
        /// FirmId. StartAsync rejects an empty FirmId before this is used.
        /// </summary>
        protected string SamlLoginPath =>
            _applicationSettingsCacheService.ApplicationParameters.BearerServer + SERVICE_PROVIDER_URL +
            "&cmd=signIn&action=sso&client=" + _applicationSettingsCacheService.LoginSettings.FirmId;

        /// <summary>
        /// Returns true only when a token was delivered. False means the request is not the
        /// expected SAML post (no post data, no SAMLResponse field, wrong Destination) or the token
        /// call failed, and the browser keeps loading. The callback arrives as object and must be a
        /// TaskCompletionSource&lt;string&gt;.
        /// </summary>
        protected bool ProcessRequest(IRequest request, object callback)
        {
            if (request.PostData == null)
                return false;

            if (!(callback is TaskCompletionSource<string> bearerTokenTaskCompletionSource))
            {
                _logService.Error("Failed to setup Task Completion Source");
                return false;
            }

            // Only the first post-data element is read and parsed as a form-encoded body, so
            // SAMLResponse must be in that element.
            var results = HttpUtility.ParseQueryString(request.PostData.Elements[0].GetBody());

            var samlResponse = results["SAMLResponse"];

            if (samlResponse == null)
                return false;

            _logService.Debug("Retrieved SAML response");
            _logService.Trace($"Saml Response length: {samlResponse.Length}");

            string destination = GetDestination(samlResponse);

            // Both checks must pass. The lowercased Destination must contain the endpoint path,
            // and its scheme, host and port must equal those of SamlLoginPath, so a response
            // addressed to another server with the same path is ignored.
            if (destination == null || !destination.ToLowerInvariant().Contains(SERVICE_PROVIDER_URL) || !IsServiceProviderServer(destination))
            {
                _logService.Trace("Destination retrieved from SAML response does not contain expected service provider URL: /c9portalws/ws.php?v2=true&auth=login-your-auth-key. Waiting for further Requests.");
                return false;
            }

            var bearerToken = GetBearerToken(samlResponse, destination);

            if (bearerToken != null)
            {
                _logService.Debug("Bearer token has been retrieved");
                _logService.Trace("Bearer token length: " + bearerToken.Length);
                bearerTokenTaskCompletionSource.TrySetResult(bearerToken);
                return true;
            }

            // SetException throws if the source is already completed. The outer catch then calls
            // TrySetException, which leaves the completed source as it is.
            bearerTokenTaskCompletionSource.SetException(new Exception(
                "SP-Initiated: Failed to retrieve the bearer token"));


            return false;
        }
       
        /// <summary>
        /// Replays the SAML response as a form POST from the application's own HTTP client to the
        /// Destination and scrapes the token from the reply body. Each .Result blocks until that
        /// part of the reply has arrived.
        /// </summary>
        private string GetBearerToken(string samlResponse, string destination)
        {
            var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                {"SAMLResponse", samlResponse}
            });

            var responseMessage = _connectionProvider.GetHttpClient(destination).PostAsync(destination, content);
            var bearerTokenResponse = responseMessage.Result.Content.ReadAsStringAsync();

            _logService.Trace($"BearerToken Response: Status {responseMessage.Result.StatusCode}");
            
            var match = Regex.Match(bearerTokenResponse.Result,
                @"Bearer ([^""]*)",
                RegexOptions.CultureInvariant);

            // Group 0 includes the literal prefix, so Remove(0, 7) drops the seven characters of
            // "Bearer ". For a body containing Bearer abc123 followed by a quote, the result is
            // abc123. No match returns null, which ProcessRequest turns into a faulted source.
            return match.Success ? match.Groups[0].Value.Remove(0, 7) : null;
        }

        private bool IsServiceProviderServer(string destination)
        {
            // If either string is not an absolute URI, the destination is rejected.
            if (!Uri.TryCreate(destination, UriKind.Absolute, out var destinationUri) ||
                !Uri.TryCreate(SamlLoginPath, UriKind.Absolute, out var serviceProviderUri))
                return false;

            // Only scheme, host and port are compared, ignoring case; paths and queries do not
            // matter here.
            return Uri.Compare(destinationUri, serviceProviderUri, UriComponents.SchemeAndServer,
                UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Decodes the base64 SAMLResponse as UTF-8 XML. Invalid base64 or XML throws, and the
        /// exception reaches the catch in GetResourceRequestHandler, which faults the login.
        /// </summary>
        private string GetDestination(string samlResponse)
        {
            byte[] samlData = Convert.FromBase64String(samlResponse);
            var decodedSamlResponse = Encoding.UTF8.GetString(samlData);
            _logService.Trace("DecodedSamlResponse length " + decodedSamlResponse.Length);

            var doc = new XmlDocument();
            doc.LoadXml(decodedSamlResponse);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("samlp", StringEnum.GetStringValue(SAMLProtocols.SAML_20_PROTOCOL));
            nsmgr.AddNamespace("saml", StringEnum.GetStringValue(SAMLProtocols.SAML_20_ASSERTION));
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

            // Reads the Destination attribute of a root samlp:Response element. Any other root
            // element, or a missing attribute, yields null, and ProcessRequest then ignores the
            // request.
            var destination = doc.SelectSingleNode("/samlp:Response", nsmgr)?.Attributes?["Destination"]?.Value;
            _logService.Trace("Destination url to retrieve bearertoken " + destination);
            return destination;
        }

        /// <summary>
        /// Builds the process-wide Cef configuration: command-line switches, user agent, cache and
        /// log paths, and proxy. It then initializes Cef if that has not happened yet.
        /// </summary>
        public static void InitializeCefSharpBase(CefSettingsBase settings, ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService, string samlLoginPath)
        {
            settings.CefCommandLineArgs.Add("enable-javascript");
            settings.CefCommandLineArgs.Add("disable-gpu");
            settings.CefCommandLineArgs.Add("disable-gpu-compositing");

            var v = Environment.OSVersion.Version;
            // For example, version 10.0 on a 64-bit OS gives Windows NT 10.0; Win64; x64, which is
            // placed inside a Chrome-style user-agent string.
            var platform = string.Format("Windows NT {0}.{1}; {2}", v.Major, v.Minor, Environment.Is64BitOperatingSystem ? "Win64; x64" : "Win32; x86");
            settings.CefCommandLineArgs.Add("user-agent", $"Mozilla/5.0 ({platform}) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/117.0.0.0 Safari/537.36");
            
            var localAppData = Environment.GetEnvironmentVariable("localappdata");
            settings.LogSeverity = logService.IsTraceEnabled() ? LogSeverity.Verbose : LogSeverity.Default;
            
            if (localAppData != null)
            {
                settings.CachePath = Path.Combine(localAppData, "CefSharp\\Cache");
                // The tick count in the file name gives each start its own Cef log file.
                settings.LogFile = Path.Combine(localAppData, $@"Dalmemex_Technologies\QuabeVia\log\CefBrowserDebug-{DateTime.Now.Ticks}.log");
            }

            var proxy = ConnectionProvider.CurrentProxy?.GetProxy(new Uri(samlLoginPath));

            // The proxy chosen for the SAML login address is handed to Cef, together with the
            // stored network credential and the configured bypass list. With no proxy host,
            // CefSharpSettings.Proxy is not set.
            if (!string.IsNullOrEmpty(proxy?.Host))
            {
                CefSharpSettings.Proxy = new ProxyOptions(
                    proxy.Host,
                    proxy.Port.ToString(),
                    ConnectionProvider.NetworkCredential.UserName,
                    ConnectionProvider.NetworkCredential.Password,
                    applicationSettingsCacheService.LoginSettings.CefProxyBypassList);

                logService.Info(
                    $"Cef Proxy Setup - Host:{proxy.Host}, Port:{proxy.Port}, ByPassList {applicationSettingsCacheService.LoginSettings.CefProxyBypassList}");
            }
            else
            {
                logService.Info($"Cef Proxy Setup - Proxy not used. URI: {samlLoginPath}");
            }

            // Cef can be initialized only once per process, so whichever step initializes it first
            // fixes these settings. Later calls with different settings, such as
            // PersistSessionCookies or the IWA whitelists, have no effect.
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(settings, true, null);
            }
        }

        protected void InitializeCefSharp(CefSettingsBase settings)
        {
            InitializeCefSharpBase(settings, _logService, _applicationSettingsCacheService, SamlLoginPath);
        }
        
        
        /// <summary>
        /// Publishes the step message, then fails without opening any browser when FirmId is empty,
        /// because SamlLoginPath needs it as the client value. Otherwise DoLogin produces the
        /// result.
        /// </summary>
        public async Task<LoginStepResult<T>> StartAsync<T>(bool loadCache, TimeSpan timeoutSpan, ILoginStateContextPublisher stateContextPublisher, CancellationTokenSource cancellationTokenSource, params object[] parameters) where T : class
        {
            stateContextPublisher.Publish(StepDisplayMessage);
            
            var result = new LoginStepResult<T>();

            if (string.IsNullOrEmpty(_applicationSettingsCacheService.LoginSettings.FirmId))
            {
                result.FailedReason = "Firm Id is not configured correctly. Please contact support.";
                result.ResultCode = LoginStepResultCode.Failed;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                result.LogMessage.Message = "FirmId is missing from ini file";
                return result;
            }
            
            return await DoLogin(timeoutSpan, cancellationTokenSource, result);
        }

    
        public abstract Task<LoginStepResult<T>> DoLogin<T>(TimeSpan timeoutSpan, CancellationTokenSource cancellationTokenSource, LoginStepResult<T> result) where T : class;
        

        
        /// <summary>
        /// CefSharp calls this for each resource request of a browser that uses this handler.
        /// Returning null keeps Cef's default handling; a handler object is returned only to log
        /// traffic.
        /// </summary>
        protected override IResourceRequestHandler GetResourceRequestHandler(
            IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation,
            bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            try
            {
                if (_logService.IsTraceEnabled())
                {
                    var referrer = string.IsNullOrEmpty(request.ReferrerUrl) ? "" : "ReferrerUrl" + HttpUtility.UrlDecode(request.ReferrerUrl);
                    _logService.Info(
                        $"Cef Request - {request.Method} {HttpUtility.UrlDecode(request.Url)} Transition Type {request.TransitionType} {referrer}");
                }

                // Once the token has been delivered, no logging handler is attached for that
                // request.
                if (ProcessRequest(request, BearerTokenTaskCompletionSource))
                {
                    return null;
                }

                if (_logService.IsTraceEnabled())
                {
                    return new VerboseLoggingRequestHandler(_logService);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including base64 or XML errors from GetDestination and HTTP
                // failures from GetBearerToken, faults the shared source. TrySetException leaves
                // an already completed source unchanged.
                BearerTokenTaskCompletionSource.TrySetException(ex);
            }

            return null;
        }
    }
}
