/*
 * Declares the HTTP connection contract: it hands out HttpClient instances per endpoint, holds
 * authentication, proxy and login state, and exposes submit and window-closed commands. It raises
 * OnHttpRequestSend carrying an HttpRequestMessage.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using System.Net.Http;
using System.Security;
using System.Windows.Input;
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.Core
{
    public interface IConnectionProvider
    {
        /// <summary>
        /// Has only a getter, so the timeout can be read through this interface but not set.
        /// </summary>
        int HttpClientTimeOutSeconds { get; }
        bool SslPolicyError { get; }
        void SetAuthenticationHeader(string token);
        void HandleStatusResponse(StatusResponse response);
        void ResetProxyClient();
        void ServerTimeSynced();
        /// <summary>
        /// Both client getters take an endpoint string, so the provider may return different
        /// clients for different endpoints.
        /// </summary>
        HttpClient GetHttpClient(string requestEndPoint);
        HttpClient GetD3Client(string requestEndpoint);
        bool ShowWindow { get; set; }
        string UserName { get; set; }
        SecureString Password { get; set; }
        bool IsFaulted { get; set; }
        string ErrorMessage { get; }
        string ProxyAddress { get; set; }
        bool CanChangeProxy { get; set; }

        void LogOff();
        void PreLogin(IUserPreferenceCacheService userPreferenceCacheService);
        ICommand SubmitCommand { get; }
        ICommand WindowClosedCommand { get; }
        Task<StatusResponse> TestProxyPing();
        void SetLoginHeaders(LoginInfo loginInfo, bool loadCacheData);
        /// <summary>
        /// Has only a getter; ServerTimeSynced is the void call on this interface that relates to
        /// it.
        /// </summary>
        DateTime LastServerTimeSync { get; }
        event EventHandler<HttpRequestMessage> OnHttpRequestSend;
    }
}
