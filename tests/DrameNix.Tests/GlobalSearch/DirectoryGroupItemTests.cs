/*
 * Checks when a global-search directory group result can be added, and what adding it does. The
 * builder logs in as firm 7 and gives the group firm 7, so the group counts as the same firm. The
 * connection controller reports the line types that can still be created. Executing the item
 * closes the search and launches the button-creation chain with the group as its target.
 */
using System.Collections.Generic;
using C9Logging.Contracts;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.GlobalSearch;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.EnhancedDirectory;
using DrameNix.Common.Models.Groups;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Prism.Commands;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.GlobalSearch.SearchResults;
using Xunit;
using LoginInfo = DrameNix.Common.Components.Gateway.LoginInfo;

namespace DrameNix.Tests.GlobalSearch
{
    public class DirectoryGroupItemTests
    {
        /// <summary>
        /// The login's firm 7 matches the group's C9FirmId "7"; the possible call types are what
        /// decide whether a line can be created.
        /// </summary>
        private static GlobalSearchDirectoryGroupItem Item(List<string> people, IChainableService chain, IClosable closable, params CallType[] possible) =>
            new GlobalSearchDirectoryGroupItem(
                new LoginInfo { FirmId = 7, UserId = 1, FirstName = "Ann", LastName = "Lee", FirmName = "Own" },
                closable,
                new List<Group> { new Group { GroupId = 3, GroupName = "Desk", FirmId = 7, FirmName = "Own" } },
                new DirectoryGroup { C9Id = "9", GroupName = "Rates Desk", PeopleIds = people, Org = new DirectoryItemOrg { C9FirmId = "7", C9FirmName = "Own" } },
                Fake.Of<IDirectoryService>(),
                chain,
                Fake.Of<IRestCallService>(),
                Fake.Of<INotificationService>(),
                Fake.Of<IConnectionCountController>((name, args) => name == "GetPossibleConnectionTypesForCreation" ? possible : null),
                Fake.Of<ILogService>());

        [Fact]
        public void Adding_a_directory_group_closes_the_search_and_launches_the_chain_with_the_group_as_the_same_firm_target()
        {
            IChainableService chain = null;
            // AddStep returns the same fake so steps can be chained; the variable is declared
            // first so that the lambda can refer to it.
            chain = Fake.Of<IChainableService>((name, args) => name == "AddStep" ? chain : null);
            object closedBy = null;
            // Any call on the closable returns a command that records the parameter it is run
            // with.
            var closable = Fake.Of<IClosable>((name, args) => new DelegateCommand<object>(s => closedBy = s));

            var item = Item(new List<string> { "u1" }, chain, closable, CallType.ShoutDown);
            Assert.True(item.CanExecuteAction);
            item.ExecuteActionCommand.Execute(null);

            // The search was closed with GlobalSearch as the source.
            Assert.Equal(CloseSource.GlobalSearch, closedBy);
            var launched = (ButtonCreationParameter)Fake.CallsOf(chain).Find(c => c.Name == "Launch").Args[0];
            // The target group's id comes from the directory group's C9Id.
            Assert.Equal("9", launched.TargetGroup.GroupId);
            // The initials come from the first letters of the two words of "Rates Desk".
            Assert.Equal("RD", item.Initials);
            // The login firm and the group's org firm are both 7.
            Assert.True(launched.IsSameFirm);
            Assert.Null(launched.TargetUser);
        }

        [Fact]
        public void A_group_without_members_or_without_a_possible_line_cannot_be_added()
        {
            // A group with no people cannot be added, even when a line type is possible.
            Assert.False(Item(new List<string>(), Fake.Of<IChainableService>(), Fake.Of<IClosable>(), CallType.ShoutDown).CanExecuteAction);
            // With no call types possible, a group that has members cannot be added either.
            Assert.False(Item(new List<string> { "u1" }, Fake.Of<IChainableService>(), Fake.Of<IClosable>()).CanExecuteAction);
        }
    }
}
