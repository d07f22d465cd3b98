// Stand-in for CefSharp.OffScreen.ChromiumWebBrowser (package CefSharp.OffScreen): the off-screen
// browser the silent sign-in creates. It loads nothing, so its request handler is never called.
using System;

namespace CefSharp.OffScreen
{
    public class ChromiumWebBrowser : IWebBrowser, IDisposable
    {
        public ChromiumWebBrowser(string address, BrowserSettings browserSettings, RequestContext requestContext,
            bool automaticallyCreateBrowser, Action<IBrowser> onAfterBrowserCreated, bool useLegacyRenderHandler)
        {
        }

        public IRequestHandler RequestHandler { get; set; }

        public void Dispose()
        {
        }
    }
}
