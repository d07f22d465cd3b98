/*
 * Builds Polly async retry policies for HTTP calls. Each policy retries on any exception except
 * TaskCanceledException, and on a failed response that RetryFilter accepts. In RetryPolicy the
 * result predicate, the sleep provider and the retry callback share closure variables, so the last
 * response can drive the rate-limit update and the wait time. CallRecordUploadPolicy uses only a
 * linear delay. The Polly Context passed to an execution must already hold an int under
 * "retryAttempts", and GetRetryTime also needs "originalAttemptTime", or the casts in the retry
 * callback and in GetRetryTime throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DrameNix.Common.Components.Logging;
using Polly;
using Polly.Retry;

namespace DrameNix.Common.Components.RestCall
{
    /// <summary>
    ///  See https://github.com/App-vNext/Polly
    /// </summary>
    public static class PollyRetry
    {
        /// <summary>
        /// Responses with these codes go back to the caller without a retry, whatever retryFailed
        /// says.
        /// </summary>
        private static readonly List<HttpStatusCode> IgnoredRetry = new List<HttpStatusCode>()
        {
            HttpStatusCode.BadRequest,
            HttpStatusCode.Forbidden,
            HttpStatusCode.Unauthorized,
            HttpStatusCode.ProxyAuthenticationRequired,
            HttpStatusCode.BadGateway,
        };

        private const int RetryAttempts = 3;
        private const int DefaultRetryMillis = 200;

        public static AsyncRetryPolicy<HttpResponseMessage> RetryPolicy(IRateLimitService rateLimitService, IDictionary<string, string> parameters, string uri, bool retryFailed = true, int? retries = null, Func<TimeSpan, int, HttpResponseMessage, TimeSpan> waitFunc = null)
        {
            var attempt = 0;
            HttpResponseMessage resultMessage = null;
            // A retries value of 0 gives a policy that never retries.
            var retry = retries ?? RetryAttempts;
            return
	            Policy.Handle<Exception>(ex => !(ex is TaskCanceledException))
		            .OrResult<HttpResponseMessage>(message =>
		            {
			            // The response is captured here because the sleep provider only receives
			            // the attempt number; on an exception outcome this predicate is not run,
			            // so the variable keeps its earlier value.
			            resultMessage = message;
			            return RetryFilter(retryFailed, message);
		            })
		            .WaitAndRetryAsync(
			            // number of retries
			            retry,

			            // retry sleep duration
			            retryAttempt =>
			            {
				            // Polly computes the wait before it runs the retry callback, so
				            // resultMessage is still the response that the filter just saw.
				            return SleepDurationProvider(rateLimitService,parameters, retryAttempt, resultMessage, waitFunc);
			            },

			            // optional log action (must be called before the next RetryPolicy) - e.g. logging of errors, progress notifications etc.
			            (result, timeSpan, context) =>
			            {
				            attempt++;
				            // The caller must seed "retryAttempts" in the Context before
				            // executing, and GetRetryTime later reads this count back.
				            context["retryAttempts"] = (int)context["retryAttempts"] + 1;
				            // LogRetry returns the outcome's response, or null for an exception,
				            // and that value is what the next sleep calculation reads.
				            resultMessage = LogRetry(uri, retries, result, retry, timeSpan, attempt);
			            }
		            );
        }

        public static AsyncRetryPolicy<HttpResponseMessage> CallRecordUploadPolicy(string uri, bool retryFailed = true, int? retries = null)
        {
            var attempt = 0;
            var retry = retries ?? RetryAttempts;
            return
	            Policy.Handle<Exception>(ex => !(ex is TaskCanceledException))
		            .OrResult<HttpResponseMessage>(message =>
		            {
			            return RetryFilter(retryFailed, message);
		            })
		            .WaitAndRetryAsync(
			            // number of retries
			            retry,

			            // retry sleep duration
			            retryAttempt =>
			            {
				            // The delay grows linearly, so the default three retries wait 200, 400
				            // and 600 ms.
				            return TimeSpan.FromMilliseconds(DefaultRetryMillis * retryAttempt);
			            },

			            // optional log action (must be called before the next RetryPolicy) - e.g. logging of errors, progress notifications etc.
			            (result, timeSpan, context) =>
			            {
				            attempt++;
				            LogRetry(uri, retries, result, retry, timeSpan, attempt);
			            }
		            );
        }

        /// <summary>
        /// On a 429 it first updates the rate limits from the response. The header reset value
        /// replaces the linear delay only when it is positive. Without waitFunc the linear delay is
        /// returned and the header value is ignored. For example, attempt 2 with a 1500 ms reset
        /// returns 400 ms, but passes 1500 ms to waitFunc if one is given.
        /// </summary>
        private static TimeSpan SleepDurationProvider(IRateLimitService rateLimitService, IDictionary<string, string> parameters, int retryAttempt, HttpResponseMessage message, Func<TimeSpan, int, HttpResponseMessage, TimeSpan> waitFunc = null)
        {
	        if (message != null && message.IsTooManyRequests()) 
		        rateLimitService.UpdateRateLimits(parameters, message);
	        
	        var timeout = TimeSpan.FromMilliseconds(DefaultRetryMillis * retryAttempt);
	        var headerResetTimespan = message != null ? message.ToRateLimitResetMillis() : 0;
	        var responseTimeout = (headerResetTimespan <= 0) ? timeout : TimeSpan.FromMilliseconds(headerResetTimespan);
	        
            if (waitFunc == null)
                return timeout;
            
            return waitFunc(responseTimeout, retryAttempt, message);
        }

        private static bool RetryFilter(bool retryFailed, HttpResponseMessage message)
        {
	        // All three conditions must hold: for example, a 500 is retried when retryFailed is
	        // true, while a 403 or any 2xx is never retried.
	        return !IgnoredRetry.Contains(message.StatusCode) && !message.IsSuccessStatusCode && retryFailed;
        }

        /// <summary>
        /// Throws once attempt exceeds the retry limit, wrapping the outcome's exception. Otherwise
        /// it logs an error only on the first attempt, choosing the message by exception type, and
        /// it returns the response or null.
        /// </summary>
        private static HttpResponseMessage LogRetry(string uri, int? retries, DelegateResult<HttpResponseMessage> result, int retry, TimeSpan timeSpan, int attempt)
        {
            var message = result.Result;
            // Exception outcomes have no response, so their status is logged as "Unknown".
            var statusCode = message?.StatusCode.ToString() ?? "Unknown";

            if (attempt > retry)
            {
                throw new Exception(
                    $"Polly retry attempts exhausted. attempts={attempt} retryLimit={retries} retryMSDelay={timeSpan} uri={uri}", result.Exception);
            }
            else if (result.Exception is HttpRequestException && (attempt < 2))
            {
                new LogEventBuilder(LogService.Instance)
                    .Message("Could not service request")
                    .Exception(result.Exception)
                    .Property("uri", uri)
                    .Property("attempt", string.Format("{0}", attempt))
                    .Property("retry", string.Format("{0}", retry))
                    .Property("statusCode", statusCode)
                    .Error();
            }
            else if ((result.Exception != null) && (attempt < 2))
            {
                new LogEventBuilder(LogService.Instance)
                    .Message("Error in Retry Policy")
                    .Exception(result.Exception)
                    .Property("uri", uri)
                    .Property("attempt", string.Format("{0}", attempt))
                    .Property("retry", string.Format("{0}", retry))
                    .Property("statusCode", statusCode)
                    .Error();
            }
            else if (attempt < 2)
            {
                new LogEventBuilder(LogService.Instance)
                    .Message("Non successful return on reaching uri")
                    .Exception(result.Exception)
                    .Property("uri", uri)
                    .Property("attempt", string.Format("{0}", attempt))
                    .Property("retry", string.Format("{0}", retry))
                    .Property("statusCode", statusCode)
                    .Error();
            }

            return message;
        }

        /// <summary>
        /// Returns the elapsed milliseconds since the original attempt, and only when at least one
        /// retry happened, otherwise 0. It uses DateTime.Now, so the stored time must be local too.
        /// For example, 1234.5 ms rounds away from zero to 1235.
        /// </summary>
        public static int GetRetryTime(Context context)
        {
            var originalAttemptTime = (DateTime)context["originalAttemptTime"];
            var retryAttempts = (int)context["retryAttempts"];
            var retryMilliseconds = 0;

            if (retryAttempts > 0)
            {
                retryMilliseconds =
                    (int) Math.Round((DateTime.Now - originalAttemptTime).TotalMilliseconds, MidpointRounding.AwayFromZero);
            }

            return retryMilliseconds;
        }
    }
}
