using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState;
using MineTra.Contracts.Gateway.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtTransferConferenceTests
    {
        /// <summary>Answers getters from Values and records the calls and the peer messages sent.</summary>
        public class Answers : DispatchProxy
        {
            public Dictionary<string, object> Values = new Dictionary<string, object>();
            public List<object[]> Sent = new List<object[]>();
            public List<(string, object[])> Invoked = new List<(string, object[])>();

            public object[] Calls(string name) => Invoked.Where(i => i.Item1 == name).Select(i => i.Item2[0]).ToArray();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Invoked.Add((method.Name, args));
                if (method.Name == "SendMessageToPeer") { Sent.Add(args); return (int?)Sent.Count; }
                return Values.TryGetValue(method.Name, out var v) ? v : null;
            }
        }

        private static T Make<T>(out Answers answers, params (string, object)[] values)
        {
            var proxy = DispatchProxy.Create<T, Answers>();
            answers = (Answers)(object)proxy;
            foreach (var (k, v) in values) answers.Values["get_" + k] = v;
            return proxy;
        }

        private static CdtCompleteConferenceTransferRequest Request(CdtInstantMessageService.CdtConferenceAction action = default) => new CdtCompleteConferenceTransferRequest
        {
            ConferenceAction = action,
            LegOneModel = Make<ICdtExtensionAppearanceModel>(out _, ("C9RefNum", "CDT_1_1"), ("Me", new Session { Pid = "me" }),
                ("GatewaySession", new Session { Pid = "gw", SocketId = "gw-socket" }), ("ConferenceSession", new Session { Pid = "conf", SocketId = "conf-socket" })),
            LegTwoModel = Make<ICdtExtensionAppearanceModel>(out _, ("C9RefNum", "CDT_1_2"), ("FarendNumber", "5551234"))
        };

        [Fact]
        public void ATransferGoesToTheGatewaySessionOfLegOneNamingTheFarEndOrLegTwo()
        {
            var service = new CdtInstantMessageService(Make<ILogService>(out _), Make<IGatewayService>(out var gateway));
            var request = Request();

            Assert.Equal(1, service.RequestTransfer(request, attended: false));
            service.RequestTransfer(request, attended: true);

            var blind = JObject.Parse((string)gateway.Sent[0][3]);
            Assert.Equal(new object[] { "CDT_1_1", string.Empty, "gw-socket" }, gateway.Sent[0][..3]);
            Assert.Equal(("blindTransfer", "5551234", request.RequestId), ((string)blind["type"], (string)blind["target"], (string)blind["ref"]));
            var attended = JObject.Parse((string)gateway.Sent[1][3]);
            Assert.Equal(("attendedTransfer", "CDT_1_2"), ((string)attended["type"], (string)attended["target"]));
        }

        [Fact]
        public void ASupervisedConferenceAsksLegOnesConferencePeerToJoinLegTwo()
        {
            var service = new CdtInstantMessageService(Make<ILogService>(out _), Make<IGatewayService>(out var gateway));

            service.RequestConference(Request(CdtInstantMessageService.CdtConferenceAction.Start));

            Assert.Equal(new object[] { "CDT_1_1", "conf", "conf-socket" }, gateway.Sent[0][..3]);
            var json = JObject.Parse((string)gateway.Sent[0][3]);
            Assert.Equal(("start", "me", "CDT_1_1", "CDT_1_2"),
                ((string)json["cdt_conference_action"], (string)json["supervisor"], (string)json["base"], (string)json["target"]));
        }

        [Fact]
        public void UnsupervisedConferenceUsersAreReadFromTheSocketObjectAndAMutedFarEndIsAskedToUnmute()
        {
            var gateway = Make<IGatewayService>(out var sent);
            var manager = Make<ICdtManager>(out var contacts);
            contacts.Values["GetContactNameByNumber"] = "Bob";

            var farEnd = UnsupervisedOnCallUserBase.Create(Make<ILogService>(out _), "gateway7|CDT_5_1|5551234|sock|conf-sock|1|pon|Bob", gateway, manager, new Session { Uid = 9 }, "m1");
            var self = UnsupervisedOnCallUserBase.Create(null, "Ann|Lee|sock2|9|0", gateway, manager, new Session { Uid = 9 }, "m1");

            Assert.True(farEnd is UnsupervisedOnCallFarendUser && farEnd.IsUserMuted && farEnd.IsUserPrivacy && farEnd.DisplayCidNumber);
            Assert.True(self is UnsupervisedOnCallC9User && self.IsSelf && self.DisplayName == "Ann Lee" && !self.IsUserMuted);
            Assert.Null(UnsupervisedOnCallUserBase.Create(null, "gateway7|CDT_5_1", gateway, manager, new Session(), "m1"));

            farEnd.Mute(InvokeSource.Ui);
            Assert.Equal(new object[] { string.Empty, string.Empty, "conf-sock" }, sent.Sent[0][..3]);
            var json = JObject.Parse((string)sent.Sent[0][3]);
            Assert.Equal(("unmute", "gateway7", "CDT_5_1"), ((string)json["cdt_conference_action"], (string)json["pid"], (string)json["target"]));
        }
    }
}
