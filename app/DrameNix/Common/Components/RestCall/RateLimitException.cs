/*
 * Exception for a request whose cmd/action key is rate blocked. The first constructor puts the key
 * and the given number into the message.
 */
using System;

namespace DrameNix.Common.Components.RestCall
{
    public class RateLimitException : Exception
    {
        private const string RateLimitMessage = "Rate limits reached";

        public RateLimitException(long waitTime, string key) : base($"{RateLimitMessage}, {key}, rateLimit={waitTime}")
        {

        }

        public RateLimitException(string msg, Exception exception) : base(msg, exception)
        {

        }
    }
}
