// Stand-in for CefSharp.ResponseFilter (package CefSharp.Common): the response filter that would
// copy a response body into the given stream. Without a browser no response passes through it.
using System.IO;

namespace CefSharp.ResponseFilter
{
    public class StreamResponseFilter : IResponseFilter
    {
        public StreamResponseFilter(Stream stream)
        {
        }
    }
}
