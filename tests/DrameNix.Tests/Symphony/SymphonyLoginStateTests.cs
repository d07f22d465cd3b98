using System.Linq;
using C9SymphonyIntegration;
using C9SymphonyIntegration.Login;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using Xunit;
using Protocol = C9LocalController.Protocol;

namespace DrameNix.Tests.Symphony
{
    public class SymphonyLoginStateTests
    {
        // The Symphony strategy's publisher sends the login state in the protocol's terms and keeps
        // the last one in the cache: a batch goes out once, and a status that adds gateway to REST
        // matches no single protocol status.
        [Fact]
        public void The_login_state_goes_out_in_the_protocols_terms()
        {
            var sender = Fake.Of<ISymphonyNamedPipeSender>();
            var cache = new SymphonyCache();
            var publisher = new SymphonyLoginStateContextPublisher(sender, cache);
            publisher.SetStateTracker(new SymphonyLoginStateContext(Fake.Of<IApplicationParameters>()));

            publisher.WithBuilder();
            publisher.Publish(SymphonyLoginStatusCode.TransientError);
            publisher.Publish(LoginProgressState.LoggingIn).Publish(LoginStatus.LoggedInRest).Publish(string.Empty, false).PublishAll();

            Assert.Equal((Protocol.LoginProgressState.LoggingIn, Protocol.LoginStatus.LoggedInRest, Protocol.SymphonyLoginStatusCode.TransientError),
                (cache.LoginStateContext.LoginProgressState, cache.LoginStateContext.LoginStatus, cache.LoginStateContext.SymphonyLoginStatusCode));
            Assert.Single(Fake.CallsOf(sender), c => c.Name == "SendLoginProcess");

            publisher.Publish(LoginStatus.LoggedInGateway, true);

            Assert.Equal(Protocol.LoginStatus.Unspecified, cache.LoginStateContext.LoginStatus);
        }
    }
}
