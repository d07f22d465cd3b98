// Stand-in for CefSharp (package CefSharp.Common): the browser, frame, request and response types
// that the sign-in request handlers receive. Nothing here loads a page.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CefSharp
{
    /// <summary>
    /// The CefSharp interfaces here are empty, the two enums have no values and Cookie keeps only
    /// Value, whereas the real CefSharp types carry many more members.
    /// </summary>
    public interface IWebBrowser
    {
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
    }

    public enum TransitionType
    {
    }

    public enum UrlRequestStatus
    {
    }

    public interface IRequest
    {
        string Url { get; }

        string Method { get; }

        string ReferrerUrl { get; }

        TransitionType TransitionType { get; }

        NameValueCollection Headers { get; }

        IPostData PostData { get; }
    }

    public interface IPostData
    {
        IList<IPostDataElement> Elements { get; }
    }

    public interface IPostDataElement
    {
        string GetBody();
    }

    public interface IResponse
    {
        string Charset { get; }

        int ErrorCode { get; }

        int StatusCode { get; }

        NameValueCollection Headers { get; }
    }

    public interface IRequestHandler
    {
    }

    public interface IResourceRequestHandler
    {
    }

    public interface IResponseFilter
    {
    }

    public class Cookie
    {
        public string Value { get; set; }
    }

    public interface ICookieVisitor : System.IDisposable
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public class BrowserSettings
    {
        /// <summary>
        /// autoDispose is ignored in this stub.
        /// </summary>
        public BrowserSettings(bool autoDispose)
        {
        }
    }

    public class RequestContextSettings
    {
    }

    public class RequestContext
    {
        public RequestContext(RequestContextSettings settings)
        {
        }
    }
}
