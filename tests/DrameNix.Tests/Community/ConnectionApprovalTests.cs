/*
 * Runs ButtonConnectionManager.RequestApproval over three fakes: a connection whose state lives in
 * a local variable, a REST service that approves at once, and an invitation service whose calls
 * are recorded. The test checks only that an approval leads to SetupButton being called.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts.Pagination;
using DrameNix.Tests.Components;
using QuabeVia.Components.RequestInvitation;
using Xunit;

namespace DrameNix.Tests.Community
{
    /// <summary>The connection manager built by its constructor over fakes of the services it takes.</summary>
    public class ConnectionApprovalTests
    {
        // A connection request that the backend approves at once places the connection's button.
        [Fact]
        public async Task An_approved_request_places_the_button()
        {
            var state = ConnectionState.NotRequested;
            // set_State writes the captured variable, so a state the manager sets is what
            // get_State returns next.
            var connection = Fake.Of<IConnectionViewModel>((name, args) => name switch
            {
                "get_State" => state, "set_State" => state = (ConnectionState)args[0], "get_Connection" => new Connection { C9RefNum = "sVC1" }, "get_C9RefNum" => "sVC1", _ => null
            });
            var rest = Fake.Of<IRestCallService>((name, _) => name == "PostAsync"
                ? Task.FromResult(new StatusResponse<ApprovalRequestResponse> { Status = 200, Data = new[] { new ApprovalRequestResponse { Status = "APPROVED" } } }) : null);
            // SetupButton returns no button; the test only checks that it is called.
            var invitations = Fake.Of<IInvitationService>((name, _) => name == "SetupButton" ? Task.FromResult<ButtonArr>(null) : null);
            var users = Fake.Of<IUserInfoCacheService>((name, _) => name == "get_Value" ? new UserInfo { ButtonArr = new List<ButtonArr>() } : null);
            var manager = Fake.Build<ButtonConnectionManager>(rest, invitations, users);

            await manager.RequestApproval(Fake.Of<IConnectionPage>(), connection);

            Assert.Contains(Fake.CallsOf(invitations), c => c.Name == "SetupButton");
        }
    }
}
