/*
 * Checks that the bootstrapper's argument reader maps the flags from the automation library and a
 * relaunch onto the application parameters.
 */
using DrameNix;
using Xunit;

namespace DrameNix.Tests.Start
{
    public class StartOptionsTests
    {
        [Fact]
        public void The_start_reads_the_options_that_the_automation_library_and_the_relaunch_pass()
        {
            // The automation library's default arguments, its address and credentials, and the token of a relaunch.
            var parameters = Bootstrapper.ReadApplicationParameters(new[] { "-a", "-n", "-x", "-j", "-r", "https://rest.example", "-b", "https://sso.example", "-u", "trader", "-p", "secret", "-s:token" });

            // The password is checked only by its length, six for "secret"; the token comes in the
            // "-s:" form, with its value after the colon.
            Assert.Equal((true, "https://rest.example", "https://sso.example", "trader", 6, "token"),
                (parameters.AutomationMode, parameters.RestServer, parameters.BearerServer, parameters.UserName, parameters.Password.Length, parameters.SsoToken));
        }
    }
}
