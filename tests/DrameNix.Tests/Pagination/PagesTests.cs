/*
 * Checks the pagination page model: how a blank page and a blank favourites page fill and empty as
 * one button is added and deleted, how a full page refuses a button and swaps two, and how pages
 * get their names. Every dependency is a DispatchProxy whose calls all return default values, so
 * the buttons and the edit service carry no behaviour of their own.
 */
using System;
using System.Linq;
using System.Reflection;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Pagination;
using Xunit;

namespace DrameNix.Tests.Pagination
{
    public class PagesTests
    {
        /// <summary>Answers every call with the default value: a button that is neither blank nor float.</summary>
        public class Default : DispatchProxy
        {
            /// <summary>
            /// Value-typed returns get a zeroed instance, so bool getters such as IsBlank and
            /// IsFloat read false; void, reference and interface returns get null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }

        /// <summary>
        /// One edit service shared by all tests; every call on it returns a default, so page
        /// operations run only their own logic.
        /// </summary>
        private static readonly IPaginationLayoutEditService Edit = DispatchProxy.Create<IPaginationLayoutEditService, Default>();

        private static IPaginationItem Button() => DispatchProxy.Create<IPaginationItem, Default>();

        [Fact]
        public void A_button_fills_the_first_blank_slot_and_deleting_it_leaves_a_blank_page_or_a_float_slot_on_the_favourites()
        {
            // Both pages are created with the count 3 and start blank, so the button has room on
            // each.
            var page = Page.CreateBlankPage(3, Edit);
            var favorites = FavoritePage.CreateBlankFavoritePage(3, Edit);
            var button = Button();

            page.AddItem(button);
            favorites.InsertNewItem(1, button);
            Assert.Same(button, page.Items[0]);
            Assert.True(page.HasSpace);
            Assert.False(page.IsBlank);

            // After deletion the plain page goes back to all BlankPaginationItem slots, while the
            // favourites slot becomes one that is both float and blank.
            page.DeleteItem(button);
            favorites.DeleteItem(button);
            Assert.True(page.IsBlank);
            Assert.All(page.Items, i => Assert.IsType<BlankPaginationItem>(i));
            Assert.All(favorites.Items, i => Assert.True(i.IsFloat && i.IsBlank));
        }

        [Fact]
        public void A_full_page_takes_no_button_and_swapping_exchanges_the_two_slots()
        {
            // Built with the constructor rather than CreateBlankPage, so the two items added
            // directly are its only slots and HasSpace is false.
            var page = new Page(Edit);
            var one = Button();
            var two = Button();
            page.Items.Add(one);
            page.Items.Add(two);

            Assert.False(page.HasSpace);
            Assert.Throws<InvalidOperationException>(() => page.AddItem(Button()));
            page.Swap(one, two);
            Assert.Equal(new[] { two, one }, page.Items.ToArray());
        }

        [Fact]
        public void A_page_is_named_by_its_number_and_name_and_the_favourites_keep_their_own_name()
        {
            // Without a name the display name is "Page " plus the number; once named it becomes
            // the number, a space and the name, e.g. "3 Sales".
            var page = new Page(Edit) { Number = 3 };
            Assert.Equal("Page 3", page.DisplayName);
            page.Name = "Sales";
            Assert.Equal("3 Sales", page.DisplayName);

            // ToPage on a favourite EditPage yields a FavoritePage that drops the stored name
            // "Mine" and takes FAVORITES and number -1 instead.
            var favorites = new EditPage { Name = "Mine", IsFavorite = true, Items = new EditPaginationItem[0] }.ToPage(Edit, null);
            Assert.IsType<FavoritePage>(favorites);
            Assert.Equal("FAVORITES", favorites.Name);
            Assert.Equal(-1, favorites.Number);
            Assert.True(favorites.IsFavorite);
        }
    }
}
