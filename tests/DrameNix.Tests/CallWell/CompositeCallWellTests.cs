/*
 * Tests the composite call well strategy. Given the previous well, the current connections and a
 * device, it returns the composite well for that device, or null. A local Fake DispatchProxy
 * answers properties from a Values map and defaults for everything else, so a connection needs
 * only its type, device and active flag. Generate returns the previous well object for as long as
 * its set of calls stays the same, in any order, and builds a new one when the set changes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using MineTra.Contracts;
using QuabeVia.Components.CallWell;
using Xunit;

namespace DrameNix.Tests.CallWell
{
    public class CompositeCallWellTests
    {
        /// <summary>Answers the properties set in Values, and the default for anything else.</summary>
        public class Fake : DispatchProxy
        {
            /// <summary>
            /// Keyed by property name without the get_ prefix.
            /// </summary>
            public Dictionary<string, object> Values = new Dictionary<string, object>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (Values.TryGetValue(method.Name.Replace("get_", ""), out var value)) return value;
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        /// <summary>
        /// Every dependency the strategy gets is one of these fakes, which answer defaults.
        /// </summary>
        private static T Make<T>() => DispatchProxy.Create<T, Fake>();

        private static IConnection Call(CallType type, AudioDeviceTarget device, bool active = true)
        {
            var call = Make<IConnection>();
            // The cast through object reaches the proxy's Values, since Create returns the
            // interface.
            var values = ((Fake)(object)call).Values;
            values["ConnectionType"] = type;
            values["Device"] = device;
            values["IsActive"] = active;
            return call;
        }

        private static CompositeCallWellStrategy Strategy() =>
            new CompositeCallWellStrategy(Make<ILogService>(), Make<IDispatcherProvider>(), Make<ICloudHubService>(), Make<ITaskFactory>());

        [Fact]
        public void The_shout_down_group_hoot_and_box_on_calls_of_a_device_share_one_composite_well_that_is_kept_while_they_stay()
        {
            var shout = Call(CallType.ShoutDown, AudioDeviceTarget.LeftHandset);
            var group = Call(CallType.GroupBroadcast, AudioDeviceTarget.LeftHandset);
            var hoot = Call(CallType.NonMulticastHoot, AudioDeviceTarget.LeftHandset);
            var boxOn = Call(CallType.BoxOnCloudDialTone, AudioDeviceTarget.LeftHandset);
            var strategy = Strategy();

            // Of the seven calls, only the four active left-handset calls of the joinable types
            // are taken. The intercom, the right-handset shout and the inactive group call are
            // left out.
            var well = (CompositeCallWellItem)strategy.Generate(null, new[]
            {
                shout, group, hoot, boxOn,
                Call(CallType.Intercom, AudioDeviceTarget.LeftHandset),
                Call(CallType.ShoutDown, AudioDeviceTarget.RightHandset),
                Call(CallType.GroupBroadcast, AudioDeviceTarget.LeftHandset, active: false)
            }, AudioDeviceTarget.LeftHandset);

            // The items keep the input order.
            Assert.Equal(new[] { shout, group, hoot, boxOn }, well.Items);
            Assert.Equal(AudioDeviceTarget.LeftHandset, well.DeviceTarget);
            // The same four calls in a different order return the same instance. Dropping to two
            // calls returns a different one.
            Assert.Same(well, strategy.Generate(well, new[] { boxOn, hoot, group, shout }, AudioDeviceTarget.LeftHandset));
            Assert.NotSame(well, strategy.Generate(well, new[] { shout, group }, AudioDeviceTarget.LeftHandset));
        }

        [Fact]
        public void An_intercom_or_a_ring_down_alone_leaves_the_device_to_its_own_well()
        {
            var strategy = Strategy();

            // Intercom and ring-down calls do not join a composite well. With no joinable call the
            // result is null, the same as with no calls at all.
            Assert.Null(strategy.Generate(null, new[] { Call(CallType.Intercom, AudioDeviceTarget.Microphone), Call(CallType.RingDown, AudioDeviceTarget.Microphone) }, AudioDeviceTarget.Microphone));
            Assert.Null(strategy.Generate(null, new IConnection[0], AudioDeviceTarget.Microphone));
        }
    }
}
