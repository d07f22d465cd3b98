using System;
using System.Linq;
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
    public class LoginStepTests
    {
        // A request that ends cancelled while neither the user nor the step's time-out cancelled
        // it (an HTTP client's own time-out) fails the preferences step instead of passing it.
        [Fact]
        public async Task A_cancelled_request_that_nobody_cancelled_fails_the_preferences_step()
        {
            var data = Fake.Of<ILoginDataManager>((name, _) => name == "LoadUserPreferenceDataAsync" ? Task.FromException<StatusResponse<UserPref>>(new TaskCanceledException()) : null);
            var step = Fake.Build<LoadUserPrefStep>(data);

            var result = await step.StartAsync<UserInfo>(false, TimeSpan.FromSeconds(30), Fake.Of<ILoginStateContextPublisher>(), new CancellationTokenSource(), new UserInfo());

            Assert.Equal(LoginStepResultCode.Failed, result.ResultCode);
        }

        // A successful answer that holds no button board loads no board, as a 404 does, and the
        // login goes on.
        [Fact]
        public async Task An_empty_button_board_answer_loads_no_board()
        {
            var boards = Fake.Of<IButtonBoardPreferenceService>((name, _) => Task.FromResult(new StatusResponse<DrariRia.Dto.ButtonBoard> { Status = 200, Data = new DrariRia.Dto.ButtonBoard[0] }));
            var cache = Fake.Of<IButtonBoardPreferenceCacheService>();

            await Fake.Build<LoginDataManager>(boards, cache).LoadButtonBoardDataAsync(false, new CancellationTokenSource());

            Assert.Null(Fake.CallsOf(cache).Single(c => c.Name == "InitData").Args[0]);
        }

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
