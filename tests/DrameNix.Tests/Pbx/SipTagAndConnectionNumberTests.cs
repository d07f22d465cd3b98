/*
 * Checks that tags are read from the tag parameter alone, even when URI parameters and other
 * header parameters surround it. It also checks that the by-connection lookup reads the connection
 * headers rather than the line headers the first lookup used.
 */
using C9CallTypes.Pbx.Services.SipServices.Standard;
using Xunit;

namespace DrameNix.Tests.Pbx
{
    public class SipTagAndConnectionNumberTests
    {
        [Fact]
        public void TagsAreTheTagParameterAndConnectionNumbersAreReadByConnection()
        {
            var (phone, engine) = SipMessageExtractorTests.NewEngine();
            engine.Headers["Call-ID"] = "a84b4c76e66710";
            engine.Headers["From"] = "\"Bob Desk\" <sip:5550199@pbx.example;user=phone>;tag=1928301774;x-nearend";
            engine.Headers["To"] = "<sip:2001@pbx.example;transport=udp>;tag=a6c85cf";
            var extractor = new SipMessageExtractor(phone);

            var call = extractor.GetCallMessageByLineAndConnection(3, 7);
            Assert.Equal(("1928301774", "a6c85cf"), (call.RemoteTag, call.LocalTag));

            // These go to ConnHeaders, so the line headers set above cannot feed this result.
            engine.ConnHeaders["Call-ID"] = "c2";
            engine.ConnHeaders["To"] = "<sip:2002@pbx.example>;tag=1";
            engine.ConnHeaders["From"] = "<sip:5550100@pbx.example>;tag=2";
            var established = extractor.GetCallEstablishedInfoByConn(3);
            Assert.Equal(("2002", "5550100"), (established.ToExtension, established.FromNumber));
        }
    }
}
