/*
 * Checks how a dynamic group intercom button adds a user to its call. The view model is built by
 * reflection with a recording intercom service and task factory; every other parameter gets an
 * empty fake. Adding a user creates a pending member, raises one collection update and sends an
 * invitation. Moving that member to Connecting raises another update and schedules a six-second
 * delayed continuation.
 */
using System;
using System.Linq;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using QuabeVia.Components.DialBoard.Button;
using Xunit;

namespace DrameNix.Tests.DialBoard
{
    public class DynamicGroupIntercomTests
    {
        [Fact]
        public void A_user_added_to_the_group_call_is_invited_and_a_connecting_member_is_timed_out_after_the_calls_six_seconds()
        {
            var service = Fake.Of<IDynamicIntercomService>();
            var tasks = Fake.Of<ITaskFactory>();
            var of = typeof(Fake).GetMethod(nameof(Fake.Of));
            var ctor = typeof(DynamicGroupIntercomViewModel).GetConstructors().Single();
            // Parameters are matched by exact type; the rest are fakes with no handler, built
            // through reflection on Fake.Of.
            var button = (DynamicGroupIntercomViewModel)ctor.Invoke(ctor.GetParameters().Select(p =>
                p.ParameterType == typeof(IDynamicIntercomService) ? service
                : p.ParameterType == typeof(ITaskFactory) ? tasks
                : of.MakeGenericMethod(p.ParameterType).Invoke(null, new object[] { null })).ToArray());
            // The reference number "dgi1" and the label "desk" are the values the invitation is
            // expected to carry.
            button.InitializeUserInterface(new UserInfo(), new ButtonArr { C9RefNum = "dgi1" }, "desk", AudioDeviceTarget.LeftHandset);
            var updates = 0;
            button.MembersCollectionUpdated += () => updates++;
            var user = Fake.Of<IDynamicIntercomUser>((name, args) => name switch { "get_UserName" => "bob", "get_FullName" => "Bob B", _ => null });

            button.AddUserToCall(user);

            var bob = button.Members.Single();
            // The new member starts Pending, and adding it raised exactly one update.
            Assert.Equal(("bob", DynamicIntercomConnectionStatus.Pending, 1), (bob.UserName, bob.ConnectedStatus, updates));
            // The invitation is sent once, with the user, the button's reference number and the
            // label, in that order.
            Assert.Equal(new object[] { user, "dgi1", "desk" }, Fake.CallsOf(service).Single(c => c.Name == "SendDynamicIntercomMessage").Args);

            bob.ConnectedStatus = DynamicIntercomConnectionStatus.Connecting;

            Assert.Equal(2, updates);
            // The timeout is set up as a DelayAndContinue with a six-second delay.
            Assert.Equal(TimeSpan.FromSeconds(6), Fake.CallsOf(tasks).Single(c => c.Name == "DelayAndContinue").Args[0]);
        }
    }
}
