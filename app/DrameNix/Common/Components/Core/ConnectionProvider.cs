// Stands in for the connection provider that CommonModule registers for IConnectionProvider and whose
// static proxy members the gateways and sign-in steps read: written from its interface and callers.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using Prism.Commands;
using Prism.Mvvm;

namespace DrameNix.Common.Components.Core
{
    /// <summary>
    /// Builds the HTTP clients on the proxy that the proxy settings give, and asks for proxy
    /// credentials when the proxy answers 407.
    /// </summary>
    public class ConnectionProvider : BindableBase, IConnectionProvider
    {
        /// <summary>
        /// The proxy of the last reset; null when no proxy is set.
        /// </summary>
        public static IWebProxy CurrentProxy { get; private set; }

        public static NetworkCredential NetworkCredential { get; private set; } = new NetworkCredential();

        /// <summary>
        /// The media RPC proxy of the last reset; null when it is not enabled.
        /// </summary>
        public static IWebProxy C9MediaRpcProxy { get; private set; }

        private readonly ILogService _logService;
        private readonly IProxyAdapter _proxyAdapter;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly object _lock = new object();
        private HttpClient _httpClient;
        private HttpClient _d3Client;
        private AuthenticationHeaderValue _authenticationHeader;
        private bool _showWindow;
        private bool _isFaulted;
        private string _errorMessage;
        private string _proxyAddress;
        private bool _canChangeProxy = true;

        public ConnectionProvider(ILogService logService, IProxyAdapter proxyAdapter, IApplicationSettingsCacheService applicationSettingsCacheService, IApplicationParameters applicationParameters)
        {
            _logService = logService;
            _proxyAdapter = proxyAdapter;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _applicationParameters = applicationParameters;
            // The proxy page reads and resets the proxy before any login, so the adapter knows the
            // settings from the start; each login reads them again (PreLogin).
            _proxyAdapter.Init(applicationSettingsCacheService);
            SubmitCommand = new DelegateCommand(OnSubmit);
            WindowClosedCommand = new DelegateCommand(() => ShowWindow = false);
        }

        public event EventHandler<HttpRequestMessage> OnHttpRequestSend;

        public int HttpClientTimeOutSeconds => 60;

        public bool SslPolicyError { get; private set; }

        public DateTime LastServerTimeSync { get; private set; }

        public bool ShowWindow
        {
            get => _showWindow;
            set => SetProperty(ref _showWindow, value);
        }

        public string UserName { get; set; }

        public SecureString Password { get; set; }

