/*
 * Covers rules spread across call types: which devices a ring-down or intercom connection claims,
 * how the subscribe preference picks the shout-down state, ring-down tone fallback, broadcast
 * group lookups by ref, and the shout-down and intercom busy predicates. One Answers proxy stands
 * in for the preferences, the ring tone service and the underlying line at once, answering each
 * getter from its own public fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using C9CallTypes.Group.Utility;
using C9CallTypes.Intercom.Compliance;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.ShoutDown.Compliance;
using C9CallTypes.RingDown.Connection;
using C9CallTypes.RingDown.Utility;
using C9CallTypes.ShoutDown.Utility;
using C9StateMachine;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using C9CallTypes.RingDown.Contracts;
using BroadcastGroups = DrariRia.Dto.BroadcastGroups;
using BroadcastGroup = DrariRia.Dto.BroadcastGroup;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class CallRulesTests
    {
        /// <summary>Answers the preferences, ring tones and a line's ref and call type from its fields.</summary>
        public class Answers : DispatchProxy
        {
            /// <summary>
            /// The proxy always returns this same instance, so a test can change a preference after
            /// the service is built and the service's next read sees it.
            /// </summary>
            public General General = new General();
            public Dictionary<string, string> Tones = new Dictionary<string, string>();

            /// <summary>
            /// Getters arrive named get_X; every proxy reports ref "R1" and type RingDown whatever
            /// interface it implements, and all other members return null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                "get_General" => General,
                "get_ActiveRingtones" => Tones,
                "get_C9RefNum" => "R1",
                "get_CallType" => CallType.RingDown,
                _ => null
            };
        }

        private static T Make<T>(out Answers answers)
        {
            var proxy = DispatchProxy.Create<T, Answers>();
            answers = (Answers)(object)proxy;
            return proxy;
        }

        [Fact]
        public void AHeldOnlyRingDownLineClaimsNoDeviceAndCountsAsNoConnection()
        {
            var line = Make<IConnectionUnderlying>(out _);
            // Both connections share one line and device; only the invoke mode differs, JustHold
            // against Connect.
            var held = new RingDownConnection(line, AudioDeviceTarget.Mic, RingDownInvokeMode.JustHold);
            var active = new RingDownConnection(line, AudioDeviceTarget.Mic, RingDownInvokeMode.Connect);
            // The call type filter that both counts below use; the held line gives 0 and the
            // connected one gives 1.
            var types = new[] { CallType.RingDown };

            Assert.Empty(held.GetUsedDevices());
            Assert.Equal(0, held.CountConnection(types));
            Assert.Equal(AudioDeviceTarget.Mic, active.GetUsedDevices().Single().Key);
            Assert.Equal(1, active.CountConnection(types));
            // Putting "R1", the line's own ref, into the ref list brings the count for the active
            // line down to 0.
            Assert.Equal(0, active.CountConnection(types, new List<string> { "R1" }));
            // Asking for LeftHandset, a device this line does not hold, also counts 0.
            Assert.Equal(0, active.CountConnection(new List<string>(), CallType.RingDown, new List<AudioDeviceTarget> { AudioDeviceTarget.LeftHandset }));
        }

        [Fact]
        public void TheSubscribePreferenceChoosesTheShoutDownStateTable()
        {
            // The same Answers proxy serves as the preference cache, so answers.General is what
            // the service reads.
            var service = new ShoutDownStateService(Make<IUserPreferenceCacheService>(out var answers));

            answers.General.EnableSubscribeOpt = true;
            // Identical arguments in both calls; only EnableSubscribeOpt changes, giving UBusy
            // when true and Active when false.
            Assert.Equal(ShoutDownState.UBusy, service.GetState(ShoutDownState.Offline, true, false, true, false));
            answers.General.EnableSubscribeOpt = false;
            Assert.Equal(ShoutDownState.Active, service.GetState(ShoutDownState.Offline, true, false, true, false));
        }

        [Fact]
        public void ARingDownToneThatIsNotActiveFallsBackToModernRing1()
        {
            var preferences = Make<IUserPreferenceCacheService>(out var answers);
            var ringtones = Make<IRingtoneService>(out var tones);
            // The cadence string "single" is also the expected input to Cadence() in the assertion
            // below.
            answers.General.OnHookRing = "single";
            answers.General.OnHookRingTone = "Retired Bell";
            // Tones holds only "Modern Ring 1", so the configured "Retired Bell" is not among the
            // active tones.
            tones.Tones["Modern Ring 1"] = "modern1.wav";
            var service = new RingDownAttributeService(preferences, ringtones);

            service.Setup();

            Assert.Equal("Modern Ring 1", service.DefaultRingTone);
            // The expected cadence is built the same way, from "single" through Cadence and
            // ToConfigString, so the test compares config strings, not raw names.
            Assert.Equal(RingCadenceExtensions.Cadence("single").ToConfigString(), service.DefaultRingCadence);
        }

        [Fact]
        public void GroupRefsAreLookedUpByRefAndAMissingGroupOrButtonChangesNothing()
        {
            var groups = new BroadcastGroups();
            // "3".ToGroupRef() becomes "G3", as asserted below; Id 3 is the number SetButtonC9Ref
            // looks groups up by.
            var group = new BroadcastGroup { Id = 3, GroupRef = "3".ToGroupRef(), Label = "Desk", IsLatching = true };
            group.Buttons.Add(new DrariRia.Dto.ButtonInfo { C9RefNum = "B1" });
            groups.Groups.Add(group);

            // Button 0 of group 3 becomes "B2"; index 5 is past the single button and group 4 does
            // not exist, so the other two calls must change nothing.
            groups.SetButtonC9Ref(3, 0, "B2");
            groups.SetButtonC9Ref(3, 5, "B9");
            groups.SetButtonC9Ref(4, 0, "B9");

            Assert.Equal("G3", group.GroupRef);
            Assert.Equal(("Desk", "B2", true), (groups.ToGroupLabel("G3"), groups.GetButtonC9Ref("G3", 0), groups.GetGroupLatching("G3")));
            // An unknown ref "G7" gives back its own ref as the label and false for latching, and
            // a button index with no button gives "".
            Assert.Equal(("G7", "", false), (groups.ToGroupLabel("G7"), groups.GetButtonC9Ref("G3", 1), groups.GetGroupLatching("G7")));
            // GetGroupName is called on a null collection and still returns the ref it was given.
            Assert.Equal("G7", ((BroadcastGroups)null).GetGroupName("G7"));
        }

        [Fact]
        public void OnlyADynamicIntercomClaimsItsDeviceAndLightsTheBusylight()
        {
            var line = Make<IConnectionUnderlying>(out _);
            var dynamic = new IntercomConnection(line, AudioDeviceTarget.Mic, IntercomMode.Dynamic);
            // Same line and device as the dynamic one; only the mode differs, and ChannelAndMic
            // claims no device and is not busy on the busylight.
            var channel = new IntercomConnection(line, AudioDeviceTarget.Mic, IntercomMode.ChannelAndMic);

            Assert.Equal(AudioDeviceTarget.Mic, dynamic.GetUsedDevices().Single().Key);
            Assert.True(dynamic.IsBusyOnBusylight());
            Assert.Empty(channel.GetUsedDevices());
            Assert.False(channel.IsBusyOnBusylight());
        }

        [Fact]
        public void ComplianceCountsAFarEndTalkerAloneAsBusyUnlessTheGatewaySignalsItOnly()
        {
            // The bool argument decides whether UBusy counts as busy (false) or as non-busy
            // (true).
            Assert.True(ShoutDownState.UBusy.IsShoutDownBusyState(false));
            Assert.True(ShoutDownState.UBusy.IsShoutDownNoneBusyState(true));
            Assert.False(ShoutDownState.UBusy.IsShoutDownBusyState(true));
            Assert.True(ShoutDownState.Active.IsShoutDownNoneBusyState(false));
            Assert.True(IntercomState.UBusy.IsBusy() && IntercomState.Offline.IsNonBusy() && IntercomState.URing.IsRinging());
            // IRing falls in neither set.
            Assert.False(IntercomState.IRing.IsBusy() || IntercomState.IRing.IsNonBusy());
        }
    }
}
