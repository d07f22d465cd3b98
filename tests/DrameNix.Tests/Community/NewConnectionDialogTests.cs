using System.Collections.ObjectModel;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts.Pagination;
using DrameNix.Tests.Components;
using QuabeVia.Components.Community.ConnectionInvite;
using Xunit;

namespace DrameNix.Tests.Community
{
    /// <summary>The invitation dialog built by its constructor over fakes of the services it takes.</summary>
    public class NewConnectionDialogTests
    {
        // Inviting one of the user's two groups while no more shout-downs may be added gives a
        // ring-down from the user's other group, which Done then reads.
        [Fact]
        public void A_ring_down_to_an_own_group_is_sent_from_the_other_own_group()
        {
            var counts = Fake.Of<IConnectionCountController>((name, _) => name == "GetStatus" ? ResultStatus.ShoutDownLimitExceeded : null);
            var pages = Fake.Of<IPaginationService>((name, _) => name == "GetSelectablePages" ? new IConnectionPage[0] : null);
            var dialog = Fake.Build<NewConnectionViewModel>(counts, pages);
            var desk = new Group { FirmId = 7, GroupId = 1, GroupName = "Desk" };
            var sales = new Group { FirmId = 7, GroupId = 2, GroupName = "Sales" };

            dialog.Initialize(new UserInfo { LoginInfo = new LoginInfo { FirmId = 7 } }, new ObservableCollection<Group> { desk, sales }, sales, null);

            Assert.Equal(ConnectionCreationMode.RingDownOnly, dialog.ConnectionCreationMode);
            Assert.Same(desk, dialog.MySelectedGroup);
        }
    }
}
