using System.Reflection;
using System.Text;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Tests.Components;
using QuabeVia.Components.Authentication.SAMLSso;
using Xunit;

namespace DrameNix.Tests.SignIn
{
    /// <summary>The browser arguments the SSO login browser is started with.</summary>
    public class SsoBrowserArgumentsTests
    {
        // Any page in the SSO browser, a third party's too, gets no camera, microphone or screen
        // capture without the user's consent.
        [Fact]
        public void The_sso_browser_does_not_grant_media_or_screen_capture_by_itself()
        {
            var settings = Fake.Of<IApplicationSettingsCacheService>((name, _) => name == "get_LoginSettings" ? new LoginSettings() : null);
            var builder = new StringBuilder();

            typeof(SpInitiatedLoginStepBase).GetMethod("AddBrowserArgumentsForSso", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { builder, settings });

            Assert.DoesNotContain("--enable-media-stream", builder.ToString());
            Assert.DoesNotContain("--enable-usermedia-screen-capturing", builder.ToString());
        }
    }
}
