/*
 * Tests global search results and the button-creation steps behind them. Directory users here
 * belong to firm 8, while the login is firm 7, and each user's group id is "g" plus the user's id.
 * Adding a user result launches a chain built from that user's own preselected groups. A load step
 * handles a target group with an empty address list. Keyboard selection must stay valid after the
 * last recent search is removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.GlobalSearch;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.EnhancedDirectory;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Directory;
using DrameNix.Common.Models.Groups;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Newtonsoft.Json;
using Prism.Commands;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.GlobalSearch.SearchResults;
using Xunit;
using LoginInfo = DrameNix.Common.Components.Gateway.LoginInfo;

namespace DrameNix.Tests.GlobalSearch
{
    public class GlobalSearchTests
    {
        private static DirectoryUser User(string id, string first) => new DirectoryUser
        {
            C9Id = id, FirstName = first, LastName = "Park", GroupIds = new List<string> { "g" + id },
            Org = new DirectoryItemOrg { C9FirmId = "8", C9FirmName = "Other" },
        };

        /// <summary>
        /// The last argument is the list of preselected groups that adding this result sends as the
        /// target user's groups.
        /// </summary>
        private static GlobalSearchDirectoryUserItem UserItem(DirectoryUser user, IChainableService chain, string preselectedGroup) =>
            new GlobalSearchDirectoryUserItem(
                new List<Group> { new Group { GroupId = 3, GroupName = "Desk", FirmId = 7, FirmName = "Own" } },
                user,
                chain,
                Fake.Of<IRestCallService>(),
                Fake.Of<INotificationService>(),
                Fake.Of<IClosable>((name, args) => new DelegateCommand<object>(s => { })),
                Fake.Of<IDirectoryService>(),
                new LoginInfo { FirmId = 7, UserId = 1, FirstName = "Ann", LastName = "Lee", FirmName = "Own" },
                Fake.Of<IConnectionCountController>((name, args) => name == "GetPossibleConnectionTypesForCreation" ? new[] { CallType.ShoutDown } : null),
                Fake.Of<ILogService>(),
                new List<DirectoryButtonCreationGroup> { new DirectoryButtonCreationGroup { GroupId = preselectedGroup, GroupName = "Rates" } });

        [Fact]
        public void Adding_an_earlier_directory_user_result_targets_that_users_own_groups()
        {
            IChainableService chain = null;
            // AddStep returns the same fake, so the chain's calls can be chained and recorded.
            chain = Fake.Of<IChainableService>((name, args) => name == "AddStep" ? chain : null);
            var first = UserItem(User("1", "Bo"), chain, "g1");
            // A second result, made later, must not change what the first one launches.
            UserItem(User("2", "Cy"), chain, "g2");

            first.ExecuteActionCommand.Execute(null);

            var launched = (ButtonCreationParameter)Fake.CallsOf(chain).Find(c => c.Name == "Launch").Args[0];
            // Only the first user's group "g1" is targeted, not the "g2" of the result made after
            // it.
            Assert.Equal(new[] { "g1" }, launched.TargetUser.Groups.Select(g => g.GroupId));
        }

        [Fact]
        public async Task A_target_group_with_an_empty_address_list_loads_without_a_location()
        {
            // The single resource has an empty addresses array, so it gives no location to read.
            var response = JsonConvert.DeserializeObject<DirectoryGetResponse<DirectoryButtonCreationGroupGetDto>>(
                "{\"resources\":[{\"dalmemex/id\":\"g2\",\"name/default\":\"Rates\",\"scim/addresses\":[]}]}");
            var step = new ButtonCreationLoadTargetUserGroupDetailChainable(
                Fake.Of<IRestCallService>((name, args) => name == "GetFromDirectory" ? Task.FromResult(response) : null),
                Fake.Of<INotificationService>());
            // The caller's own user has an empty group list; the target is built from a directory
            // user in firm 8.
            var self = new ButtonCreationUser("1", "Own", "Ann Lee", "AL", string.Empty, new List<ButtonCreationFirmGroup>());
            var target = new ButtonCreationUser("2", "Other", "Cy Park", "CP", string.Empty, User("2", "Cy"));
            // SetParameter must accept these users before the query can start.
            Assert.True(step.SetParameter(new ButtonCreationParameter(self, null, target, null, false)));

            Assert.True(await step.StartQueryAsync(new CancellationTokenSource()));
            // The target's only group is loaded with an empty location, rather than the query
            // failing.
            Assert.Equal(string.Empty, target.Groups.Single().Location);
        }

        [Fact]
        public void Arrowing_down_after_removing_the_last_recent_search_selects_nothing()
        {
            // The settings report exactly one recent search; every other constructor parameter is
            // null.
            var settings = Fake.Of<IApplicationSettingsCacheService>((name, args) => name == "get_RecentSearches" ? new List<string> { "rates" } : null);
            var constructor = typeof(GlobalSearchViewModel).GetConstructors().Single();
            var viewModel = (GlobalSearchViewModel)constructor.Invoke(constructor.GetParameters()
                .Select(p => p.ParameterType == typeof(IApplicationSettingsCacheService) ? settings : null)
                .ToArray());
            // Searching with empty filter text shows the recent searches and selects one of them.
            viewModel.FilterText = string.Empty;
            viewModel.SearchCommand.Execute(null);
            Assert.IsType<GlobalSearchRecentItem>(viewModel.SelectedItem);

            // Removes the only recent search, which leaves nothing that can be selected.
            viewModel.RemoveRecentSearchCommand.Execute("rates");
            // True moves the selection down; with no items left, the selection ends up null.
            viewModel.ChangeSelectionCommand.Execute(true);

            Assert.Null(viewModel.SelectedItem);
        }
    }
}
