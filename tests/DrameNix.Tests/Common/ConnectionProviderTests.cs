using System;
using System.Net.Http;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Common
{
    // The proxy settings become the proxy the web clients and gateways read; a 407 asks for
    // proxy credentials; the back end token rides on each request.
    public class ConnectionProviderTests
    {
        private class Adapter : IProxyAdapter
        {
            public ProxyInfo ProxyInfo { get; set; } = new ProxyInfo();
            public bool UsesProxySettingsFromCache => true;
            public void Init(IApplicationSettingsCacheService applicationSettingsCache) { }
        }

        private static ConnectionProvider Provider(ProxyInfo proxyInfo) =>
            new ConnectionProvider(Answers.For<ILogService>(), new Adapter { ProxyInfo = proxyInfo },
                Answers.For<IApplicationSettingsCacheService>(), Answers.For<IApplicationParameters>());

        [Fact]
        public void TheProxySettingsGiveTheProxyAndCredentialsThatCallersRead()
        {
            var provider = Provider(new ProxyInfo
            {
                EnableProxy = true, ProxyAddress = "10.1.2.3", ProxyPort = 8080,
                EnableProxyCredentials = true, ProxyUserName = "user", ProxyUserPassword = "secret".ConvertToSecureString(),
                EnableC9MediaRpcProxy = true, C9MediaRpcProxyAddress = "10.9.9.9", C9MediaRpcProxyPort = 3128
            });

            provider.ResetProxyClient();

            Assert.Equal(new Uri("http://10.1.2.3:8080/"), ConnectionProvider.CurrentProxy.GetProxy(new Uri("https://backend.example/")));
            Assert.Equal(new Uri("http://10.9.9.9:3128/"), ConnectionProvider.C9MediaRpcProxy.GetProxy(new Uri("https://backend.example/")));
            Assert.Equal(("user", "secret"), (ConnectionProvider.NetworkCredential.UserName, ConnectionProvider.NetworkCredential.Password));
            Assert.Equal("10.1.2.3:8080", provider.ProxyAddress);

            Provider(new ProxyInfo()).ResetProxyClient();
            Assert.Null(ConnectionProvider.CurrentProxy);
            Assert.Null(ConnectionProvider.C9MediaRpcProxy);
        }

        [Fact]
        public void OnlyAProxyAsking407OpensTheCredentialWindowAndSubmitClosesIt()
        {
            var provider = Provider(new ProxyInfo());
            provider.HandleStatusResponse(new StatusResponse { Status = 500 });
            Assert.False(provider.ShowWindow);

            provider.HandleStatusResponse(new StatusResponse { Status = 407 });
            Assert.True(provider.ShowWindow && provider.IsFaulted);

            provider.UserName = "proxyuser";
            provider.SubmitCommand.Execute(null);

            Assert.False(provider.ShowWindow || provider.IsFaulted);
            Assert.Equal("proxyuser", ConnectionProvider.NetworkCredential.UserName);
        }

        [Fact]
        public void EachRequestCarriesTheTokenAndIsShownToSubscribersBeforeItLeaves()
        {
            var provider = Provider(new ProxyInfo());
            provider.ResetProxyClient();
            provider.SetAuthenticationHeader("token");
            HttpRequestMessage seen = null;
            provider.OnHttpRequestSend += (_, request) => seen = request;

            Assert.ThrowsAny<Exception>(() => provider.GetHttpClient("http://127.0.0.1:1/").GetAsync("http://127.0.0.1:1/").GetAwaiter().GetResult());

            Assert.Equal("Bearer token", seen.Headers.Authorization.ToString());
            provider.SetAuthenticationHeader(string.Empty);
            Assert.Null(provider.GetHttpClient("http://127.0.0.1:1/").DefaultRequestHeaders.Authorization);
        }
    }
}
