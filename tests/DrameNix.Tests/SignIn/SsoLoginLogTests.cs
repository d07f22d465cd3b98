using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Gateway;
using DrameNix.Tests.Components;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using Xunit;

namespace DrameNix.Tests.SignIn
{
    /// <summary>The SSO login step's log line, built by its own constructor over fakes of the services it takes.</summary>
    public class SsoLoginLogTests
    {
        // A cancelled SSO login logs whether there was a token, never the token itself.
        [Fact]
        public async Task A_cancelled_sso_login_does_not_log_the_token()
        {
            var rest = Fake.Of<IRestCallService>((name, _) => name == "get_ConnectionProvider" ? Fake.Of<IConnectionProvider>() : null);
            var network = Fake.Of<INetworkConnectivityService>((name, _) => name == "IsNetworkAvailable" ? true : null);
            var step = Fake.Build<UserSsoLoginStep>(rest, network);
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();

            var result = await step.StartAsync<UserInfo>(false, TimeSpan.FromSeconds(30), Fake.Of<ILoginStateContextPublisher>(), cancelled, "", null, "sso-secret", false);

            Assert.Equal(LoginStepResultCode.Cancelled, result.ResultCode);
            Assert.DoesNotContain("sso-secret", result.LogMessage.Message);
        }
    }
}