        public bool IsFaulted
        {
            get => _isFaulted;
            set => SetProperty(ref _isFaulted, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public string ProxyAddress
        {
            get => _proxyAddress;
            set => SetProperty(ref _proxyAddress, value);
        }

        public bool CanChangeProxy
        {
            get => _canChangeProxy;
            set => SetProperty(ref _canChangeProxy, value);
        }

        public ICommand SubmitCommand { get; }

        public ICommand WindowClosedCommand { get; }

        public HttpClient GetHttpClient(string requestEndPoint)
        {
            lock (_lock)
            {
                if (_httpClient == null)
                {
                    _httpClient = CreateClient();
                    _httpClient.DefaultRequestHeaders.Authorization = _authenticationHeader;
                }
                return _httpClient;
            }
        }

        /// <summary>
        /// The directory client goes through the same proxy but carries no back end token.
        /// </summary>
        public HttpClient GetD3Client(string requestEndpoint)
        {
            lock (_lock)
            {
                return _d3Client ?? (_d3Client = CreateClient());
            }
        }

        public void SetAuthenticationHeader(string token)
        {
            lock (_lock)
            {
                _authenticationHeader = string.IsNullOrEmpty(token) ? null : new AuthenticationHeaderValue("Bearer", token);
                if (_httpClient != null)
                {
                    _httpClient.DefaultRequestHeaders.Authorization = _authenticationHeader;
                }
            }
        }

        /// <summary>
        /// Nothing in the parts names further login headers; the token goes through SetAuthenticationHeader.
        /// </summary>
        public void SetLoginHeaders(LoginInfo loginInfo, bool loadCacheData)
        {
        }

        public void HandleStatusResponse(StatusResponse response)
        {
            if (response?.Status == (int)HttpStatusCode.ProxyAuthenticationRequired)
            {
                _logService.Warn("Proxy authentication required");
                ErrorMessage = "Proxy Authentication Required...";
                IsFaulted = true;
                ShowWindow = true;
            }
        }

        /// <summary>
        /// Builds the proxy from the proxy settings again; the clients are made anew on next use.
        /// </summary>
        public void ResetProxyClient()
        {
            var proxyInfo = _proxyAdapter.ProxyInfo;
            if (proxyInfo.EnableProxyCredentials && string.IsNullOrEmpty(UserName))
            {
                UserName = proxyInfo.ProxyUserName;
                Password = proxyInfo.ProxyUserPassword;
            }
            NetworkCredential = Password == null ? new NetworkCredential(UserName, string.Empty) : new NetworkCredential(UserName, Password);

            IWebProxy proxy = null;
            if (proxyInfo.EnableProxy && !string.IsNullOrEmpty(proxyInfo.ProxyAddress))
            {
                proxy = new WebProxy(proxyInfo.ProxyAddress, proxyInfo.ProxyPort);
                ProxyAddress = $"{proxyInfo.ProxyAddress}:{proxyInfo.ProxyPort}";
            }
            else if (proxyInfo.EnableAutoProxyDetection)
            {
                proxy = WebRequest.GetSystemWebProxy();
                ProxyAddress = string.Empty;
            }
            else
            {
                ProxyAddress = string.Empty;
            }

            if (proxy != null && !string.IsNullOrEmpty(NetworkCredential.UserName))
            {
                proxy.Credentials = NetworkCredential;
            }

            CurrentProxy = proxy;
            C9MediaRpcProxy = proxyInfo.EnableC9MediaRpcProxy ? new WebProxy(proxyInfo.C9MediaRpcProxyAddress, proxyInfo.C9MediaRpcProxyPort) : null;

            lock (_lock)
            {
                _httpClient?.Dispose();
                _d3Client?.Dispose();
                _httpClient = null;
                _d3Client = null;
            }
        }

        public void ServerTimeSynced()
        {
            LastServerTimeSync = DateTime.Now;
        }

        /// <summary>
        /// The proxy adapter reads the settings loaded by now, then the clients are built on them.
        /// </summary>
        public void PreLogin(IUserPreferenceCacheService userPreferenceCacheService)
        {
            _proxyAdapter.Init(_applicationSettingsCacheService);
            CanChangeProxy = true;
            SslPolicyError = false;
            ResetProxyClient();
        }

        public void LogOff()
        {
            SetAuthenticationHeader(null);
            CanChangeProxy = true;
        }

        /// <summary>
        /// Asks the back end once through the current proxy; a 407 comes back as the status.
        /// </summary>
        public async Task<StatusResponse> TestProxyPing()
        {
            try
            {
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(HttpClientTimeOutSeconds)))
                {
                    var result = await GetHttpClient(_applicationParameters.RestServer).GetAsync(_applicationParameters.RestServer, cts.Token);
                    var response = new StatusResponse { Status = (int)result.StatusCode, StatusMsg = result.ReasonPhrase };
                    HandleStatusResponse(response);
                    return response;
                }
            }
            catch (Exception ex)
            {
                _logService.Warn(ex, "Proxy ping failed");
                return new StatusResponse { Status = 0, StatusMsg = ex.Message, IsSuccessStatusCode = false };
            }
        }

        private void OnSubmit()
        {
            ShowWindow = false;
            IsFaulted = false;
            ErrorMessage = string.Empty;
            ResetProxyClient();
        }

        private HttpClient CreateClient()
        {
            var handler = new HttpClientHandler
            {
                Proxy = CurrentProxy,
                UseProxy = CurrentProxy != null,
                ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                {
                    SslPolicyError = errors != SslPolicyErrors.None;
                    return !SslPolicyError;
                }
            };
            return new HttpClient(new RequestSendHandler(this, handler)) { Timeout = TimeSpan.FromSeconds(HttpClientTimeOutSeconds) };
        }

        /// <summary>
        /// Raises OnHttpRequestSend before each request leaves.
        /// </summary>
        private class RequestSendHandler : DelegatingHandler
        {
            private readonly ConnectionProvider _owner;

            public RequestSendHandler(ConnectionProvider owner, HttpMessageHandler inner) : base(inner)
            {
                _owner = owner;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                _owner.OnHttpRequestSend?.Invoke(_owner, request);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
