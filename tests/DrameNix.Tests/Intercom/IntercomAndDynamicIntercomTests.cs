/*
 * Three separate checks on the intercom components, each built with Fake.Build over fakes for its
 * dependencies: an idle intercom view model pressed once from the UI, the dynamic intercom user
 * service searching its user list, and the dynamic intercom service logging in after a log-off.
 * State that the running system would build up is set by reflection, so each test reaches its case
 * without the steps that normally lead there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Services;
using C9CallTypes.Intercom.Services.UserService;
using C9StateMachine;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Intercom
{
    public class IntercomAndDynamicIntercomTests
    {
        [Fact]
        public void A_single_press_on_an_idle_intercom_asks_for_its_connection_at_once()
        {
            var store = Fake.Of<IButtonStore>();
            var gateway = Fake.Of<IGatewayService>((name, args) =>
            {
                // Runs the queued action at once with a null gateway, so work the intercom posts
                // to the gateway queue finishes inside Invoke.
                if (name == "RunOnGatewayQueue") ((Action<IEventGateway>)args[0])(null);
                return null;
            });
            // Delay returns a task that never completes, so any delayed step stays pending and the
            // assertion sees only what Invoke does immediately.
            var tasks = Fake.Of<ITaskFactory>((name, args) => name == "Delay" ? new TaskCompletionSource<bool>().Task : null);
            var intercom = Fake.Build<IntercomViewModel>(store, gateway, tasks);
            intercom.InitializeUserInterface(new UserInfo(), new ButtonArr { C9RefNum = "icm1" });
            typeof(IntercomViewModelBase).GetProperty(nameof(IntercomViewModelBase.State)).SetValue(intercom, IntercomState.Idle);
            typeof(IntercomViewModel).GetProperty(nameof(IntercomViewModel.ClickHandlerMode)).SetValue(intercom, ClickHandlerMode.Standard);

            intercom.Invoke(IntercomInvokeMode.ReceiveOnly, InvokeSource.Ui);

            Assert.Single(Fake.CallsOf(store), c => c.Name == "OnConnectionStrategyInvoke");
        }

        [Fact]
        public void The_directory_search_finds_a_user_by_a_capitalised_name()
        {
            var me = Fake.Of<IUserInfoCacheService>((name, args) => name == "get_Value" ? new UserInfo { UserName = "me" } : null);
            var service = Fake.Build<DynamicIntercomUserService>(me);
            // Seeds the private _allUsers list directly with one user whose first and last names
            // together match the query "Bob B".
            typeof(DynamicIntercomUserService).GetField("_allUsers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service,
                new List<DynamicIntercomUser> { new DynamicIntercomUser { UserName = "bob", FirstName = "Bob", LastName = "Brown" } });

            var found = service.Search("Bob B").Cast<DynamicIntercomUser>();

            Assert.Equal("bob", Assert.Single(found).UserName);
        }

        [Fact]
        public void Logging_on_again_after_a_log_off_whose_sip_buttons_did_not_reload_sets_up_no_speed_dials()
        {
            var service = Fake.Build<DynamicIntercomService>();
            service.OnLogOff();

            service.OnLogin();

            Assert.Empty(service.SipSpeedDials);
        }
    }
}
