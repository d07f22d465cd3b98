/*
 * Drives transfers and conferences between two legs of cloud dial tone calls through a real
 * CdtManager, ButtonStore and ConnectionStore, and unit-checks the JSON CdtInstantMessageService
 * builds. The Answers proxy stands in for the gateway and other services: it records every call,
 * runs gateway-queue delegates at once and numbers peer messages. LegTwoDialledOnLegOnesHold
 * brings the store to the point just before completion, and each test then replays the gateway's
 * instant messages through the handler the manager registered. The store processes presses on a
 * queue, so Drain must follow any step whose effect is asserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone;
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services;
using C9CallTypes.CloudDialTone.SoParsing;
using C9Logging.Contracts;
using C9StateMachine;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using DrameNix.Tests.DialBoard;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using Newtonsoft.Json.Linq;
using QuabeVia.Components.DialBoard;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtTransferConferenceTests
    {
        /// <summary>Answers getters from Values and records the calls and the peer messages sent.</summary>
        public class Answers : DispatchProxy
        {
            /// <summary>
            /// Values is keyed by the proxied method's name, so getters are stored under "get_"
            /// plus the property name.
            /// </summary>
            public Dictionary<string, object> Values = new Dictionary<string, object>();
            /// <summary>
            /// Sent holds the arguments of each SendMessageToPeer call; the tests read index 3 as
            /// the JSON body and the first three entries as the routing fields.
            /// </summary>
            public List<object[]> Sent = new List<object[]>();
            /// <summary>
            /// Invoked lists every call in order, including event subscriptions such as
            /// add_InstantMessage. Tests count it before a step and skip that many entries
            /// afterwards.
            /// </summary>
            public List<(string, object[])> Invoked = new List<(string, object[])>();

            /// <summary>
            /// Calls returns the first argument of every call with the given name, in call order.
            /// </summary>
            public object[] Calls(string name) => Invoked.Where(i => i.Item1 == name).Select(i => i.Item2[0]).ToArray();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Invoked.Add((method.Name, args));
                // SendMessageToPeer returns the running count of sent messages as an int?, so the
                // first message returns 1.
                if (method.Name == "SendMessageToPeer") { Sent.Add(args); return (int?)Sent.Count; }
                // A delegate passed to RunOnGatewayQueue runs at once with a null argument, so
                // work queued on the gateway finishes inside the call. The method then still falls
                // through to the Values lookup.
                if (method.Name == "RunOnGatewayQueue") ((Delegate)args[0]).DynamicInvoke(new object[] { null });
                // Any method without an entry in Values returns null, which also covers void
                // methods.
                return Values.TryGetValue(method.Name, out var v) ? v : null;
            }
        }

        private static T Make<T>(out Answers answers, params (string, object)[] values)
        {
            var proxy = DispatchProxy.Create<T, Answers>();
            answers = (Answers)(object)proxy;
            // Each pair is stored as a getter, so ("C9RefNum", "CDT_1_1") answers get_C9RefNum.
            foreach (var (k, v) in values) answers.Values["get_" + k] = v;
            return proxy;
        }

        /// <summary>
        /// Leg one carries its own, gateway and conference sessions, which the service needs to
        /// address a message; leg two carries only its reference and far-end number. Each call
        /// builds new legs.
        /// </summary>
        private static CdtCompleteConferenceTransferRequest Request(CdtInstantMessageService.CdtConferenceAction action = default) => new CdtCompleteConferenceTransferRequest
        {
            ConferenceAction = action,
            LegOneModel = Make<ICdtExtensionAppearanceModel>(out _, ("C9RefNum", "CDT_1_1"), ("Me", new Session { Pid = "me" }),
                ("GatewaySession", new Session { Pid = "gw", SocketId = "gw-socket" }), ("ConferenceSession", new Session { Pid = "conf", SocketId = "conf-socket" })),
            LegTwoModel = Make<ICdtExtensionAppearanceModel>(out _, ("C9RefNum", "CDT_1_2"), ("FarendNumber", "5551234"))
        };

        /// <summary>
        /// Leg 1 answered and put on its transfer or conference hold, then leg 2 dialled from the dial pad
        /// on the same device (on another extension of the user's when otherExtension) and its line locked
        /// by the gateway: the manager and the button store with the strategies DialPadModule registers,
        /// on the program's connection store, joined as at login; the back end gives an SFU conference.
        /// </summary>
        private static (CdtManager Manager, ButtonStore Store, Answers Gateway, ConnectionStore Connections, ICdtExtensionAppearanceModel LegOne, ICdtExtensionAppearanceModel LegTwo) LegTwoDialledOnLegOnesHold(bool conference, bool otherExtension = false)
        {
            var connections = new ConnectionStore();
            // Both legs resolve to the left handset, and every device is reported usable.
            var devices = Fake.Of<IAudioDeviceManager>((n, a) => n == "GetTargetDevice" ? AudioDeviceTarget.LeftHandset : n == "IsDeviceUsable" ? true : null);
            var preferences = Fake.Of<IUserPreferenceCacheService>((n, a) => n == "get_General" ? new General() : n == "get_Pbx" ? new DrameNix.Common.Components.UserPreferences.Pbx() : null);
            var log = Make<ILogService>(out _);
            // These are the strategies the store dispatches presses and gateway responses to; all
            // of them share one connection store.
            var store = ButtonStoreTests.Store(connections, new CdtActionStrategy(connections, devices, preferences), new CdtLaConnectionRequestStrategy(connections, devices, preferences),
                new CdtLaConnectionResponseStrategy(connections, devices), new CdtConfTransferRequestStrategy(connections, devices), new CdtConfTransferResponseStrategy(connections, preferences, devices),
                new CdtSfuConferenceResponseStrategy(log, connections, preferences, devices));
            var gateway = Make<IGatewayService>(out var sent);
            // This is the SFU conference the REST fake returns with status 200, with one socket
            // for each leg.
            var sfu = new SocketResponseInfo { ConferenceId = "SFU_1", SocketIds = { ["CDT_41_1"] = "sfu-socket-1", ["CDT_41_2"] = "sfu-socket-2" } };
            // The gateway is passed in the services, so it overrides the default gateway proxy,
            // and its Answers is the one returned as sent.
            var manager = CdtManagerTests.Manager(out _, out _, out _, gateway, log, connections, preferences, new CdtInstantMessageService(log, gateway),
                Fake.Of<INotificationService>(), Fake.Of<IUIClickModeService>(), Fake.Of<IPrivacyService>(), Fake.Of<IDialPlanService>((n, a) => a[0]), Fake.Of<ITaskFactory>(),
                Fake.Of<IRestCallService>((n, a) => Task.FromResult(new StatusResponse<SocketResponseInfo> { Status = 200, Data = new[] { sfu } })));
            // The manager reaches the store only through this lazily created field, so it is
            // written through reflection.
            typeof(CdtManager).GetField("_buttonStore", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, new Lazy<IButtonStore>(() => store));
            var release = typeof(ButtonStore).GetEvent(nameof(ButtonStore.OnReleaseCall));
            // Releases raised by the store reach the manager's private handler, so a released leg
            // is reported back to the manager.
            release.AddEventHandler(store, Delegate.CreateDelegate(release.EventHandlerType, manager, "ButtonStoreOnOnReleaseCall"));

            ICdtExtensionViewModel extension = null, other = null;
            // The lambda captures the extension and other variables, so lines built now see the
            // view models assigned a few lines below.
            ICdtExtensionAppearanceModel Line(string id) => Fake.Of<ICdtExtensionAppearanceModel>((n, a) => n switch
            {
                "get_C9RefNum" => id, "get_CallType" => CallType.CloudDialTone, "get_AudioDeviceType" => AudioDeviceTarget.LeftHandset,
                "get_ExtensionViewModel" => id == "CDT_41_2" && otherExtension ? other : extension, "get_State" => CdtState.AllBusy, "get_ConferenceLegTwos" => new List<ICdtExtensionAppearanceModel>(),
                "get_Me" => new Session { Pid = "me" }, "get_GatewaySession" => new Session { Pid = "gw", SocketId = "gw-socket" },
                "get_ConferenceSession" => new Session { Pid = "conf", SocketId = "conf-socket" }, _ => null
            });
            var (legOne, legTwo) = (Line("CDT_41_1"), Line("CDT_41_2"));
            // With one extension, both legs are its appearances; with two, each extension holds
            // one leg.
            extension = Fake.Of<ICdtExtensionViewModel>((n, a) => n switch { "get_SocketId" => "ext-socket", "get_Appearances" => otherExtension ? new[] { legOne } : new[] { legOne, legTwo }, _ => null });
            other = Fake.Of<ICdtExtensionViewModel>((n, a) => n switch { "get_SocketId" => "other-socket", "get_Appearances" => new[] { legTwo }, _ => null });
            manager.Extensions.Add(extension);
            if (otherExtension) manager.Extensions.Add(other);

            // MouseDown answers leg one through the store before it is held.
            store.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(legOne, CloudDialToneInvokeMode.MouseDown, null, InvokeSource.Ui));
            if (conference) manager.ConferenceHold(legOne, InvokeSource.Ui);
            else manager.TransferHold(legOne, InvokeSource.Ui);
            // Leg two is dialled as 5551234 on the extension that owns CDT_41_2.
            manager.DialPhoneNumber(null, null, null, otherExtension ? other : extension, false, null, "5551234", null, InvokeSource.Ui, null, null).Wait();
            Drain(store);
            // The dial leaves exactly one pending appearance request, and its Id is the ref the
            // gateway's lock confirmation must carry.
            var lineRequest = connections.GetAllConnections().Single(c => c.Underlying is CdtExtensionAppearanceRequest).Id;
            // The manager subscribed to the gateway's InstantMessage event, and the first
            // subscription is taken as the handler the replies are fed to.
            var onMessage = (Action<InstantMessage>)sent.Invoked.First(i => i.Item1 == "add_InstantMessage").Item2[0];
            // Confirms the lock of CDT_41_2, which lets the pending request turn into leg two's
            // connection.
            onMessage(new InstantMessage { Im = InstantMessage.LockAppearanceConfirmationIm, Ref = lineRequest, VcName = "CDT_41_2" });
            Drain(store);
            return (manager, store, sent, connections, legOne, legTwo);
        }

        // The store runs presses in order on its queue: a read queued after them returns once they have run.
        private static void Drain(ButtonStore store) => Assert.True(store.GetTransferLegOneAndLegTwo().Wait(5000));

        private static void AssertLegOneStaysHeldAndTheCallWellShowsBothLegs(CdtManager manager, Answers gateway, ConnectionStore connections, ICdtExtensionAppearanceModel legOne, ICdtExtensionAppearanceModel legTwo, CloudDialToneInvokeMode hold)
        {
            // Dialling leg two must not hang up leg one.
            Assert.DoesNotContain("CDT_41_1", gateway.Calls("DisconnectFromChannel"));
            Assert.Equal(hold, connections.Match<CloudDialToneConnection>("CDT_41_1").InvokeMode);
            // The other constructor arguments are null; the call well is generated from the
            // store's connections for the left handset.
            var well = Assert.IsType<CdtTransferConferenceCallWellItem>(new CloudDialToneCallWellStrategy(null, manager, null, null, null)
                .Generate(null, connections.GetAllConnections(), AudioDeviceTarget.LeftHandset));
            Assert.Same(legOne, well.Leg1Call);
            Assert.Same(legTwo, well.Leg2Call);
        }

        [Fact]
        public void LegTwoDialledOnLegOnesTransferHoldLeavesLegOneHeldAndTheTransferCompletes()
        {
            var (manager, store, gateway, connections, legOne, legTwo) = LegTwoDialledOnLegOnesHold(conference: false);
            AssertLegOneStaysHeldAndTheCallWellShowsBothLegs(manager, gateway, connections, legOne, legTwo, CloudDialToneInvokeMode.TransferHold);
            // The transfer key completes with the legs the store gives: leg 1 on its transfer hold, leg 2 dialled on its device.
            Assert.Equal(((IDialPadItem)legOne, (IDialPadItem)legTwo), store.GetTransferLegOneAndLegTwo().Result.ToValueTuple());

            manager.CompleteTransfer(legTwo, InvokeSource.Ui);
            Drain(store);

            // The last message sent is the transfer, and its type and target are read from its
            // JSON body.
            var transfer = JObject.Parse((string)gateway.Sent.Last()[3]);
            // An attended transfer names leg two's C9RefNum as its target.
            Assert.Equal(("attendedTransfer", "CDT_41_2"), ((string)transfer["type"], (string)transfer["target"]));
        }

        [Fact]
        public async Task LegTwoDialledOnLegOnesConferenceHoldLeavesLegOneHeldAndTheConferenceCompletes()
        {
            var (manager, store, gateway, connections, legOne, legTwo) = LegTwoDialledOnLegOnesHold(conference: true);
            AssertLegOneStaysHeldAndTheCallWellShowsBothLegs(manager, gateway, connections, legOne, legTwo, CloudDialToneInvokeMode.ConferenceHold);

            await manager.CompleteConference(legTwo, InvokeSource.Ui);
            Drain(store);

            var conference = JObject.Parse((string)gateway.Sent.Last()[3]);
            // Leg one is the base and leg two the target.
            Assert.Equal(("start", "CDT_41_1", "CDT_41_2"), ((string)conference["cdt_conference_action"], (string)conference["base"], (string)conference["target"]));

            // The gateway's success answer joins leg 2 under leg 1, mutes leg 2's channel and resumes leg 1 as the conference call.
            var onMessage = (Action<InstantMessage>)gateway.Invoked.First(i => i.Item1 == "add_InstantMessage").Item2[0];
            // Only the gateway calls made after the success reply are compared below.
            var before = gateway.Invoked.Count;
            // The reply's Ref must match the ref of the start request, so that it is matched to
            // this conference.
            onMessage(new InstantMessage { CdtConferenceAction = "start", Result = "success", Ref = (string)conference["ref"], Base = "CDT_41_1", Target = "CDT_41_2" });
            Drain(store);
            Assert.Same(legOne, connections.Match<CloudDialToneConnection>("CDT_41_2")?.Parent?.Underlying);
            // The order is checked: leg two is muted and its volume set before leg one is dialled
            // back.
            Assert.Equal(new[] { ("MuteChannel", "CDT_41_2"), ("DirectSetChannelVolume", "CDT_41_2"), ("CloudDialToneDial", "CDT_41_1") }, gateway.Invoked.Skip(before).Select(i => (i.Item1, (string)i.Item2[0])));
            var well = Assert.IsType<CloudDialToneCallWellItem>(new CloudDialToneCallWellStrategy(null, manager, null, null, null).Generate(null, connections.GetAllConnections(), AudioDeviceTarget.LeftHandset));
            // The call well now shows one conference call with leg two as its only leg.
            Assert.Equal((legOne, legTwo), (well.LineAppearance, Assert.Single(well.LegList)));

            // Leg 1's next SO read on leg 1's machine: the conference call, not Invalid, whose fallback hangs both legs up.
            var resumed = CdtSoParsingService.GetStateChange(CloudDialToneStateMachine.Leg1Supervisor, LegOneResumed);
            // StateMachine is compared as an int, the machine's underlying value.
            Assert.Equal((CdtState.AllBusy, (int)CloudDialToneStateMachine.Leg1Supervisor), (resumed.State, resumed.StateMachine));
        }

        // Leg 1's SO once the gateway has started the conference, with leg 1 as its base and me as its supervisor, me off
        // hold (conference channel, gateway active, channel, connected and mic on, far end, in conference as leg 1, my mic
        // on), from its conference hold.
        private static readonly CdtStatePreconditions LegOneResumed = new CdtStatePreconditions(CdtState.IConferenceHold, false, true, true, true, true, true, true, true, true, false, true, false, false, false, false, false, false, true);

        // Leg 2's own line, as CdtExtensionModel builds it, takes the state changes the parsing service gives for its
        // SOs (the service's step that copies the SO's sessions onto the line dispatches to WPF, so they are set here).
        [Fact]
        public async Task LegTwosFarEndLeavingTheConferenceReleasesLegTwoAndKeepsLegOne()
        {
            var (manager, store, gateway, connections, legOne, legTwo) = LegTwoDialledOnLegOnesHold(conference: true);
            await manager.CompleteConference(legTwo, InvokeSource.Ui);
            Drain(store);
            // The ref of the start request, used to answer it with success.
            var start = (string)JObject.Parse((string)gateway.Sent.Last()[3])["ref"];
            ((Action<InstantMessage>)gateway.Invoked.First(i => i.Item1 == "add_InstantMessage").Item2[0])(
                new InstantMessage { CdtConferenceAction = "start", Result = "success", Ref = start, Base = "CDT_41_1", Target = "CDT_41_2" });

            var preferences = Fake.Of<IUserPreferenceCacheService>((n, a) => n == "get_General" ? new General() : n == "get_Pbx" ? new DrameNix.Common.Components.UserPreferences.Pbx() : null);
            // The extension answers as provisioned and registered with number 4002.
            var extension = Fake.Of<ICdtExtensionViewModel>((n, a) => n is "get_IsProvisioned" or "get_IsRegistered" ? true : n == "get_ExtensionNumber" ? "4002" : null);
            var (lineOne, lineTwo) = (Fake.Build<CdtExtensionAppearanceModel>(manager, store, gateway, preferences, extension, new DrariRia.Dto.CdtAppearance { C9RefNum = "CDT_41_1" }, 1),
                Fake.Build<CdtExtensionAppearanceModel>(manager, store, gateway, preferences, extension, new DrariRia.Dto.CdtAppearance { C9RefNum = "CDT_41_2" }, 2));
            var parser = Fake.Build<CdtSoParsingService>(store, gateway, preferences);
            // Both lines get the same sessions, and ConferenceSession is written through
            // reflection.
            foreach (var line in new[] { lineOne, lineTwo })
            {
                (line.Me, line.ActivePeersFromSoSession) = (new Session { Pid = "me" }, new Session[0]);
                typeof(CdtExtensionAppearanceModel).GetProperty(nameof(line.ConferenceSession)).SetValue(line, new Session { Pid = "conf" });
            }
            // Leg 1 (at level 5) resumed in the conference on leg 1's machine; leg 2 (at level 20) linked under it as the merge links them.
            (lineOne.Volume, lineTwo.Volume) = (5, 20);
            // Leg one takes the resumed conference state from LegOneResumed on the Leg1Supervisor
            // machine.
            lineOne.TransitionState(CdtSoParsingService.GetStateChange(CloudDialToneStateMachine.Leg1Supervisor, LegOneResumed), new SocketObject { Sessions = new Session[0] }, parser, false, true, false, Fake.Of<ICloudDialToneActivityRecordService>());
            (lineTwo.ConferenceLegOne = lineOne).ConferenceLegTwos.Add(lineTwo);
            // Leg 2 answered, then its SO in the conference (gateway channel connected, in the conference as leg 2 under
            // me, my mic on) and its SO once its far end has hung up (no gateway channel, out of the conference). The program
            // gives the second its last SO's gateway flag, set, and the split then re-parses leg 1's last SO through the
            // service's full step, which dispatches to WPF; it is given clear here.
            lineTwo.State = CdtState.AllBusy;
            var volumes = new List<int>();
            // The first pass, with far true, is leg two in the conference; the second, with far
            // false, is after its far end has hung up.
            foreach (var far in new[] { true, false })
            {
                var preconditions = new CdtStatePreconditions(lineTwo.State, false, false, false, far, far, far, true, far, false, far, far, false, false, false, false, false, false, true);
                // Each pass uses leg two's current state and state machine, so the second pass
                // starts from what the first pass left.
                lineTwo.TransitionState(CdtSoParsingService.GetStateChange(lineTwo.StateMachine, preconditions), new SocketObject(), parser, far, far, false, Fake.Of<ICloudDialToneActivityRecordService>());
                // The volume is recorded after each transition: 5 from leg one while joined, then
                // 20 once split.
                volumes.Add(lineTwo.Volume);
            }
            Drain(store);

            // Leg 2 plays at leg 1's level in the conference, and once split off it leaves leg 1 with its own level back.
            Assert.Equal(new[] { 5, 20 }, volumes);
            // The split unlinks both sides.
            Assert.Null(lineTwo.ConferenceLegOne);
            Assert.Empty(lineOne.ConferenceLegTwos);
            // Only leg two's channel is disconnected.
            Assert.Equal(new object[] { "CDT_41_2" }, gateway.Calls("DisconnectFromChannel"));
            var well = Assert.IsType<CloudDialToneCallWellItem>(new CloudDialToneCallWellStrategy(null, manager, null, null, null).Generate(null, connections.GetAllConnections(), AudioDeviceTarget.LeftHandset));
            Assert.Same(legOne, well.LineAppearance);
            // Leg one remains in the call well with no legs under it.
            Assert.Empty(well.LegList);
        }

        [Fact]
        public async Task TheGatewaysFailureAnswerToAConferenceHoldsLegOneAndReleasesLegTwo()
        {
            var (manager, store, gateway, connections, legOne, legTwo) = LegTwoDialledOnLegOnesHold(conference: true);
            await manager.CompleteConference(legTwo, InvokeSource.Ui);
            Drain(store);

            var conference = JObject.Parse((string)gateway.Sent.Last()[3]);
            var onMessage = (Action<InstantMessage>)gateway.Invoked.First(i => i.Item1 == "add_InstantMessage").Item2[0];
            var before = gateway.Invoked.Count;
            // A failed reply with a reason, matched to the start request by its ref.
            onMessage(new InstantMessage { CdtConferenceAction = "start", Result = "failed", Reason = "bridge busy", Ref = (string)conference["ref"], Base = "CDT_41_1", Target = "CDT_41_2" });
            Drain(store);

            // The user is told; without AutoHold leg 2 is released, leg 1 is held and the call well shows it as the held call; the legs are unlinked.
            var notifications = Fake.CallsOf(typeof(CdtManager).GetField("_notificationService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager));
            // The notification text includes the gateway's reason.
            Assert.Equal("Failed to start conference. Reason: bridge busy", Assert.Single(notifications).Args[0]);
            // Leg two is muted and disconnected, and leg one is dialled again.
            Assert.Equal(new[] { ("MuteChannel", "CDT_41_2"), ("DisconnectFromChannel", "CDT_41_2"), ("CloudDialToneDial", "CDT_41_1") }, gateway.Invoked.Skip(before).Select(i => (i.Item1, (string)i.Item2[0])));
            // The fifth argument of that last dial is the hold type, and it asks for Hold.
            Assert.Equal(HoldTypeEnum.Hold, gateway.Invoked.Last().Item2[4]);
            // Only leg one is left in the connection store, in Held mode.
            Assert.Equal(new[] { ("CDT_41_1", CloudDialToneInvokeMode.Held) }, connections.GetAllConnections().OfType<CloudDialToneConnection>().Select(c => (c.Id, c.InvokeMode)));
            var well = Assert.IsType<CdtTransferConferenceLeg1CallWellItem>(new CloudDialToneCallWellStrategy(null, manager, null, null, null).Generate(null, connections.GetAllConnections(), AudioDeviceTarget.LeftHandset));
            Assert.Same(legOne, well.Leg1Call);
            // The last value written to leg two's ConferenceLegOne is null.
            Assert.Null(Fake.CallsOf(legTwo).Last(c => c.Name == "set_ConferenceLegOne").Args[0]);
        }

        [Fact]
        public async Task TheSfuSuccessAnswerOfEveryLegJoinsLegsOnTwoExtensions()
        {
            var (manager, store, gateway, connections, legOne, legTwo) = LegTwoDialledOnLegOnesHold(conference: true, otherExtension: true);
            await manager.CompleteConference(legTwo, InvokeSource.Ui);
            Drain(store);

            var connect = JObject.Parse((string)gateway.Sent.Last()[3]);
            // With the legs on two extensions, the manager sends connectsfu with the conference id
            // SFU_1 from the REST reply instead of start.
            Assert.Equal(("connectsfu", "SFU_1"), ((string)connect["cdt_conference_action"], (string)connect["conferenceid"]));
            var onMessage = (Action<InstantMessage>)gateway.Invoked.First(i => i.Item1 == "add_InstantMessage").Item2[0];
            var before = gateway.Invoked.Count;
            // One success reply arrives for each leg, each naming that leg as its target.
            foreach (var leg in new[] { "CDT_41_1", "CDT_41_2" })
                onMessage(new InstantMessage { CdtConferenceAction = "connectsfu", Result = "success", Ref = (string)connect["ref"], Base = "CDT_41_1", Target = leg });
            Drain(store); // the last answer queues the SFU response,
            Drain(store); // which then runs

            // Leg 2 is under leg 1, its channel stays muted, leg 1 is resumed and the call well shows the conference call.
            Assert.Same(legOne, connections.Match<CloudDialToneConnection>("CDT_41_2")?.Parent?.Underlying);
            // Unlike the plain conference, the SFU path also sets leg one's channel volume after
            // resuming it.
            Assert.Equal(new[] { ("MuteChannel", "CDT_41_2"), ("DirectSetChannelVolume", "CDT_41_2"), ("CloudDialToneDial", "CDT_41_1"), ("DirectSetChannelVolume", "CDT_41_1") },
                gateway.Invoked.Skip(before).Select(i => (i.Item1, (string)i.Item2[0])));
            var well = Assert.IsType<CloudDialToneCallWellItem>(new CloudDialToneCallWellStrategy(null, manager, null, null, null).Generate(null, connections.GetAllConnections(), AudioDeviceTarget.LeftHandset));
            Assert.Equal((legOne, legTwo), (well.LineAppearance, Assert.Single(well.LegList)));
        }

        [Fact]
        public void ATransferGoesToTheGatewaySessionOfLegOneNamingTheFarEndOrLegTwo()
        {
            var service = new CdtInstantMessageService(Make<ILogService>(out _), Make<IGatewayService>(out var gateway));
            var request = Request();

            // This is the first message sent, so the Answers count makes RequestTransfer return 1.
            Assert.Equal(1, service.RequestTransfer(request, attended: false));
            service.RequestTransfer(request, attended: true);

            var blind = JObject.Parse((string)gateway.Sent[0][3]);
            // The message is addressed to leg one's reference, with an empty first session field
            // and leg one's gateway socket.
            Assert.Equal(new object[] { "CDT_1_1", string.Empty, "gw-socket" }, gateway.Sent[0][..3]);
            // A blind transfer targets leg two's far-end number, and its ref is the request's
            // RequestId.
            Assert.Equal(("blindTransfer", "5551234", request.RequestId), ((string)blind["type"], (string)blind["target"], (string)blind["ref"]));
            var attended = JObject.Parse((string)gateway.Sent[1][3]);
            // An attended transfer from the same request targets leg two's C9RefNum instead.
            Assert.Equal(("attendedTransfer", "CDT_1_2"), ((string)attended["type"], (string)attended["target"]));
        }

        [Fact]
        public void ASupervisedConferenceAsksLegOnesConferencePeerToJoinLegTwo()
        {
            var service = new CdtInstantMessageService(Make<ILogService>(out _), Make<IGatewayService>(out var gateway));

            service.RequestConference(Request(CdtInstantMessageService.CdtConferenceAction.Start));

            // A conference goes to leg one's conference session, pid "conf" on "conf-socket", not
            // to its gateway session.
            Assert.Equal(new object[] { "CDT_1_1", "conf", "conf-socket" }, gateway.Sent[0][..3]);
            var json = JObject.Parse((string)gateway.Sent[0][3]);
            // The supervisor is the pid of leg one's Me session.
            Assert.Equal(("start", "me", "CDT_1_1", "CDT_1_2"),
                ((string)json["cdt_conference_action"], (string)json["supervisor"], (string)json["base"], (string)json["target"]));
        }

        [Fact]
        public void UnsupervisedConferenceUsersAreReadFromTheSocketObjectAndAMutedFarEndIsAskedToUnmute()
        {
            var gateway = Make<IGatewayService>(out var sent);
            var manager = Make<ICdtManager>(out var contacts);
            // This key has no "get_" prefix, so it answers the GetContactNameByNumber method
            // itself with "Bob".
            contacts.Values["GetContactNameByNumber"] = "Bob";

            // An eight-field string produces a far-end user reported as muted, private and showing
            // its caller number.
            var farEnd = UnsupervisedOnCallUserBase.Create(Make<ILogService>(out _), "gateway7|CDT_5_1|5551234|sock|conf-sock|1|pon|Bob", gateway, manager, new Session { Uid = 9 }, "m1");
            // A five-field string produces a user of type UnsupervisedOnCallC9User, marked as
            // self, named "Ann Lee" and not muted.
            var self = UnsupervisedOnCallUserBase.Create(null, "Ann|Lee|sock2|9|0", gateway, manager, new Session { Uid = 9 }, "m1");

            Assert.True(farEnd is UnsupervisedOnCallFarendUser && farEnd.IsUserMuted && farEnd.IsUserPrivacy && farEnd.DisplayCidNumber);
            Assert.True(self is UnsupervisedOnCallC9User && self.IsSelf && self.DisplayName == "Ann Lee" && !self.IsUserMuted);
            // A two-field string produces no user.
            Assert.Null(UnsupervisedOnCallUserBase.Create(null, "gateway7|CDT_5_1", gateway, manager, new Session(), "m1"));

            // Mute on a far end that is already muted sends an unmute request.
            farEnd.Mute(InvokeSource.Ui);
            // The request goes to the far end's conference socket, conf-sock, with empty reference
            // and pid fields.
            Assert.Equal(new object[] { string.Empty, string.Empty, "conf-sock" }, sent.Sent[0][..3]);
            var json = JObject.Parse((string)sent.Sent[0][3]);
            // The unmute names gateway7 as its pid and CDT_5_1 as its target, both taken from the
            // first two fields of the string.
            Assert.Equal(("unmute", "gateway7", "CDT_5_1"), ((string)json["cdt_conference_action"], (string)json["pid"], (string)json["target"]));
        }
    }
}
