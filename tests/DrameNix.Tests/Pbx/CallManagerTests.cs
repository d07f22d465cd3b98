using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.LineManager;
using C9CallTypes.Pbx.Services.CallManager.LineManager;
using C9CallTypes.Pbx.Services.ExtensionServices;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Extension;
using ExtensionInfo = DrariRia.Dto.ExtensionInfo;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Pbx
{
    /// <summary>The call manager with its own call store, line manager and contacts; the SIP engine, sounds and history are fakes that record.</summary>
    public class CallManagerTests
    {
        /// <summary>Records calls and event handlers; answers from On, else an empty value, a nested fake or a new object.</summary>
        public class Fake : DispatchProxy
        {
            /// <summary>
            /// Per-member answers keyed by reflected method name, such as get_CallState for a
            /// property getter; consulted after event subscription and before any default.
            /// </summary>
            public readonly Dictionary<string, Func<object[], object>> On = new Dictionary<string, Func<object[], object>>();
            /// <summary>
            /// Every invocation in order, including property getters and event add calls.
            /// </summary>
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();
            /// <summary>
            /// Handlers keyed by event name without the add_ prefix; repeated subscriptions are
            /// combined into one multicast delegate.
            /// </summary>
            public readonly Dictionary<string, Delegate> Events = new Dictionary<string, Delegate>();
            /// <summary>
            /// Caches the object made for each reference-returning member, so reading a getter
            /// twice returns the same nested proxy or instance.
            /// </summary>
            private readonly Dictionary<string, object> _made = new Dictionary<string, object>();

            /// <summary>
            /// DispatchProxy.Create returns an instance of a type derived from Fake, so the cast
            /// back exposes On, Calls and Events for the proxy.
            /// </summary>
            public static T Of<T>(out Fake fake) { var proxy = DispatchProxy.Create<T, Fake>(); fake = (Fake)(object)proxy; return proxy; }
            public static T Of<T>() => Of<T>(out _);
            /// <summary>
            /// The Dictionary indexer throws KeyNotFoundException if nothing subscribed to that
            /// event.
            /// </summary>
            public void Raise(string name, params object[] args) => Events[name].DynamicInvoke(args);

            /// <summary>
            /// Order of answers: record the call, store an event handler, use On, then null for
            /// void and string, a completed Task, a zeroed value type, and last a cached or newly
            /// made object.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add((method.Name, args));
                if (method.Name.StartsWith("add_")) { Events[method.Name.Substring(4)] = Delegate.Combine(Events.GetValueOrDefault(method.Name.Substring(4)), (Delegate)args[0]); return null; }
                if (On.TryGetValue(method.Name, out var answer)) return answer(args);
                var type = method.ReturnType;
                // String has no public parameterless constructor, so it is answered with null here
                // rather than falling through.
                if (type == typeof(void) || type == typeof(string)) return null;
                if (type == typeof(Task)) return Task.CompletedTask;
                if (type.IsValueType) return Activator.CreateInstance(type);
                if (_made.TryGetValue(method.Name, out var made)) return made;
                // Non-generic interfaces get a nested Fake proxy; generic interfaces and types
                // without a public parameterless constructor end as null.
                if (type.IsInterface && !type.IsGenericType) made = DispatchProxy.Create(type, typeof(Fake));
                else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) made = Activator.CreateInstance(type);
                // Null results are cached like any other, so later calls return the same answer.
                return _made[method.Name] = made;
            }
        }

        /// <summary>
        /// Assigned through the out arguments while the constructor arguments are built.
        /// </summary>
        private Fake _sip, _sound, _history, _dnd;
        private readonly CallStore _store;
        private readonly CallManager _manager;

        public CallManagerTests()
        {
            var extensions = Fake.Of<IExtensionService>(out var extensionFake);
            extensionFake.On["get_UserExtensions"] = _ => new ObservableCollection<IExtension> { new Extension { Number = "200", DisplayName = "Desk", IsRegistered = true, Line = 1, RingCadence = "single" } };
            extensionFake.On["HasExtensionsRegistered"] = _ => true;
            _store = new CallStore(Fake.Of<C9Logging.Contracts.ILogService>(), Fake.Of<DrameNix.Common.Components.UserPreferences.IUserPreferenceCacheService>(), null, Fake.Of<DrameNix.Common.Concurrency.ITaskFactory>(), Fake.Of<C9CloudHub.Contracts.Services.ICloudHubService>());
            // Arguments are chosen by parameter type, so reordering CallManager's parameters needs
            // no change here; any unlisted type gets a nested proxy.
            var args = typeof(CallManager).GetConstructors()[0].GetParameters().Select(p => p.ParameterType switch
            {
                var t when t == typeof(IExtensionService) => extensions,
                var t when t == typeof(ICallStore) => _store,
                var t when t == typeof(IContactsRepository) => new ContactsRepository(Fake.Of<C9Logging.Contracts.ILogService>(), Fake.Of<DrameNix.Common.Components.RestCall.IRestCallService>()),
                var t when t == typeof(ILineManager) => new LineManager(extensions, null, null),
                var t when t == typeof(ISipService) => Fake.Of<ISipService>(out _sip),
                var t when t == typeof(ISoundPlayer) => Fake.Of<ISoundPlayer>(out _sound),
                var t when t == typeof(ICallHistoryService) => Fake.Of<ICallHistoryService>(out _history),
                var t when t == typeof(DrameNix.Common.Services.IDndService) => Fake.Of<DrameNix.Common.Services.IDndService>(out _dnd),
                var t when t == typeof(DrameNix.Common.DispatcherProvider.IDispatcherProvider) => null,
                var t => DispatchProxy.Create(t, typeof(Fake))
            }).ToArray();
            _manager = (CallManager)typeof(CallManager).GetConstructors()[0].Invoke(args);
        }

        private ICallModel Ring(string callId = "c1")
        {
            // The invite has a global call id and targets extension 200, which the drop test shows
            // an invite needs; connection id 7 reappears in the hang-up arguments.
            _sip.Raise("IncomingCall", new SipCallInfo { CallId = callId, GlobalCallId = "g-" + callId, ToExtension = "200", FromNumber = "5551234", Line = 1, ConnectionId = 7 });
            // SingleOrDefault gives null when the manager dropped the invite and throws if the
            // same call id was stored twice.
            return _store.Calls.SingleOrDefault(c => c.CallId == callId);
        }

        [Fact]
        public void AnIncomingCallRingsIsAnsweredHeldAndReleasedOverSip()
        {
            var call = Ring();

            // A new incoming call waits and starts a ring notification whose RingerId is its call
            // id.
            Assert.Equal(CallUiStates.Waiting, call.CallState);
            Assert.Equal("c1", Assert.IsType<DialToneURingTone>(_sound.Calls.Single(c => c.Name == "PlayNotification").Args[0]).RingerId);

            _manager.AcceptIncomingCall(call, InvokeSource.User);
            Assert.Equal(new object[] { "c1" }, _sound.Calls.Single(c => c.Name == "StopNotification").Args);
            Assert.Contains(_sip.Calls, c => c.Name == "SwitchToLine" && (int)c.Args[0] == 1);
            Assert.Same(call, _sip.Calls.Single(c => c.Name == "AcceptIncomingCall").Args[0]);
            var entry = (ICallHistoryEntry)_history.Calls.Single(c => c.Name == "StartCall").Args[0];
            Assert.Equal(CallType.Pbx, entry.CallType);

            // HoldCall returns the call when it holds it; holding an already held call returns
            // null and sends no second SIP hold.
            Assert.Same(call, _manager.HoldCall(call, false, InvokeSource.User));
            Assert.Equal(CallUiStates.Hold, call.CallState);
            Assert.Null(_manager.HoldCall(call, false, InvokeSource.User));
            Assert.Single(_sip.Calls, c => c.Name == "HoldCall");

            _manager.HangUpCall(call, ReleaseReason.AudioDevice, InvokeSource.User);
            var hangUp = _sip.Calls.Single(c => c.Name == "HangUpCall").Args;
            // The first three hang-up arguments are the line, the call and connection id 7 from
            // the invite.
            Assert.Equal(new object[] { 1, call, 7 }, hangUp.Take(3));
        }

        [Fact]
        public void AnInviteWithoutGlobalIdToAnUnregisteredNumberOrRepeatedIsDropped()
        {
            // Dropped because the invite has no global call id.
            _sip.Raise("IncomingCall", new SipCallInfo { CallId = "c0", ToExtension = "200" });
            // Dropped because 999 is not one of the user's extensions.
            _sip.Raise("IncomingCall", new SipCallInfo { CallId = "c2", GlobalCallId = "g", ToExtension = "999" });
            Ring();
            // The repeated call id is neither stored again nor rung again.
            Ring();

            Assert.Equal(new[] { "c1" }, _store.Calls.Select(c => c.CallId));
            Assert.Single(_sound.Calls, c => c.Name == "PlayNotification");
        }

        [Fact]
        public void HangingUpACallTheFarEndEndedSendsNoHangUp()
        {
            var call = Ring();
            // With the far end marked as having ended the call, a local hang-up sends no SIP
            // hang-up and only releases the call.
            call.CallStopReasons = CallStopReasons.FinishedByRemoteCall;

            _manager.HangUpCall(call, ReleaseReason.AudioDevice, InvokeSource.User);

            Assert.DoesNotContain(_sip.Calls, c => c.Name == "HangUpCall");
            Assert.Same(call, _sip.Calls.Single(c => c.Name == "ReleaseOnCallCleared").Args[0]);
        }

        [Fact]
        public void TonesGoOnlyToAnActiveCallAndTheHoldRecallToneWaitsOutDoNotDisturb()
        {
            var call = Ring();
            // Not sent, because the call is still waiting.
            _manager.SendTone(call, "5");
            call.CallState = CallUiStates.Active;
            _manager.SendTone(call, "7");
            Assert.Equal(new object[] { 1, 7, "7" }, _sip.Calls.Single(c => c.Name == "SendTone").Args);

            // While PBX do-not-disturb is on the hold recall tone is not played; once it is off
            // the tone plays with the Repeat cadence.
            _dnd.On["get_PbxDndOn"] = _ => true;
            _manager.PlayHoldRecallTone(call);
            _dnd.On["get_PbxDndOn"] = _ => false;
            _manager.PlayHoldRecallTone(call);
            Assert.Equal(new object[] { "HoldRecallTone", RingCadence.Repeat }, _sound.Calls.Single(c => c.Name == "QuickPlay").Args.Take(2));
        }

        [Fact]
        public void CachedLinesBecomeExtensionsAndOnlyALineTheUserMayDivertIsDivertedOverSip()
        {
            // Two cached lines: only 200 is primary, outbound and allowed to divert, and each has
            // its own divert target.
            var cache = Fake.Of<IExtensionInfoCacheService>(out var cacheFake);
            cacheFake.On["get_Extensions"] = _ => new List<ExtensionInfo>
            {
                new ExtensionInfo { Extension = "200", IsPrimary = true, IsOutboundChannel = true, Divert = true, DivertTarget = "300" },
                new ExtensionInfo { Extension = "201", DivertTarget = "301" }
            };
            var sip = Fake.Of<ISipService>(out var sipFake);
            // Any non-zero result from the SIP divert counts as success.
            sipFake.On["DivertExtension"] = _ => 5;
            var service = new ExtensionService(Fake.Of<C9Logging.Contracts.ILogService>(), sip, Fake.Of<DrameNix.Common.Components.UserPreferences.IUserPreferenceCacheService>(), Fake.Of<DrameNix.Common.Concurrency.ITaskFactory>(), Fake.Of<global::Prism.Events.IEventAggregator>(), cache);

            service.LoadExtensions();

            Assert.Equal(new[] { "200" }, service.OutboundExtensions.Select(e => e.Number));
            // Diverting 200 on sends target 300 and off sends an empty target; 201, without
            // Divert, is refused before SIP is called, so only two SIP calls are recorded.
            Assert.True(service.TryDivertExtension("200", true));
            Assert.True(service.TryDivertExtension("200", false));
            Assert.False(service.TryDivertExtension("201", true));
            Assert.Equal(new object[] { "300", "" }, sipFake.Calls.Where(c => c.Name == "DivertExtension").Select(c => c.Args[1]));
            // A zero result from SIP makes the divert fail.
            sipFake.On["DivertExtension"] = _ => 0;
            Assert.False(service.TryDivertExtension("200", true));
        }
    }
}
