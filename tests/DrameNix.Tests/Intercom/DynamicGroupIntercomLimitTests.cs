/*
 * Checks the dynamic group intercom dial pad at its size limit. Forty-nine fake users are added in
 * two batches through AddUsersForCallCommand, and the last user is confirmed selectable before it
 * is added. StartCallCommand then hands the whole list to the fake user service's
 * OnGroupDynamicIntercomCall, whose argument the test captures and compares with the users in
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Wpf.CallWellDialPad;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.Intercom
{
    public class DynamicGroupIntercomLimitTests
    {
        // With the local user, 49 picked users make the 50-party call: the dial pad accepts the
        // 49th and starts the call with all of them.
        [Fact]
        public void FortyNinePickedUsersStartTheDynamicGroupCall()
        {
            IList<IDynamicIntercomUser> called = null;
            var userService = Fake.Of<IDynamicIntercomUserService>((n, a) =>
            {
                // The fake records only the argument of the group call and returns null for every
                // member.
                if (n == "OnGroupDynamicIntercomCall") called = (IList<IDynamicIntercomUser>)a[0];
                return null;
            });
            var dialPad = Fake.Build<CallWellDynamicGroupIntercomDialPadItem>(userService);
            var users = Enumerable.Range(1, 49).Select(i => Fake.Of<IDynamicIntercomUser>((n, a) => n switch
            {
                "get_UserName" => $"user{i}", "get_IsSelectable" => true, _ => null
            })).ToList();

            dialPad.AddUsersForCallCommand.Execute(users.Take(48).ToList());
            // Checked after 48 users are in the list, so this is the selection that would make the
            // 49th entry.
            Assert.True(dialPad.SelectItemCommand.CanExecute(users[48]));
            dialPad.AddUsersForCallCommand.Execute(users.Skip(48).ToList());
            dialPad.StartCallCommand.Execute("True");

            Assert.Equal(users, called);
        }
    }
}
