/*
 * Extension helpers that classify HTTP status codes, taken either from a response message or from
 * a raw integer, so callers can test for rate limiting, transient failures or missing
 * authorization.
 */
using System.Net;
using System.Net.Http;

namespace DrameNix.Common.Components.RestCall
{
    public static class HttpResponseMessageExtension
    {
        public const int HttpTooManyRequests = 429; // 429 "Too Many Requests"
        public static bool IsTooManyRequests(this HttpResponseMessage msg)
        {
	        // The int constant is cast to the enum so the comparison works whether or not
	        // HttpStatusCode names 429.
	        return msg.StatusCode == (HttpStatusCode) HttpTooManyRequests;
        }
        public static bool IsTooManyRequests(this int statusCode)
        {
	        return statusCode == HttpTooManyRequests;
        }
        /// <summary>
        /// Only 408, 429, 502, 503 and 504 count as transient; every other code, 500 included,
        /// returns false.
        /// </summary>
        public static bool IsTransient(this int statusCode)
        {
	        switch (statusCode)
	        {
		        case (int)HttpStatusCode.RequestTimeout: // 408
		        case HttpTooManyRequests: // 429
		        case (int)HttpStatusCode.BadGateway: // 502
		        case (int)HttpStatusCode.ServiceUnavailable: // 503
		        case (int)HttpStatusCode.GatewayTimeout: // 504
			        return true;
	        }

	        return false;
        }
        public static bool IsUnauthorized(this int statusCode)
        {
	        return statusCode == (int)HttpStatusCode.Unauthorized;
        }

    }
}
