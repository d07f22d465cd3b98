/*
 * Tests the button position dialog for placing an extension's appearances on a layout page, and
 * the free-space counts of pages. PageWithBlanks builds a blank page of
 * PaginationService.SpacesPerPage slots and fills every slot from the given index on with a fake
 * item, leaving the first slots empty. The first test answers page fit through the mutable fits
 * flag, so one view model shows both warnings before Submit runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using DrameNix.Tests.Components;
using QuabeVia.Components.Pagination;
using QuabeVia.Components.RequestInvitation;
using Xunit;
using Page = QuabeVia.Components.Pagination.Page;

namespace DrameNix.Tests.Pagination
{
    public class ButtonPositionTests
    {
        private static IPage PageWithBlanks(int blanks)
        {
            var edit = Fake.Of<IPaginationLayoutEditService>();
            var page = Page.CreateBlankPage(PaginationService.SpacesPerPage, edit);
            for (var i = blanks; i < page.Items.Count; i++)
                page.Items[i] = new PaginationItem(Fake.Of<IDialPadItem>(), edit);
            return page;
        }

        [Fact]
        public void An_extension_longer_than_the_chosen_page_is_added_with_a_warning_saved_and_then_subscribed()
        {
            // LogService.Instance is static and shared between tests, so it is set only when
            // nothing has set it yet.
            if (LogService.Instance == null)
                typeof(LogService).GetProperty(nameof(LogService.Instance)).SetValue(null, Fake.Of<ILogService>());
            var page = PageWithBlanks(16);
            // The fake reads this flag on every CanFitAppearancesInLayout call, so changing it
            // changes the answer of later checks.
            var fits = true;
            var pagination = Fake.Of<IPaginationService>((name, args) => name switch
            {
                "GetSelectablePages" => new IConnectionPage[] { new ConnectionPage(page) },
                "CanFitAppearancesInLayout" => fits,
                "get_Pages" => new[] { page },
                "SaveAsync" => Task.FromResult(true),
                _ => null
            });
            var extension = Fake.Of<ICdtExtensionViewModel>((name, args) =>
                name == "get_Appearances" ? Enumerable.Range(0, 20).Select(_ => Fake.Of<ICdtExtensionAppearanceModel>()).ToList() : null);
            var viewModel = new ButtonPositionViewModel(pagination);

            viewModel.Setup(extension);
            viewModel.SelectedPage = viewModel.Pages.Single();

            Assert.True(viewModel.SubmitCommand.CanExecute(null));
            Assert.Equal("Appearances exceeding the page capacity will be added to a new page", viewModel.WarningMessage);
            // With no room anywhere in the layout, Submit is disabled and the message changes.
            fits = false;
            Assert.False(viewModel.SubmitCommand.CanExecute(null));
            Assert.Equal("There is not enough space on your layout to provision all the extensions.", viewModel.WarningMessage);

            // The recorded calls show the layout adding before saving and the extension marked
            // provisioned before it subscribes, after which the view model drops the extension.
            viewModel.SubmitCommand.Execute(null);

            Assert.Equal(new[] { "AddExtensionToLayout", "SaveAsync" }, Fake.CallsOf(pagination).Select(c => c.Name).Where(n => n is "AddExtensionToLayout" or "SaveAsync"));
            Assert.Equal(new[] { "UpdateProvisionedStatus", "Subscribe" }, Fake.CallsOf(extension).Select(c => c.Name).Where(n => n != "get_Appearances"));
            Assert.Null(viewModel.Extension);
        }

        [Fact]
        public void A_page_counts_its_blank_slots_and_the_favourites_hold_two_floats_back()
        {
            Assert.Equal(5, PageWithBlanks(5).AvailableSpace);
            var favourites = FavoritePage.CreateBlankFavoritePage(PaginationService.FavoritePageSpaces, Fake.Of<IPaginationLayoutEditService>());
            // A blank favourites page reports two fewer available slots than it has.
            Assert.Equal(PaginationService.FavoritePageSpaces - 2, favourites.AvailableSpace);
        }
    }
}
