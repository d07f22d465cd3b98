/*
 * Helpers that build the rate-limit key from request parameters and convert between durations and
 * absolute times. All times are Unix epoch milliseconds. Header values are read from the
 * response's own headers, never from its content headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace DrameNix.Common.Components.RestCall
{
    public static class RateLimitUtils
    {
        private static long CurrentEpoch => DateTimeOffset.Now.ToUnixTimeMilliseconds();

        private static string CreateKey(string cmd, string action)
        {
            // Without a cmd there is no key, whatever the action. Example: cmd "a" and action "b"
            // give "a|b"; cmd "a" with a blank action gives "a".
            if (string.IsNullOrEmpty(cmd)) return string.Empty;
            
            return string.IsNullOrWhiteSpace(action) ? cmd : $"{cmd}|{action}";
        }

        public static string ToCmdActionKey(this IDictionary<string, string> parameters)
        {
            var cmd = parameters.TryGetValue("cmd", out var cmdParam) ? cmdParam : null;
            var action = parameters.TryGetValue("action", out var actionParam) ? actionParam : null;

            return CreateKey(cmd, action);
        }
        
        /// <summary>
        /// Example: a reset of 5000 ms read when the clock shows 1000 gives an end time of 6000.
        /// </summary>
        public static long ToRateLimitEpoch(this long rateLimitMillis)
        {
            return CurrentEpoch + rateLimitMillis;
        }

        /// <summary>
        /// Negative while the block is running, and positive once it has passed.
        /// </summary>
        public static long ToElapsedRateLimitEpoch(this long rateLimitEpoch)
        {
            return CurrentEpoch - rateLimitEpoch;
        }

        public static long ToRateLimitResetMillis(this HttpResponseMessage message)
        {
            // A missing header or a non-numeric value gives 0, which callers treat as "no block".
            if (message.ExtractHeaders(RateLimitService.RateLimitResetMillis, out var rateLimitResetMillisStr) && long.TryParse(rateLimitResetMillisStr, out var retryAfter))
            {
                return retryAfter;
            }

            return 0;
        }

        public static string ToRateLimit(this HttpResponseMessage message, string header)
        {
            if (message.ExtractHeaders(header, out var rateLimitResetMillisStr))
            {
                // A blank or missing header gives an empty string, which keeps log lines well
                // formed.
                if (!string.IsNullOrWhiteSpace(rateLimitResetMillisStr)) return rateLimitResetMillisStr;
            }

            return string.Empty;
        }

        private static bool ExtractHeaders(this HttpResponseMessage message, string header, out string value)
        {
            value = null;
            var hasHeader = message.Headers.TryGetValues(header, out var values);
            if (hasHeader)
            {
                // Only the first value of a repeated header is used.
                value = values.FirstOrDefault();
            }

            return hasHeader;
        }
    }
}
