// Stand-in for CefSharp.Handler (package CefSharp.Common): the request handler base classes that
// the sign-in steps derive from. Without a browser nothing calls them.
namespace CefSharp.Handler
{
    /// <summary>
    /// Only these few overridable methods exist here, whereas the real CefSharp handler base
    /// classes offer many more.
    /// </summary>
    public class RequestHandler : IRequestHandler
    {
        protected virtual IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser,
            IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return null;
        }
    }

    public class ResourceRequestHandler : IResourceRequestHandler
    {
        protected virtual IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser,
            IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        protected virtual void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }

        protected virtual void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IRequest request, IResponse response, ref string newUrl)
        {
        }
    }
}
