/*
 * Checks that GroupStore builds its groups from the broadcast-group preferences, and that pressing
 * a group reaches the gateway as a single shoutdown connect. The press goes from the group to the
 * button store, which runs a real GroupConnectionStrategy over a real ConnectionStore. Every other
 * collaborator is a name-keyed fake. GroupStore is built by reflection: each constructor parameter
 * gets the fake registered for its type, or a fresh DispatchProxy fake when no fake is registered
 * for that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using C9CallTypes.Group;
using C9CallTypes.Group.Connection;
using C9CallTypes.Group.Services;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Tests.Components;
using BroadcastGroup = DrariRia.Dto.BroadcastGroup;
using BroadcastGroups = DrariRia.Dto.BroadcastGroups;
using ButtonInfo = DrariRia.Dto.ButtonInfo;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class GroupStoreTests
    {
        /// <summary>
        /// Builds a fake shoutdown button that answers only its ref, its label and
        /// CallType.ShoutDown; every other member returns null.
        /// </summary>
        private static IButtonDialPadItem Shout(string c9Ref, string label) =>
            Fake.Of<IButtonDialPadItem>((n, a) => n switch { "get_C9RefNum" => c9Ref, "get_ButtonLabel" => label, "get_CallType" => CallType.ShoutDown, _ => null });

        [Fact]
        public void The_store_sets_up_each_group_from_the_preferences_and_a_press_connects_its_selected_shouts_as_one_call()
        {
            var gbtn = new BroadcastGroups();
            var g1 = new BroadcastGroup { GroupRef = "G1", Label = "Desk", IsLatching = true };
            g1.Buttons.Add(new ButtonInfo { C9RefNum = "sd1", Selected = true });
            g1.Buttons.Add(new ButtonInfo { C9RefNum = "sd2", Selected = false });
            gbtn.Groups.Add(g1);
            var buttons = new List<IButtonDialPadItem> { Shout("sd1", "Rates"), Shout("sd2", "Credit") };
            var prefs = Fake.Of<IUserPreferenceCacheService>((n, a) => n switch
            {
                "get_Gbtn" => gbtn, "get_General" => new General { IsMultiPressEnabled = true }, "get_Pbx" => new DrameNix.Common.Components.UserPreferences.Pbx(), _ => null
            });
            var devices = Fake.Of<IAudioDeviceManager>((n, a) => n switch { "GetTargetDevice" => AudioDeviceTarget.RightHandset, "IsDeviceUsable" => true, _ => null });
            var strategy = new GroupConnectionStrategy(new ConnectionStore(), devices, prefs);
            // Besides listing the buttons, this fake runs the strategy synchronously and passes
            // the result back through ExecuteResult, so the gateway call has happened before
            // group.Invoke returns.
            var buttonStore = Fake.Of<IButtonStore>((n, a) =>
            {
                if (n == "get_Buttons") return buttons;
                if (n != "OnConnectionStrategyInvoke") return null;
                var request = (GroupConnectionRequest)a[0];
                request.ExecuteResult(strategy.Execute(request));
                return true;
            });
            var gateway = Fake.Of<IGatewayService>();
            var known = new Dictionary<Type, object>
            {
                [typeof(IUserPreferenceCacheService)] = prefs, [typeof(IAudioDeviceManager)] = devices, [typeof(IButtonStore)] = buttonStore, [typeof(IGatewayService)] = gateway
            };
            // Single() makes the test throw unless GroupStore has exactly one public constructor.
            var ctor = typeof(GroupStore).GetConstructors().Single();
            var store = (GroupStore)ctor.Invoke(ctor.GetParameters()
                .Select(p => known.TryGetValue(p.ParameterType, out var v) ? v : DispatchProxy.Create(p.ParameterType, typeof(Fake))).ToArray());

            store.SetupBroadcastGroups();

            // The preferences hold only G1, yet the store reports eight groups, so the slots after
            // G1 are filled by the store itself.
            Assert.Equal(8, store.Groups.Count);
            var group = (GroupModel)store.Groups[0];
            // ButtonContentString is "Rates", the label of sd1, which is the only selected member.
            Assert.Equal(("G1", "Desk", true, "Rates"), (group.C9RefNum, group.ButtonLabel, group.IsLatching, group.ButtonContentString));
            Assert.Equal(new[] { true, false }, group.Members.Select(m => m.IsSelected));

            group.Invoke(InvokeMode.CommandInvoke, InvokeSource.Ui);

            // Only sd1 goes out because sd2 is unselected; the third argument is the device the
            // fake GetTargetDevice returned.
            var connect = Fake.CallsOf(gateway).Single(c => c.Name == "ShoutdownConnect").Args;
            Assert.Equal(new[] { "sd1" }, (string[])connect[0]);
            Assert.Equal(AudioDeviceTarget.RightHandset, connect[2]);
            Assert.True(group.PushToTalk);
        }
    }
}
