/*
 * Keeps, per cmd|action key, the epoch millisecond until which requests are blocked.
 * UpdateRateLimits records a block from a rate-limited reply's reset header.
 * ThrowIfRateLimitsReached is called by PreProcessRequest before each send and throws while a
 * block is running. ResetRateLimits drops a key. The concurrent dictionary is the only shared
 * state and can be read and written from several requests at once.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;

namespace DrameNix.Common.Components.RestCall
{
    public class RateLimitService : IRateLimitService
    {
        private ILogService _logService;
        private const string RateLimitTitle = "Rate limits reached";
        private const string RateLimitReplenishMessage = "rate limits will be replenished in secs";

        public const string RateLimit = "X-DORBEDEX-RateLimit-Limit";
        public const string RateLimitKeyUsed = "X-DORBEDEX-RateLimit-Key-Used";
        public const string RateLimitRefreshIntervalMillis = "X-DORBEDEX-RateLimit-Refresh-Interval-Millis";
        public const string RateLimitResetMillis = "X-DORBEDEX-RateLimit-Reset-Millis";
        public const string RateLimitEnforcement = "X-DORBEDEX-RateLimit-Enforcement";
        public const string RateLimitRemaining = "X-DORBEDEX-RateLimit-Remaining";

        /// <summary>
        /// Key is the cmd|action string from ToCmdActionKey. Value is the absolute Unix time in
        /// milliseconds when the block ends.
        /// </summary>
        private readonly ConcurrentDictionary<string, long> _rateLimitHitList = new ConcurrentDictionary<string, long>();
        public RateLimitService(ILogService logService)
        {
            _logService = logService;
        }

        public bool ContainsKey(IDictionary<string, string> parameters)
        {
            // Stays true after a block has expired, because entries are only removed by
            // ResetRateLimits.
            return _rateLimitHitList.TryGetValue(parameters.ToCmdActionKey(), out _);
        }

        public void ThrowIfRateLimitsReached(IDictionary<string, string> parameters)
        {
            var key = parameters.ToCmdActionKey();

            if (!_rateLimitHitList.TryGetValue(key, out var rateLimitEpochTime)) return;

            // Example: a block ending 5000 ms from now gives -5000, so the call throws and logs -5
            // seconds. A value of exactly 0 still throws.
            var elapsedRateLimitTime = rateLimitEpochTime.ToElapsedRateLimitEpoch();
            // An expired entry is left in place. Later calls just pass this check.
            if (elapsedRateLimitTime > 0) return;

            LogLimits(_logService, key, elapsedRateLimitTime);
            throw new RateLimitException(rateLimitEpochTime, key);
        }

        public void UpdateRateLimits(IDictionary<string, string> parameters, HttpResponseMessage responseMessage)
        {
            var key = parameters.ToCmdActionKey();
            // Requests without a cmd parameter give an empty key and are never tracked, so they
            // are never blocked.
            if (string.IsNullOrEmpty(key)) return;

            // A reply that is null or not recognised by IsTooManyRequests is logged as an error
            // and changes nothing.
            if (responseMessage == null || !responseMessage.IsTooManyRequests())
            {
                new LogEventBuilder(_logService).Message("Unable to update rate limits.").Property("key", key).Property("statusCode", responseMessage?.StatusCode.ToString() ?? "").Property("response", responseMessage?.ToString() ?? "").Error();
                return;
            }

            var rateLimitMillis = responseMessage.ToRateLimitResetMillis();
            // A missing or unparsable reset header yields 0, so no block is recorded.
            if (rateLimitMillis <= 0) return;

            var rateLimitEpoch = rateLimitMillis.ToRateLimitEpoch();

            LogLimits(_logService, key, responseMessage, rateLimitMillis);

            // The newest block always replaces the stored one, even if it ends sooner.
            _rateLimitHitList.AddOrUpdate(key, rateLimitEpoch, (existingKey, existingValue) =>
            {
                return rateLimitEpoch;
            });
        }

        private static void LogLimits(ILogService logService, string key, long elapsedRateLimitEpoch)
        {
            logService.Warn($"Rate limits reached. key={key}, {RateLimitReplenishMessage}={TimeSpan.FromMilliseconds(elapsedRateLimitEpoch).TotalSeconds}");
        }

        private static void LogLimits(ILogService logService, string key, HttpResponseMessage responseMessage, long rateLimitMillis)
        {
            // Logs each DORBEDEX rate-limit header; a missing header appears as an empty value.
            logService.Warn($"Rate limits reached. key={key}, {RateLimitReplenishMessage}={TimeSpan.FromMilliseconds(rateLimitMillis).TotalSeconds}," +
                            $"{RateLimit}={responseMessage.ToRateLimit(RateLimit)}," +
                            $"{RateLimitEnforcement}={responseMessage.ToRateLimit(RateLimitEnforcement)}," +
                            $"{RateLimitKeyUsed}={responseMessage.ToRateLimit(RateLimitKeyUsed)}," +
                            $"{RateLimitRefreshIntervalMillis}={responseMessage.ToRateLimit(RateLimitRefreshIntervalMillis)}," +
                            $"{RateLimitRemaining}={responseMessage.ToRateLimit(RateLimitRemaining)},");
        }

        public void ResetRateLimits(IDictionary<string, string> parameters)
        {
            var key = parameters.ToCmdActionKey();
            if (_rateLimitHitList.ContainsKey(key))
            {
                // Removing the entry lets the next request for this key through at once.
                _rateLimitHitList.TryRemove(parameters.ToCmdActionKey(), out _);
            }
        }
    }
}
