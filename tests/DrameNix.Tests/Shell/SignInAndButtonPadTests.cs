using C9StateMachine;
using CefSharp;
using QuabeVia.Components.Authentication.SAMLSso.Helper;
using QuabeVia.Components.DialBoard.Button;
using Xunit;

namespace DrameNix.Tests.Shell
{
    public class SignInAndButtonPadTests
    {
        // Single sign-on keeps the browser cookies that hold the user's e-mail address and deletes the rest.
        [Theory]
        [InlineData("trader@firm.com", false)]
        [InlineData("Trader <trader@firm.com>", true)]
        [InlineData("session-4711", true)]
        [InlineData("", true)]
        public void Sign_in_cookies_that_hold_no_email_address_are_deleted(string value, bool deleted)
        {
            var delete = !deleted;
            using var manager = new CookieManager();

            Assert.True(manager.Visit(new Cookie { Value = value }, 0, 1, ref delete));
            Assert.Equal(deleted, delete);
        }

        // The button pad lists a shout-down in the activities when another user talks on it; the user's
        // own talk shows there only while the button is held, and it makes the call well ready.
        [Fact]
        public void A_shout_down_shows_in_the_activities_for_another_user_and_for_the_user_only_while_held()
        {
            Assert.True(ShoutDownState.UBusy.IsInActivities(false));
            Assert.False(ShoutDownState.IBusy.IsInActivities(false));
            Assert.True(ShoutDownState.IBusy.IsInActivities(true));
            Assert.False(ShoutDownState.Offline.IsInActivities(true));

            Assert.True(ShoutDownState.IBusy.IsCallWellReady());
            Assert.False(ShoutDownState.UBusy.IsCallWellReady());
        }
    }
}
