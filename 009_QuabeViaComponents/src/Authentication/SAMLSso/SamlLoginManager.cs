/*
 * Runs SAML single sign-on. Login opens a Browser window on the server's SSO entry address, with
 * this object as its request handler, and GetResourceRequestHandler inspects each request for a
 * posted SAMLResponse. When one appears, the Destination attribute is read from the decoded XML
 * and checked against the configured bearer server. The response is then reposted there to obtain
 * a bearer token. The token may first be used to mark the user as working remotely, and is then
 * passed to LoginManager. Closing the window or showing an error is marshalled back to the UI
 * dispatcher captured at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Xml;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.SAMLSso.Helper;
using CefSharp;
using CefSharp.Handler;
using Newtonsoft.Json;
using NLog;

namespace QuabeVia.Components.Authentication.SAMLSso
{
    public class SamlLoginManager : RequestHandler
    {
        private readonly Dispatcher _dispatcher;
        private readonly LoginManager _loginManager;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private Browser _browser;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private const string WorkingRemoteUrl = @"/c9portalws/v3/sso/remote_user";
        private const string SsoLoginUrl = @"/c9portalws/ws.php?v2=true&auth=login-YOUR_AUTH_KEY&cmd=signIn&action=sso&client=";
        private readonly IConnectionProvider _connectionProvider;

        public SamlLoginManager(LoginManager loginManager, IApplicationSettingsCacheService applicationSettingsCacheService, IConnectionProvider connectionProvider)
        {
            InitializeCefSharp();
            _loginManager = loginManager;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _connectionProvider = connectionProvider;
            // This captures the dispatcher of the constructing thread, so the manager must be
            // built on the UI thread that will own the Browser window. CEF callbacks arrive on
            // other threads and use this dispatcher to reach the window.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void Login()
        {
            // The address is the bearer server base plus the fixed SSO path, with the firm id
            // appended as the client query value.
            var address = _applicationSettingsCacheService.ApplicationParameters.BearerServer + SsoLoginUrl +
                          _applicationSettingsCacheService.LoginSettings.FirmId;
            _browser = new Browser();
            _browser.InitializeCall(address, this);
            _browser.Show();
        }

        /// <summary>
        /// CefSharp calls this for each resource request, off the UI thread. Every path returns
        /// null, which leaves the request to default handling, so navigation continues normally and
        /// this override only observes posts.
        /// </summary>
        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request,
            bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            if (request.PostData == null) return null;
            // Only the first post-data element is parsed, as URL-encoded form fields. A post
            // without a SAMLResponse field is ignored.
            var samlResponse = System.Web.HttpUtility.ParseQueryString(request.PostData.Elements[0]
                .GetBody())["SAMLResponse"];
            if (samlResponse == null)
            {
                return null;
            }
            var destination = GetDestination(samlResponse);
            try
            {
                var bearerToken = GetBearerToken(samlResponse, destination);
                if (bearerToken != null)
                {
                    // The remote-working call runs before DoSamlLogin. If it throws, the login is
                    // skipped and the error is shown instead.
                    if (_loginManager.WorkingRemotely)
                    {
                        SetWorkingRemotely(bearerToken);
                    }
                    _loginManager.DoSamlLogin(bearerToken);
                    // WPF objects may only be touched on their own thread, so closing goes through
                    // BeginInvoke. The embedded browser is disposed before the window closes.
                    _dispatcher.BeginInvoke((Action) (() =>
                    {
                        _browser.CloseBrowser();
                        _browser.Close();
                    }));
                }
            }
            catch (Exception e)
            {
                _dispatcher.BeginInvoke((Action) (() =>
                {
                    _browser.ShowError(e.Message);
                }));
            }
            return null;
        }

        private string GetBearerToken(string samlRespose, string destination)
        {
            // Refusing other destinations means the assertion is only ever posted to the
            // configured bearer server.
            if (!IsBearerServerAddress(destination))
            {
                throw new InvalidOperationException("The sign-on response is addressed to an unexpected server.");
            }
            var content = new FormUrlEncodedContent(new Dictionary<string, string>()
            {
                { "SAMLResponse", samlRespose },
            });
            HttpResponseMessage result;
            result = _connectionProvider.GetHttpClient().PostAsync(destination, content).Result;
            var tokenRegex = new Regex(@"Bearer ([^""]*)", RegexOptions.CultureInvariant);
            // Groups[0] is the whole match, including the 7-character "Bearer " prefix, which
            // Remove strips. For example, a body containing Bearer abc" yields abc. With no match
            // the value is empty, Remove throws, and the caller's catch shows that message.
            return tokenRegex.Match(result.Content.ReadAsStringAsync().Result).Groups[0].Value.Remove(0, 7);
        }

        private bool IsBearerServerAddress(string destination)
        {
            Uri destinationUri;
            Uri serverUri;
            if (!Uri.TryCreate(destination, UriKind.Absolute, out destinationUri) ||
                !Uri.TryCreate(_applicationSettingsCacheService.ApplicationParameters.BearerServer, UriKind.Absolute, out serverUri))
            {
                return false;
            }
            // Only scheme, host and port are compared, case-insensitively. Paths may differ
            // freely, so any endpoint on the bearer server passes, while a different scheme or
            // port fails. Either string that is not an absolute URI also fails.
            return Uri.Compare(destinationUri, serverUri, UriComponents.SchemeAndServer, UriFormat.Unescaped,
                       StringComparison.OrdinalIgnoreCase) == 0;
        }

        private void SetWorkingRemotely(string bearerToken)
        {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(_applicationSettingsCacheService.ApplicationParameters.BearerServer + WorkingRemoteUrl);
                    request.Method = "PUT";
                    request.Accept = "application/json";
                    request.Headers["Authorization"] = "Bearer " + bearerToken;
                    request.ContentType = "application/json";
                    
                    var httpResponse = (HttpWebResponse)request.GetResponse();
                    var statusCode = (int)httpResponse.StatusCode;
                    // A status outside 2xx is only logged, so the login still proceeds.
                    if (statusCode < 200 || statusCode > 299)
                    {
                        _logger.Info($"Http request to set user as working remotely failed with status code {statusCode}");
                    }

                }
                catch (Exception exception)
                {
                    _logger.Error(exception.Message);
                    // The exception is rethrown so the caller's catch shows the message and skips
                    // DoSamlLogin.
                    throw;
                }
        }

        private string GetDestination(string samlResponse)
        {
            // The form value is Base64-encoded UTF-8 XML. Invalid Base64 throws FormatException
            // here, and malformed XML throws XmlException on load.
            var base64EncodedBytes = Convert.FromBase64String(samlResponse);
            var destinationXml = Encoding.UTF8.GetString(base64EncodedBytes);
            // A null XmlResolver stops external entities and DTDs from being fetched during
            // parsing.
            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.LoadXml(destinationXml);
            
            var nameSpaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
            nameSpaceManager.AddNamespace("samlp", Helper.StringEnum.GetStringValue(
                SAMLProtocols.SAML_20_PROTOCOL));
            nameSpaceManager.AddNamespace("saml", Helper.StringEnum.GetStringValue(
                SAMLProtocols.SAML_20_ASSERTION));
            nameSpaceManager.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

            // This returns the Destination attribute of the root samlp:Response element, or null
            // when the root is not that element.
            return xmlDocument.SelectSingleNode("/samlp:Response", nameSpaceManager)?.Attributes?["Destination"].Value;
        }

        private void InitializeCefSharp()
        {
            var settings = new CefSharp.Wpf.CefSettings
            {
                CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"CefSharp\Cache"),
                PersistSessionCookies = true
            };
            settings.CefCommandLineArgs.Add("enable-javascript");
            // CEF can be initialized only once per process, so later managers reuse the running
            // instance and their settings are not applied.
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(settings);
            }
        }
    }
}
