/*
 * Runs each back-end client of the automation library against the in-process replacement that
 * BackEndRun starts. Each test gets a fresh back end, so lists such as connections start empty and
 * a delete can be checked by an empty result. The back-end jobs tested are users, connections,
 * groups with hoots, CDT extensions, trader layouts, and token issuing with audit presence. Users
 * are made in firm 7, the firm the configured API key pairs are fetched for.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using C9Automation.BackEndApis;
using C9Automation.BackEndApis.AuditApi;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;
using C9Automation.BackEndApis.ManagementApi.Domain.Group;
using C9Automation.BackEndApis.ManagementApi.Domain.User;
using C9Automation.BackEndApis.PortalApi;
using C9Automation.Configuration;
using C9Automation.Models;
using Xunit;

namespace C9AutomationTests
{
    /// <summary>
    /// Each back-end job of the library, run through its own clients against the replacement.
    /// </summary>
    public class BackEndClientTests
    {
        [Fact]
        public void Users_are_created_read_updated_and_deleted()
        {
            // Disposing at the end of the test stops the web app. Test parallelization is off, so
            // runs do not share the client cache at the same time.
            using var backEnd = new BackEndRun();
            var management = backEnd.Management();
            var id = backEnd.NewUser("ann.lee");

            Assert.Equal("ann.lee", management.SearchUsersV11(new UserRecordsRequest { UserIds = new List<int> { id } }).Users.Single().Username);
            var updated = management.UpdateUser(id, new ManagementUpdateUserDto { PersonalSettings = new PersonalSettingsDto { FirstName = "Anne" } });
            Assert.Equal("Anne", updated.PersonalSettings.FirstName);

            management.DeleteJustUser(id);
            Assert.Empty(management.SearchUsersV11(new UserRecordsRequest { UserIds = new List<int> { id } }).Users);
            // A key pair with the wrong secret makes the search return null rather than throw.
            Assert.Null(backEnd.Management("wrong-secret").SearchUsersV11(new UserRecordsRequest()));
        }

        [Fact]
        public void Connections_are_added_listed_updated_and_deleted()
        {
            using var backEnd = new BackEndRun();
            var management = backEnd.Management();
            int ann = backEnd.NewUser("ann"), bob = backEnd.NewUser("bob");
            // A ring-down links one user at each end, both in firm 7.
            var added = management.AddConnection(new AddConnectionRequest
            {
                ConnectionType = ConnectionType.RingDown,
                NearEnd = new NearEndDto { FirmId = 7, UserIds = new List<int> { ann } },
                FarEnd = new FarEndDto { FirmId = 7, UserIds = new List<int> { bob } }
            });

            // GetConnections filters by the type string "ringdown". The VcId returned by the add
            // is the ConnectionId the list shows.
            Assert.Contains(management.GetConnections("ringdown").Connections, c => c.ConnectionId == added.VcId);
            var patched = management.UpdateConnection(added.VcId.Value, new UpdateConnectionRequest { RecordConnection = "ALWAYS" });
            Assert.Equal("ALWAYS", patched.ConnectionView.RecordConnection);
            // DeleteConnection reports success as true. The list is then empty because this back
            // end held only the one connection.
            Assert.True(management.DeleteConnection(added.VcId.Value));
            Assert.Empty(management.GetConnections("ringdown").Connections);
        }

        [Fact]
        public void Groups_hold_their_users_and_hoots()
        {
            using var backEnd = new BackEndRun();
            var management = backEnd.Management();
            var ann = backEnd.NewUser("ann");
            var group = management.AddGroup(new GroupView { GroupName = "Rates desk", UserIds = new List<int> { ann } });
            // UpdateGroup is sent the whole view again, name and users included, with the new
            // description added.
            management.UpdateGroup(group.GroupId.Value, new GroupView { GroupName = "Rates desk", Description = "London", UserIds = new List<int> { ann } });

            // Searching by a member's user id finds the group with its updated description.
            var found = management.SearchGroupsV11(new GroupRecordsRequest { UserId = ann }).Groups.Single();
            Assert.Equal("London", found.Description);
            // A large hoot has only a near end, and that near end is the group rather than users.
            var hoot = management.AddConnection(new AddConnectionRequest { ConnectionType = ConnectionType.LargeHoot, NearEnd = new NearEndDto { FirmId = 7, GroupId = group.GroupId } });
            Assert.Equal(hoot.VcId, (int?)management.GetConnections("largehoot", group.GroupId.Value).Connections.Single().ConnectionId);
        }

        [Fact]
        public void Cdt_extensions_of_the_firm_reach_its_users_until_their_delete_job_ends()
        {
            using var backEnd = new BackEndRun();
            // The portal client needs the configured portal user to exist. The token test below
            // shows that without this user no bearer header is added.
            backEnd.AddPortalUser();
            var ann = backEnd.NewUser("ann");
            var portal = new PortalApiClient(backEnd.Config);
            var created = portal.CreateCdtExtension(new CdtExtensionCreateRequest { ExtensionNum = "2201", DisplayName = "Sales line", DirectInwardDial = "+442071234567", FirmId = "7", PbxId = 3 });

            var extension = backEnd.Management().GetUsersCdtExtensions(ann).CdtSettings.Extensions.Single();
            // An extension created for firm 7 reaches ann, a firm 7 user, with its display name as
            // the button label. ExtensionId is cast to int to compare with the created id.
            Assert.Equal((created.Data.Id, "Sales line"), ((int)extension.ExtensionId, extension.ButtonLabel));
            portal.DeleteCdtExtension(created.Data.Id);
            // The delete returns only after its job ends, so the extension is already gone here.
            Assert.Empty(backEnd.Management().GetUsersCdtExtensions(ann).CdtSettings.Extensions);
            // An extension the back end does not hold starts no job, so there is nothing to wait for.
            portal.DeleteCdtExtension(created.Data.Id);
        }

        [Fact]
        public void Pages_and_their_buttons_are_kept_per_user()
        {
            using var backEnd = new BackEndRun();
            var management = backEnd.Management();
            var ann = backEnd.NewUser("ann");
            var button = new PageButton { ButtonPosition = 1, ButtonId = "41", ButtonType = "RINGDOWN", ButtonLabel = "Bob" };
            // The layout is saved as one page holding one ring-down button at position 1.
            management.UpdateTraderLayout(ann, new Layout { Pages = new List<LayoutPage> { new LayoutPage { PageNumber = 1, PageLabel = "Main", Buttons = new List<PageButton> { button } } } });

            var page = management.GetTraderLayout(ann).Pages.Single();
            Assert.Equal(("Main", "Bob"), (page.PageLabel, page.Buttons.Single().ButtonLabel));
            // SearchUserButtons finds the same button through the saved layout.
            Assert.Equal("Bob", management.SearchUserButtons(ann).Buttons.Single().ButtonLabel);
        }

        [Fact]
        public void Tokens_are_issued_to_held_users_and_clients_only()
        {
            using var backEnd = new BackEndRun();
            var authenticator = new PortalAuthenticator(backEnd.Config);
            // With no portal user held, authentication leaves the request without an Authorization
            // header instead of throwing.
            Assert.Null(authenticator.AuthenticateRequestMessage(new HttpRequestMessage()).Headers.Authorization);
            var intruder = new OAuthAuthenticator(new OAuthCredentials(new ApiSettings(backEnd.Config), "intruder", "guess", "users"));
            // An OAuth client the back end does not hold makes authentication throw.
            Assert.ThrowsAny<System.Exception>(() => intruder.AuthenticateRequestMessage(new HttpRequestMessage()));

            var id = backEnd.AddPortalUser();
            Assert.Equal("Bearer", authenticator.AuthenticateRequestMessage(new HttpRequestMessage()).Headers.Authorization.Scheme);
            var audit = new AuditApiClient(backEnd.Config, ConfigurationService.GetApiKeyPair(backEnd.Config, "auditapi", 7));
            // The test expects the user who has just been issued a token to show as logged in in
            // the audit presence.
            Assert.True(audit.GetTraderUserPresence().Users.Single(u => u.UserId == id).LoggedIn);
        }
    }
}
