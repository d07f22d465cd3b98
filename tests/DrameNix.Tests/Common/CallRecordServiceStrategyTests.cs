/*
 * Checks which call record service CallRecordServiceStrategy resolves for each recording type. A
 * fake container maps names to do-nothing proxies, so each result can be compared by reference
 * with what was registered. Several recording types share one service, a cloud dial-tone recording
 * is routed by the CrType of its activity records, and unmapped types throw.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using C9Logging.Contracts;
using DrameNix.Common.Models;
using Prism.Ioc;
using QuabeVia.Components.ApiAnalytics;
using Xunit;

namespace DrameNix.Tests.Common
{
    // The call record services are registered under the names CallRecordModule gives them, and the
    // strategy resolves them by the names it looks up.
    public class CallRecordServiceStrategyTests
    {
        /// <summary>
        /// Answers every interface call with null, giving a do-nothing implementation of whatever
        /// interface is passed to DispatchProxy.Create.
        /// </summary>
        public class Nothing : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args) => null;
        }

        /// <summary>
        /// Only named resolution works. An unnamed Resolve throws, and a name never registered
        /// throws from the dictionary indexer, so a wrong lookup name fails the test.
        /// </summary>
        private class Registered : IContainerProvider
        {
            public readonly Dictionary<string, object> Named = new Dictionary<string, object>();
            public object Resolve(Type type) => throw new NotSupportedException();
            public object Resolve(Type type, string name) => Named[name];
        }

        private static ICallRecordService Service() => DispatchProxy.Create<ICallRecordService, Nothing>();

        private static (CallRecordServiceStrategy, Registered) Setup()
        {
            var container = new Registered();
            // Keys are the enum member names as ToString gives them, so members that share a value
            // also share a key.
            foreach (var key in new[] { CallRecordType.ShoutDown, CallRecordType.Pbx, CallRecordType.Intercom, CallRecordType.Hoot, CallRecordType.CloudDialTone })
                container.Named[key.ToString()] = Service();
            return (new CallRecordServiceStrategy(DispatchProxy.Create<ILogService, Nothing>(), container), container);
        }

        private static List<UniversalActivityRecord> Records(string crType) => new List<UniversalActivityRecord> { new UniversalActivityRecord { CrType = crType } };

        [Fact]
        public void EachRecordingTypeGetsTheServiceRegisteredForIt()
        {
            var (strategy, container) = Setup();
            // Intercom records carry no click-to-call, so they leave the choice to the recording
            // type alone.
            var none = Records("Intercom");

            // Ringdown and Shoutdown both resolve to the service registered for ShoutDown.
            Assert.Same(container.Named[CallRecordType.ShoutDown.ToString()], strategy.GetStrategy(CallRecordType.Ringdown, none));
            Assert.Same(container.Named[CallRecordType.ShoutDown.ToString()], strategy.GetStrategy(CallRecordType.Shoutdown, none));
            Assert.Same(container.Named[CallRecordType.Pbx.ToString()], strategy.GetStrategy(CallRecordType.Clicktocall, none));
            Assert.Same(container.Named[CallRecordType.Hoot.ToString()], strategy.GetStrategy(CallRecordType.LargeHoot, none));
            Assert.Same(container.Named[CallRecordType.Intercom.ToString()], strategy.GetStrategy(CallRecordType.Intercom, none));
            // ShoutDown and Shoutdown give the same name, so they name a single registration.
            Assert.Equal("Shoutdown", CallRecordType.ShoutDown.ToString());
        }

        [Fact]
        public void ADialToneRecordingWithAClickToCallRecordGoesToThePbxService()
        {
            var (strategy, container) = Setup();

            // A CrType of "CLICKTOCALL" sends a dial-tone recording to the Pbx service. Any other
            // CrType sends it to the service under Cdt's name, which must be one of the five keys
            // Setup added or the indexer would throw.
            Assert.Same(container.Named[CallRecordType.Pbx.ToString()], strategy.GetStrategy(CallRecordType.CloudDialTone, Records("CLICKTOCALL")));
            Assert.Same(container.Named[CallRecordType.Cdt.ToString()], strategy.GetStrategy(CallRecordType.CloudDialTone, Records("Intercom")));
            // A null CrType throws NullReferenceException instead of falling back to either
            // service.
            Assert.Throws<NullReferenceException>(() => strategy.GetStrategy(CallRecordType.CloudDialTone, Records(null)));
        }

        [Fact]
        public void AnUnmappedTypeThrows()
        {
            var (strategy, _) = Setup();

            // Undefined and PbxCallRecord are not mapped and throw NotImplementedException rather
            // than resolving anything.
            Assert.Throws<NotImplementedException>(() => strategy.GetStrategy(CallRecordType.Undefined, Records("Intercom")));
            Assert.Throws<NotImplementedException>(() => strategy.GetStrategy(CallRecordType.PbxCallRecord, Records("Intercom")));
        }
    }
}
