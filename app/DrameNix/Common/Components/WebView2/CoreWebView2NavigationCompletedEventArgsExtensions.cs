/*
 * Judges from a completed WebView2 navigation whether an internet connection is available.
 */
using Microsoft.Web.WebView2.Core;

namespace DrameNix.Common.Components.WebView2
{
    public static class CoreWebView2NavigationCompletedEventArgsExtensions
    {
        public static bool IsInternetConnectionAvailable(this CoreWebView2NavigationCompletedEventArgs args)
        {
            // A successful navigation gives true. The listed unreachable, timeout, invalid
            // response, disconnect, connect, name resolution, unexpected and proxy authentication
            // errors give false. Any other error status still counts as connected.
            return args.IsSuccess || args.WebErrorStatus switch
            {
                CoreWebView2WebErrorStatus.ServerUnreachable or
                CoreWebView2WebErrorStatus.Timeout or
                CoreWebView2WebErrorStatus.ErrorHttpInvalidServerResponse or
                CoreWebView2WebErrorStatus.Disconnected or
                CoreWebView2WebErrorStatus.CannotConnect or
                CoreWebView2WebErrorStatus.HostNameNotResolved or
                CoreWebView2WebErrorStatus.UnexpectedError or
                CoreWebView2WebErrorStatus.ValidProxyAuthenticationRequired => false,
                _ => true
            };
        }
    }
}
