/*
 * Drives PaginationService through adding a button to the favourites and saving a layout,
 * capturing the UserPages passed to the protobuf service. Service builds the service with nulls
 * for every collaborator these paths leave alone and seeds it with a blank favourites page and one
 * float item. Item builds a dial-pad item whose reference number, call type and pending flag are
 * its only answered properties. Each test then reads back the captured layout and the calls
 * recorded on the notification and cloud hub proxies.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrameNix.Contracts.Pagination;
using DrariRia.Dto;
using Page = QuabeVia.Components.Pagination.Page;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Prism.Ioc;
using QuabeVia.Components.Pagination;
using QuabeVia.Components.RequestInvitation;
using Xunit;

namespace DrameNix.Tests.Pagination
{
    public class PaginationServiceTests
    {
        /// <summary>
        /// Answers only these three getters by member name; every other member returns null.
        /// </summary>
        private static IDialPadItem Item(string id, CallType callType, bool pending = false) =>
            Fake.Of<IDialPadItem>((name, args) => name == "get_C9RefNum" ? id : name == "get_CallType" ? callType : name == "get_IsPending" ? pending : null);

        private static PaginationService Service(IPaginationLayoutEditService edit, INotificationService notifications, IProtobufService protobuf, ICloudHubService cloudHub)
        {
            // Every call on the container is answered by its first argument read as a Type: the
            // button connection manager type gets that interface, any other type gets a connection
            // count controller.
            var container = Fake.Of<IContainerProvider>((name, args) => (System.Type)args[0] == typeof(IButtonConnectionManager)
                ? Fake.Of<IButtonConnectionManager>() : Fake.Of<IConnectionCountController>());
            // Arguments are positional; only the log, notifications, protobuf, cloud hub, edit
            // service, float manager and container are supplied.
            return new PaginationService(Fake.Of<ILogService>(), null, null, null, null, null, null, null, notifications, null,
                protobuf, null, cloudHub, null, null, edit, Fake.Of<IPaginationFloatManager>(), null, null, container, null)
            {
                FavoritePage = FavoritePage.CreateBlankFavoritePage(PaginationService.FavoritePageSpaces, edit),
                Items = new ObservableCollection<IPaginationItem> { new FloatPaginationItem(edit) }
            };
        }

        /// <summary>
        /// Every call hands its second argument, the UserPages being saved, to save and answers a
        /// completed task with status 200 and one version-2 UserPages.
        /// </summary>
        private static IProtobufService Saving(System.Action<UserPages> save) => Fake.Of<IProtobufService>((name, args) =>
        {
            save((UserPages)args[1]);
            return Task.FromResult(new StatusResponse<UserPages> { Status = 200, Data = new[] { new UserPages { Version = 2 } } });
        });

        [Fact]
        public async Task A_button_added_to_the_favourites_takes_a_float_slot_and_the_layout_is_saved_with_it()
        {
            var edit = Fake.Of<IPaginationLayoutEditService>();
            var notifications = Fake.Of<INotificationService>();
            var cloudHub = Fake.Of<ICloudHubService>();
            UserPages saved = null;
            var service = Service(edit, notifications, Saving(p => saved = p), cloudHub);
            var button = Item("R1", CallType.ShoutDown);

            await service.AddItem(button, service.FavoritePage);

            // The button fills the first favourites slot, and that same slot object follows the
            // seeded float item in the service's Items.
            Assert.Same(button, service.FavoritePage.Items[0].Item);
            Assert.Same(service.FavoritePage.Items[0], service.Items[1]);
            // The notification text is compared exactly, so rewording the message fails this test.
            Assert.Contains(Fake.CallsOf(notifications), c => (string)c.Args[0] == "Button added on Favorite Page.");
            // The saved layout records the button by its reference number with type Button and
            // keeps the next favourites slot as Blank.
            var slot = saved.FavoritesPage.Items[0];
            Assert.Equal(("R1", ItemType.Button), (slot.ItemId, slot.Type));
            Assert.Equal(ItemType.Blank, saved.FavoritesPage.Items[1].Type);
            // The cloud hub receives the same button object, not a copy.
            Assert.Contains(Fake.CallsOf(cloudHub), c => c.Name == "AddButton" && c.Args[0] == button);
        }

        [Fact]
        public async Task The_layout_saves_each_item_under_its_kind_and_a_pending_item_as_pending()
        {
            var edit = Fake.Of<IPaginationLayoutEditService>();
            UserPages saved = null;
            var service = Service(edit, Fake.Of<INotificationService>(), Saving(p => saved = p), Fake.Of<ICloudHubService>());
            var page = new Page(edit) { Name = "Mixed" };
            // One item per call type, with only the RingDown item pending.
            foreach (var item in new[] { Item("G1", CallType.GroupBroadcast), Item("P1", CallType.RingDown, pending: true), Item("B1", CallType.AudioBroadcast),
                         Item("S1", CallType.Pbx), Item("H1", CallType.HootIntercom), Item("N1", CallType.None) })
                page.Items.Add(new PaginationItem(item, edit));

            // SaveAsync reports true here, given the 200 status from Saving.
            Assert.True(await service.SaveAsync(new IPage[] { page }));

            // Traced mapping: GroupBroadcast gives Button, the pending RingDown gives
            // PendingButton, AudioBroadcast gives BroadcastTo, Pbx gives SpeedDial, HootIntercom
            // gives C2C and None gives Blank, in item order.
            Assert.Equal(new[] { ItemType.Button, ItemType.PendingButton, ItemType.BroadcastTo, ItemType.SpeedDial, ItemType.C2C, ItemType.Blank },
                saved.Pages.Single().Items.Select(i => i.Type));
            Assert.Equal("Mixed", saved.Pages[0].Name);
        }
    }
}
