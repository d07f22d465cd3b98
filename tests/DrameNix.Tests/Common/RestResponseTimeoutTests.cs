/*
 * Checks that SafeDeserializeAsync turns a missing response into a failed 504 status instead of
 * throwing.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Extensions;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.Common
{
    public class RestResponseTimeoutTests
    {
        // No response at all (a timeout) gives the gateway-timeout status instead of throwing.
        [Fact]
        public async Task NoResponseGivesAGatewayTimeout()
        {
            HttpResponseMessage none = null;

            // As an extension method it can be called on the null reference; the error log manager
            // is a Fake that does nothing.
            var status = await none.SafeDeserializeAsync<string>("failed", Fake.Of<IRestCallErrorLogManager>(), new Dictionary<string, string>());

            Assert.Equal(504, status.Status);
            Assert.False(status.IsSuccessStatusCode);
        }
    }
}
