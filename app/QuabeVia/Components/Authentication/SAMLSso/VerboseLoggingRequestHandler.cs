/*
 * Trace-only CefSharp resource handler that logs one request's response body, status, error code
 * and headers, and logs its redirects. The base login step creates one per request when trace
 * logging is on. The response filter copies the body into memoryStream, and OnResourceLoadComplete
 * decodes and logs it.
 */
using CefSharp;
using CefSharp.Handler;
using CefSharp.ResponseFilter;
using DrameNix.Contracts;
using System;
using System.IO;
using System.Text;
using System.Web;
using C9Logging.Contracts;

namespace QuabeVia.Components.Authentication.SAMLSso
{
    public class VerboseLoggingRequestHandler : ResourceRequestHandler
    {
        private readonly ILogService _logService;

        /// <summary>
        /// Per-handler buffer; since each request gets its own handler, it holds that request's
        /// body.
        /// </summary>
        private readonly MemoryStream memoryStream = new MemoryStream();

        public VerboseLoggingRequestHandler(ILogService logService)
        {
            _logService = logService;
        }

        protected override IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser,
            IFrame frame, IRequest request, IResponse response)
        {
            // StreamResponseFilter copies the response body into memoryStream as Cef receives it.
            return new StreamResponseFilter(memoryStream);
        }

        protected override void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
            var bytes = memoryStream.ToArray();

            var resourceResponse = string.Empty;

            // Charset is compared exactly, so only utf-8 and iso-8859-1 are decoded. Any other
            // value, including differently cased names or none, logs an empty body.
            if (response.Charset == "utf-8")
            {
                resourceResponse = UTF8Encoding.UTF8.GetString(bytes);
            }
            else if (response.Charset == "iso-8859-1")
            {
                resourceResponse = Encoding.GetEncoding("ISO-8859-1").GetString(bytes);
            }
           
            string requestFailed = $"ErrorCode: {response.ErrorCode}";
                
            _logService.Trace($"Response to request {request.Method}:{HttpUtility.UrlDecode(request.Url)} {Environment.NewLine} " +
                $"{requestFailed} Status: {response.StatusCode}:{resourceResponse}");

            // Each header is logged as its own trace line, request headers first and then response
            // headers.
            for (int i = 0; i < request.Headers.Count; i++)
            {
                _logService.Trace("Request Header " + request.Headers.GetKey(i) + " : " + request.Headers[i]);
            }
            for (int x = 0; x < response.Headers.Count; x++)
            {
                _logService.Trace("Response Header " + response.Headers.GetKey(x) + " : " + response.Headers[x]);
            }
        }

        protected override void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
            IRequest request, IResponse response, ref string newUrl)
        {
            // Logs the original URL and the redirect target, both URL-decoded; newUrl is only
            // read, so the redirect proceeds unchanged.
            _logService.Trace($"Redirect detected original request {request.Method}:{HttpUtility.UrlDecode(request.Url)} {Environment.NewLine}" +
                $" Response: {response.StatusCode} {Environment.NewLine} Redirect url: {HttpUtility.UrlDecode(newUrl)}");

            for (int i = 0; i < request.Headers.Count; i++)
            {
                _logService.Trace("Request Header " + request.Headers.GetKey(i) + " : " + request.Headers[i]);
            }
            for (int x = 0; x < response.Headers.Count; x++)
            {
                _logService.Trace("Response Header " + response.Headers.GetKey(x) + " : " + response.Headers[x]);
            }
        }
    }
}
