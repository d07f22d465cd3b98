/*
 * Checks, for five SIP status codes, the extension methods that mark a code as an error or as busy
 * and build its display text. Each InlineData row gives the code, the reason phrase, both flags
 * and the expected text.
 */
using C9CallTypes.CloudDialTone.Utility;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class SipStatusTests
    {
        [Theory]
        [InlineData(404, "Not Found", true, false, "Outgoing call failed - Not Found (404)")]
        [InlineData(486, "Busy Here", false, true, "Outgoing call failed - Busy Here (486)")]
        [InlineData(603, "Decline", true, false, "Global Failure - Decline (603)")]
        [InlineData(700, "Odd", false, false, "Call failed - Odd (700)")]
        [InlineData(200, "", false, false, "Call failed. Unable to establish call, please retry.")]
        public void StatusOfTheCallDecidesErrorBusyAndText(int code, string message, bool error, bool busy, string text)
        {
            Assert.Equal(error, code.IsErrorCode());
            Assert.Equal(busy, code.IsBusyCode());
            Assert.Equal(text, code.ToDisplayMessage(message));
        }
    }
}
