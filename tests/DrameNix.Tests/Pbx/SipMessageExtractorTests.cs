/*
 * Checks how the standard and Cisco SIP message extractors read calls, registration and
 * shared-line dialogs from the phone engine. Engine, a DispatchProxy for ICAbtoPhoneClass, answers
 * the header and message getters from dictionaries and a string that the test fills. NewEngine
 * returns the proxy both as the interface the extractors take and as the Engine to fill. Header
 * lookups go by header name, so each test sets only the headers it needs.
 */
using System.Collections.Generic;
using System.Reflection;
using C9CallTypes.Pbx.Services.SipServices.Cisco;
using C9CallTypes.Pbx.Services.SipServices.Standard;
using DrameNix.Common.Pbx;
using Xunit;

namespace DrameNix.Tests.Pbx
{
    public class SipMessageExtractorTests
    {
        /// <summary>The SIP engine as the extractors see it: header values per line and per connection, and the raw message of a line.</summary>
        public class Engine : DispatchProxy
        {
            public Dictionary<string, string> Headers = new Dictionary<string, string>(), ConnHeaders = new Dictionary<string, string>();
            public string Message = string.Empty;

            /// <summary>
            /// A header not in the dictionary answers an empty string, not null, which is how the
            /// extractor meets an absent header; the message getter ignores its arguments, and
            /// every other engine member returns null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                "GetSIPHeaderValueLine" => Headers.TryGetValue((string)args[0], out var value) ? value : string.Empty,
                "GetSIPHeaderValueConn" => ConnHeaders.TryGetValue((string)args[0], out var value) ? value : string.Empty,
                "GetSIPMessageLine" => Message,
                _ => null
            };
        }

        /// <summary>
        /// Internal so that other test classes in the assembly can build the same engine.
        /// </summary>
        internal static (ICAbtoPhoneClass, Engine) NewEngine()
        {
            var phone = DispatchProxy.Create<ICAbtoPhoneClass, Engine>();
            return (phone, (Engine)(object)phone);
        }

        [Fact]
        public void ACallOnALineIsReadFromItsHeaders()
        {
            var (phone, engine) = NewEngine();
            engine.Headers["Call-ID"] = "a84b4c76e66710";
            engine.Headers["From"] = "\"Bob Desk\" <sip:5550199@pbx.example:5060>;tag=1928301774";
            engine.Headers["To"] = "<sip:2001@pbx.example>;tag=a6c85cf";
            engine.Headers["Reason"] = "Q.850;cause=16";

            var call = new SipMessageExtractor(phone).GetCallMessageByLineAndConnection(3, 7);

            // Call-ID feeds both ids. The From tag is the remote tag and the To tag the local one,
            // the numbers are the user parts of the URIs without domain or port, and the CLI is
            // the display name without its quotes.
            Assert.Equal("a84b4c76e66710", call.CallId);
            Assert.Equal("a84b4c76e66710", call.GlobalCallId);
            Assert.Equal("1928301774", call.RemoteTag);
            Assert.Equal("a6c85cf", call.LocalTag);
            Assert.Equal("2001", call.ToExtension);
            Assert.Equal("5550199", call.FromNumber);
            Assert.Equal("Bob Desk", call.Cli);
            Assert.Equal((3, 7), (call.Line, call.ConnectionId));
        }

        [Fact]
        public void ALineWithoutCallIdHoldsNoCall()
        {
            var (phone, engine) = NewEngine();
            engine.Headers["From"] = "<sip:5550199@pbx.example>;tag=1";

            var extractor = new SipMessageExtractor(phone);
            // With no Call-ID the engine answers an empty string, and both lookups then give null
            // even though a From header is there.
            Assert.Null(extractor.GetCallMessageByLineAndConnection(1, 1));
            Assert.Null(extractor.GetCallEstablishedInfoByLine(1));
        }

        [Fact]
        public void RegistrationIsReadFromTheToHeaderOfLineZero()
        {
            var (phone, engine) = NewEngine();
            engine.Message = "SIP/2.0 200 OK\nTo: <sip:2001@pbx.example:5061>;tag=9\nContact: <sip:2001@10.0.0.5>";
            engine.Headers["Warning"] = "399 pbx \"Divert on\"";

            var registration = new SipMessageExtractor(phone).GetRegistrationInfo();

            // The extension, and the domain with its port, come from the To URI in the raw
            // message, while the warning is the Warning header taken whole.
            Assert.Equal("2001", registration.Extension);
            Assert.Equal("pbx.example:5061", registration.Domain);
            Assert.Equal("399 pbx \"Divert on\"", registration.WarningInfo);
        }

        [Fact]
        public void ACiscoSharedLineNotifyGivesTheConfirmedDialogAndWhetherItIsHeld()
        {
            var (phone, _) = NewEngine();
            const string notify = "<dialog-info version=\"3\"><dialog id=\"d1\" call-id=\"c1\" local-tag=\"l1\" remote-tag=\"r1\" direction=\"initiator\">"
                + "<state>confirmed</state><instance>2</instance><remote><identity display=\"Ann\">sip:5550100@pbx.example</identity><target uri=\"sip:5550100@pbx.example\"/></remote>"
                + "</dialog></dialog-info>";

            var info = new CiscoSipMessageExtractor(phone).GetNotifyMessage(notify, "2001", out var replaced);

            Assert.Null(replaced);
            // The dialog's call-id, local-tag, remote-tag and instance element map onto the info,
            // and the remote identity gives its display attribute as text and the user part of its
            // URI as number.
            Assert.Equal(("c1", "l1", "r1", "2"), (info.CallId, info.LocalTag, info.RemoteTag, info.CallInstanceId));
            Assert.Equal(("Ann", "5550100"), (info.RemoteIdentity.DisplayText, info.RemoteIdentity.Number));
            Assert.True(info.IsHeld);
            // A document that is not dialog-info gives null.
            Assert.Null(new CiscoSipMessageExtractor(phone).GetNotifyMessage("<other/>", "2001", out _));
        }
    }
}
