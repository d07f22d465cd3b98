/*
 * Runs PollyRetry's policy over a fake request that always returns one status. It counts the
 * calls, the retry count kept in the context, and the attempt numbers passed to the sleep
 * provider. A failed status is retried up to the limit of two; success, ignored statuses and a
 * disabled retryFailed are each sent once.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DrameNix.Common.Components.RestCall;
using Xunit;

namespace DrameNix.Tests.Common
{
    // The REST services retry a request through PollyRetry's policy, counting the attempts in the
    // context they seed.
    public class PollyRetryTests
    {
        private static async Task<(HttpStatusCode status, int calls, int retries, List<int> waits)> Run(HttpStatusCode status, bool retryFailed)
        {
            var calls = 0;
            var waits = new List<int>();
            // retryAttempts is seeded at 0, and the count read back after the run comes from this
            // key.
            var data = new Dictionary<string, object> { { "retryAttempts", 0 }, { "originalAttemptTime", DateTime.Now } };
            // Two is the retry limit. The sleep provider records each attempt number and returns
            // zero, so retries do not wait.
            var policy = PollyRetry.RetryPolicy(null, new Dictionary<string, string>(), "https://rest.example", retryFailed, 2,
                (timeout, attempt, message) => { waits.Add(attempt); return TimeSpan.Zero; });

            var result = await policy.ExecuteAsync(context =>
            {
                calls++;
                // Copies the context's count out on every call, so after the last call data holds
                // the count at the final attempt.
                data["retryAttempts"] = context["retryAttempts"];
                return Task.FromResult(new HttpResponseMessage(status));
            }, data);
            return (result.StatusCode, calls, (int)data["retryAttempts"], waits);
        }

        [Fact]
        public async Task AFailedResponseIsRetriedUpToTheLimitAndCounted()
        {
            var (status, calls, retries, waits) = await Run(HttpStatusCode.InternalServerError, true);

            Assert.Equal(HttpStatusCode.InternalServerError, status);
            // One first call plus two retries gives three calls, and the sleep provider is called
            // for attempts 1 and 2.
            Assert.Equal(3, calls);
            Assert.Equal(2, retries);
            Assert.Equal(new[] { 1, 2 }, waits);
        }

        [Theory]
        [InlineData(HttpStatusCode.OK, true)]
        [InlineData(HttpStatusCode.Unauthorized, true)]   // the ignored statuses are not retried
        [InlineData(HttpStatusCode.BadGateway, true)]
        [InlineData(HttpStatusCode.InternalServerError, false)]
        public async Task SuccessIgnoredStatusesAndRetryFailedOffAreSentOnce(HttpStatusCode status, bool retryFailed)
        {
            var (_, calls, retries, _) = await Run(status, retryFailed);

            Assert.Equal((1, 0), (calls, retries));
        }
    }
}
