using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9SymphonyIntegration;
using C9SymphonyIntegration.Login;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using Xunit;
using Protocol = C9LocalController.Protocol;

namespace DrameNix.Tests.SignIn
{
    /// <summary>Login steps, data and state built by their own constructors over fakes of the services they take.</summary>
    public class LoginStepMendTests
    {
        // A batch that changes only the login status still reaches the chat host.
        [Fact]
        public void A_batch_that_changes_only_the_login_status_is_sent()
        {
            var cache = new SymphonyCache();
            var publisher = new SymphonyLoginStateContextPublisher(Fake.Of<ISymphonyNamedPipeSender>(), cache);
            publisher.SetStateTracker(new SymphonyLoginStateContext(Fake.Of<IApplicationParameters>()));
            publisher.Publish(string.Empty, false);

            publisher.WithBuilder().Publish(LoginStatus.LoggedIn).PublishAll();

            Assert.Equal(Protocol.LoginStatus.LoggedIn, cache.LoginStateContext?.LoginStatus);
        }
    }
}
