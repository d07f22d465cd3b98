/*
 * Decides whether a WebView2 basic authentication request comes from a proxy by checking the
 * system proxy settings for the requested uri, and logs the decision.
 */
using C9Logging.Contracts;
using Microsoft.Web.WebView2.Core;
using System;
using System.Diagnostics;
using System.Net;

namespace DrameNix.Common.Components.WebView2
{
    public static class CoreWebView2BasicAuthenticationRequestedEventArgsExtensions
    {
        public static bool IsProxyRequest(this CoreWebView2BasicAuthenticationRequestedEventArgs eventArgs, ILogService logService)
        {
            var uri = new Uri(eventArgs.Uri, UriKind.Absolute);

            var proxy = WebRequest.GetSystemWebProxy();
            var proxyAddress = proxy.GetProxy(uri);

            // GetProxy returns the uri itself when no proxy applies, so a different address for a
            // non-bypassed uri means the request goes through a proxy.
            if (!proxy.IsBypassed(uri) && proxyAddress != uri)
            {
                logService.Debug($"System proxy settings indicate that the uri {uri} is not bypassed, authentication request will be treated as proxy request. Proxy address: {proxyAddress}");
                return true;
            }

            // Loopback uris are also reported as proxy requests, with a warning logged only when
            // no debugger is attached.
            if (uri.IsLoopback)
            {
                if (!Debugger.IsAttached)
                {
                    logService.Warn($"Loopback uri {uri} sent an authorization request, we do not expect this outside of debug scenarios and should be noted");
                }
                return true;
            }

            logService.Debug($"Authentication request for uri {uri} will be treated as non-proxy request");
            return false;
        }
    }
}
