/*
 * Runs LoginStepResult.TimedOut on three cases. It checks that the result code is always TimeOut
 * and how FailedReason is chosen.
 */
using DrameNix.Common.Components.Gateway;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using Xunit;

namespace DrameNix.Tests.SignIn
{
    /// <summary>A login step's time-out result: in work-from-home VDI mode the user sees the step's description, else the stage.</summary>
    public class LoginStepTimeoutTests
    {
        /// <summary>
        /// In work-from-home mode the reason is the text after "description=", or a fixed
        /// thin-client text when the message has none. In non-VDI mode the reason is the stage name
        /// followed by " Timed out".
        /// </summary>
        [Theory]
        [InlineData(VdiMode.VdiWorkFromHome, "user=a description=Load user preference timed out.", "Load user preference timed out.")]
        [InlineData(VdiMode.VdiWorkFromHome, "user=a", "Failed on connect to thin client!")]
        [InlineData(VdiMode.NoneVdi, "user=a description=Load user preference timed out.", "Load user preference Timed out")]
        public void TimedOut_RetriesWithTheReasonForTheMode(VdiMode mode, string message, string reason)
        {
            var result = new LoginStepResult<object>().TimedOut(message, "Load user preference", mode);

            Assert.Equal(LoginStepResultCode.TimeOut, result.ResultCode);
            Assert.Equal(reason, result.FailedReason);
        }
    }
}
