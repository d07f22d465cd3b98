/*
 * Runs BackEndService, TraderLayout, the portal client, the test fixtures and UserSetService
 * against a BackEndRun created for each test. A test that goes through ConfigurationService first
 * points its static EnvironmentConfig at that run's configuration, usually after adding the portal
 * user that the portal calls authenticate as. A test that uses only PortalApiClient passes the
 * configuration to it directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9Automation.BackEnd;
using C9Automation.BackEndApis.Domain.User;
using C9Automation.BackEndApis.PortalApi;
using C9Automation.Configuration;
using C9Automation.Sessions.CredIdentifiers;
using C9Automation.TestFixtures;
using DrariRia.Dto;
using Xunit;

namespace C9AutomationTests
{
    /// <summary>
    /// The fixtures' back-end jobs as BackEndService joins the clients: a user's page layout and
    /// buttons through the portal, a user's teardown. They share ConfigurationService's environment,
    /// so they stay in this one class, which runs its tests one after another.
    /// </summary>
    public class BackEndServiceTests
    {
        [Fact]
        public void A_layout_is_saved_filled_to_its_page_size_and_read_back_for_its_user()
        {
            using var backEnd = new BackEndRun();
            backEnd.AddPortalUser();
            ConfigurationService.EnvironmentConfig = backEnd.Config;
            var user = new TraderUser(new TraderFirm(7), backEnd.NewUser("ann"));
            // One button item is saved. The layout read back holds a single page of 16 items, so
            // the page is filled out to its size, and FindItem still finds the button among them.
            new TraderLayout(user).AddItems(new Item { Type = ItemType.Button, ItemId = "41" }).Save(user);

            var layout = new TraderLayout(user);
            Assert.Equal(((int)user.Id, 16), (layout.UserPages.UserId, layout.UserPages.Pages.Single().Items.Count));
            Assert.Equal("41", layout.FindItem(item => item.Type == ItemType.Button).ItemId);
            // A user the back end does not hold has no layout.
            Assert.Throws<Exception>(() => new TraderLayout(new TraderUser(new TraderFirm(7), 4242)));
        }

        [Fact]
        public void Buttons_get_an_id_and_are_updated_and_deleted_per_user()
        {
            using var backEnd = new BackEndRun();
            backEnd.AddPortalUser();
            var portal = new PortalApiClient(backEnd.Config);
            var ann = backEnd.NewUser("ann");
            // The button is created without an id. The one read back for ann carries an id, which
            // the update, the lookup by id and the delete then use.
            portal.CreateButton(ann, new userButtonArr { ButtonLabel = "Bob", VcId = 41 });

            var button = portal.GetButtonByUserId(ann).UserButtonArrs.Single();
            button.ButtonLabel = "Bob desk";
            portal.UpdateButton(ann, button);
            Assert.Equal("Bob desk", portal.GetButtonById(button.Id.Value).UserButtonArrs.Single().ButtonLabel);
            // DeleteButton returns the user's remaining buttons, which are none once the only
            // button is gone.
            Assert.Empty(portal.DeleteButton(ann, button.Id.Value).UserButtonArrs);
        }

        [Fact]
        public void A_user_made_from_its_profile_in_a_group_fixture_is_torn_down_with_it_by_dispose()
        {
            using var backEnd = new BackEndRun();
            backEnd.AddPortalUser();
            ConfigurationService.EnvironmentConfig = backEnd.Config;
            // The firm is set up under FirmA, then a group and a user are created under the enum
            // keys 1 and looked up by those keys. The user's profile puts it in that group, so
            // GetGroupUsers returns it.
            TestFixtureService.SetupFirm(TraderFirms.FirmA, new TraderFirm(7)).CreateGroup((TraderGroups)1, new TraderGroupProfile().WithName("Rates desk"))
                .CreateUser((TraderUsers)1, new TraderUserProfile().WithProductType(ProductType.Professional).WithDialToneProductSetTo(DialToneProducts.CloudDialTone).InGroup((TraderGroups)1));
            var user = TestFixtureService.GetUser((TraderUsers)1);
            var group = TestFixtureService.GetGroup((TraderGroups)1);
            Assert.Equal(user.Id, BackEndService.GetGroupUsers(group).Single().Id);
            Assert.Equal(user.Id, new TraderLayout(user).UserPages.UserId);

            // Dispose removes what the fixtures made: the user no longer exists, and the group
            // looked up again comes back with a null Name rather than as null.
            TestFixtureService.Dispose();
            Assert.False(BackEndService.UserExists(user));
            Assert.Null(BackEndService.GetGroup(new TraderFirm(7), group.Id).Name);
        }

        [Fact]
        public void A_deleted_user_is_signed_out_and_found_no_more()
        {
            using var backEnd = new BackEndRun();
            var id = backEnd.AddPortalUser();
            ConfigurationService.EnvironmentConfig = backEnd.Config;
            // Fetching the portal user's pages signs that user in. IsAnyUserLoggedIn is then true
            // because at least one listed id, with 4242 listed beside it, is signed in.
            new PortalApiClient(backEnd.Config).GetPagesForUser(id);
            Assert.True(BackEndService.IsAnyUserLoggedIn(7, new List<long> { 4242, id }));

            var user = new TraderUser(new TraderFirm(7), id);
            // DeleteUser both signs the user out and removes it.
            BackEndService.DeleteUser(user);
            Assert.False(BackEndService.IsAnyUserLoggedIn(7, new List<long> { id }));
            Assert.False(BackEndService.UserExists(user));
        }
    

        [Fact]
        public void A_user_set_is_reserved_when_none_of_its_users_is_signed_in()
        {
            using var backEnd = new BackEndRun();
            var busy = backEnd.AddPortalUser();
            ConfigurationService.EnvironmentConfig = backEnd.Config;
            new PortalApiClient(backEnd.Config).GetPagesForUser(busy);
            var ann = backEnd.NewUser("ann");
            // The user-set file is written to the current directory, where UserSetService reads
            // it. It holds two trader sets under the dev1 key: busy holds the signed-in portal
            // user, and free holds ann with a password.
            File.WriteAllText(Path.Combine(System.Environment.CurrentDirectory, "UserSetCollection.json"), $$"""
                { "dev1": { "trader": [
                  { "Identifier": "busy", "Users": [ { "FirmId": 7, "Id": {{busy}}, "Username": "portal.admin" } ] },
                  { "Identifier": "free", "Users": [ { "FirmId": 7, "Id": {{ann}}, "Username": "ann", "Password": "secret" } ] } ] } }
                """);

            var userSets = new UserSetService(UserSetType.Trader);
            // The pool skips busy because its user is signed in and hands out free. Trader0 is
            // then ann, with the username and password from the file.
            Assert.Equal("free", userSets.UserSetPool.ValidUserSetOnTaskCompletion().Identifier);
            var trader = userSets.GetTraderUser(CredIdentifier.Trader0);
            Assert.Equal((ann, "ann", "secret"), ((int)trader.Id, trader.Username, trader.Password));
        }
    }
}
