using System.Collections.Generic;
using System.Reflection;
using C9CallTypes.Pbx.Services.SipServices.Standard;
using DrameNix.Common.Pbx;
using Xunit;

namespace DrameNix.Tests.Pbx
{
    public class SipMessageExtractorMendTests
    {
        /// <summary>The SIP engine's headers, by line and by connection.</summary>
        public class Headers : DispatchProxy
        {
            public Dictionary<string, string> Line = new Dictionary<string, string>(), Conn = new Dictionary<string, string>();

            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                "GetSIPHeaderValueLine" => Line.GetValueOrDefault((string)args[0], string.Empty),
                "GetSIPHeaderValueConn" => Conn.GetValueOrDefault((string)args[0], string.Empty),
                _ => null
            };
        }

        [Fact]
        public void TagsAreTheTagParameterAndConnectionNumbersAreReadByConnection()
        {
            var phone = DispatchProxy.Create<ICAbtoPhoneClass, Headers>();
            var headers = (Headers)(object)phone;
            headers.Line["Call-ID"] = "a84b4c76e66710";
            headers.Line["From"] = "\"Bob Desk\" <sip:5550199@pbx.example;user=phone>;tag=1928301774;x-nearend";
            headers.Line["To"] = "<sip:2001@pbx.example;transport=udp>;tag=a6c85cf";
            var extractor = new SipMessageExtractor(phone);

            var call = extractor.GetCallMessageByLineAndConnection(3, 7);
            Assert.Equal(("1928301774", "a6c85cf"), (call.RemoteTag, call.LocalTag));

            headers.Conn["Call-ID"] = "c2";
            headers.Conn["To"] = "<sip:2002@pbx.example>;tag=1";
            headers.Conn["From"] = "<sip:5550100@pbx.example>;tag=2";
            var established = extractor.GetCallEstablishedInfoByConn(3);
            Assert.Equal(("2002", "5550100"), (established.ToExtension, established.FromNumber));
        }
    }
}
