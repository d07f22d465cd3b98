/*
 * Tests GroupConnectionStrategy against a real ConnectionStore. A group press opens one connection
 * on the target device that holds only the group's selected, online shout-down members; a second
 * press releases it. The multi-press preference decides whether a ring-down line already on that
 * device is released. Fakes answer getters by name through lambdas, and Fake.CallsOf reads back
 * the calls made on a fake.
 */
using System.Collections.ObjectModel;
using System.Linq;
using C9CallTypes.Group.Connection;
using C9CallTypes.Group.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class GroupBroadcastTests
    {
        private static IButtonDialPadItem Shout(string c9Ref, bool offline = false) =>
            Fake.Of<IButtonDialPadItem>((n, a) => n switch { "get_C9RefNum" => c9Ref, "get_CallType" => CallType.ShoutDown, "get_IsOffline" => offline, _ => null });

        private static IBroadcastGroupMember Member(IDialPadItem item, bool selected) =>
            Fake.Of<IBroadcastGroupMember>((n, a) => n switch { "get_Item" => item, "get_IsSelected" => selected, _ => null });

        private static IGroupDialPadItem Group(params IBroadcastGroupMember[] members) =>
            Fake.Of<IGroupDialPadItem>((n, a) => n switch
            {
                "get_C9RefNum" => "G1", "get_CallType" => CallType.GroupBroadcast,
                "get_Members" => new ObservableCollection<IBroadcastGroupMember>(members), _ => null
            });

        /// <summary>
        /// Multi-press defaults to on; General and Pbx are new objects for each strategy built.
        /// </summary>
        private static GroupConnectionStrategy Strategy(IConnectionStore store, IAudioDeviceManager devices, bool multiPress = true) =>
            new GroupConnectionStrategy(store, devices, Fake.Of<IUserPreferenceCacheService>((n, a) => n switch
            {
                "get_General" => new General { IsMultiPressEnabled = multiPress }, "get_Pbx" => new DrameNix.Common.Components.UserPreferences.Pbx(), _ => null
            }));

        private static IAudioDeviceManager Devices(AudioDeviceTarget device) =>
            Fake.Of<IAudioDeviceManager>((n, a) => n switch { "GetTargetDevice" => device, "IsDeviceUsable" => true, _ => null });

        [Fact]
        public void A_press_opens_one_group_on_the_device_with_its_selected_online_shouts_and_a_second_press_drops_it()
        {
            var store = new ConnectionStore();
            // sd2 is not selected and sd3 is offline, so only sd1 should join.
            var group = Group(Member(Shout("sd1"), true), Member(Shout("sd2"), false), Member(Shout("sd3", offline: true), true));
            var strategy = Strategy(store, Devices(AudioDeviceTarget.LeftHandset));

            var opened = strategy.Execute(new GroupConnectionRequest(group, InvokeMode.CommandInvoke, InvokeSource.Ui));

            Assert.Equal(ConnectionResultOutcome.Success, opened.Outcome);
            Assert.Equal(AudioDeviceTarget.LeftHandset, opened.ToConnect.Device);
            // Match(CallType.ShoutDown) on the group connection lists the member connections by
            // Id.
            Assert.Equal(new[] { "sd1" }, opened.ToConnect.Match(CallType.ShoutDown).Select(c => c.Id));
            Assert.Same(opened.ToConnect, store.Match("G1"));

            // The identical request again toggles the open group off and connects nothing.
            var dropped = strategy.Execute(new GroupConnectionRequest(group, InvokeMode.CommandInvoke, InvokeSource.Ui));
            Assert.Null(dropped.ToConnect);
            Assert.Same(opened.ToConnect, dropped.ToRelease.Single());
            Assert.Null(store.Match("G1"));
        }

        [Fact]
        public void No_device_fails_and_a_release_of_a_closed_group_does_nothing()
        {
            var store = new ConnectionStore();
            var devices = Devices(AudioDeviceTarget.None);

            // A None target fails the press, and the device manager is sent
            // UpdateNotificationsDeviceFailed.
            var failed = Strategy(store, devices).Execute(new GroupConnectionRequest(Group(), InvokeMode.CommandInvoke, InvokeSource.Ui));
            Assert.Equal(ConnectionResultOutcome.Failure, failed.Outcome);
            Assert.Contains(Fake.CallsOf(devices), c => c.Name == "UpdateNotificationsDeviceFailed");

            // CommandRelease with no group open gives nothing to connect or release and leaves the
            // store empty.
            var released = Strategy(store, Devices(AudioDeviceTarget.Mic)).Execute(new GroupConnectionRequest(Group(), InvokeMode.CommandRelease, InvokeSource.Hardware));
            Assert.Null(released.ToConnect);
            Assert.Empty(released.ToRelease);
            Assert.Empty(store.GetAllConnections());
        }

        [Fact]
        public void With_multi_press_off_the_group_takes_the_device_from_an_active_line_but_with_it_on_leaves_the_line()
        {
            // Both settings run, each with a fresh store.
            foreach (var multiPress in new[] { true, false })
            {
                var store = new ConnectionStore();
                // The ring-down line already holds Mic, the same device the group targets.
                var line = store.CreateRingDownConnection(AudioDeviceTarget.Mic,
                    Fake.Of<IConnectionUnderlying>((n, a) => n switch { "get_C9RefNum" => "rd1", "get_CallType" => CallType.RingDown, _ => null }),
                    C9CallTypes.RingDown.Contracts.RingDownInvokeMode.Connect);

                var result = Strategy(store, Devices(AudioDeviceTarget.Mic), multiPress)
                    .Execute(new GroupConnectionRequest(Group(Member(Shout("sd1"), true)), InvokeMode.Connect, InvokeSource.Ui));

                Assert.NotNull(result.ToConnect);
                // With multi-press on the line is not released and stays in the store; with it off
                // it is released once and removed.
                Assert.Equal(multiPress ? 0 : 1, result.ToRelease.Count(c => c == line));
                Assert.Equal(multiPress, store.Match("rd1") != null);
            }
        }
    }
}
