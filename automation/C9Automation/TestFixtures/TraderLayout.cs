/*
 * Holds one trader's page layout: pages of up to 16 button slots, each slot an Item with a type
 * and an id. A layout is loaded from the back end, or built from empty or given pages, then
 * changed in memory through chained calls. Adding fills Blank slots first and then adds slots or
 * pages as needed. Removing sets slots back to Blank, so the remaining items keep their positions.
 * Nothing reaches the back end until Save, which pads every page to 16 slots and replaces
 * UserPages with the layout the back end returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.BackEnd;
using DrariRia.Dto;
using DrameNix.Common.Extensions;
using Item = DrariRia.Dto.Item;

namespace C9Automation.TestFixtures
{
    public class TraderLayout
    {
        /// <summary>
        /// Slot count of a full page: it is the padding target in FillInPage and the point where
        /// the add methods move on to the next page.
        /// </summary>
        private const int PageSize = 16;
        /// <summary>
        /// Fewest pages a layout keeps after RemoveEmptyPages, and the page count BlankUserPages
        /// starts with.
        /// </summary>
        private const int DefaultPageNumber = 2;

        public UserPages UserPages { get; private set; } = new UserPages();

        public TraderLayout()
        {
        }

        public TraderLayout(UserPages userPages, int pageSize = PageSize)
            : this()
        {
            UserPages = userPages;
        }

        /// <summary>
        /// Loads the user's current layout from the back end; a UserId of 0 in the reply means it
        /// could not be loaded, so construction fails.
        /// </summary>
        public TraderLayout(TraderUser user, int pageSize = PageSize)
            : this()
        {
            UserPages = BackEndService.GetUserPages(user);

            if (UserPages.UserId == 0)
                throw new Exception("Could not get the users's layout");
        }

        /// <summary>
        /// Stamps the user's id, pads each page to PageSize Blank slots, and sends the layout. The
        /// returned layout replaces the local one, so later edits build on what the back end holds.
        /// </summary>
        public TraderLayout Save(TraderUser user)
        {
            UserPages.UserId = (int) user.Id;

            UserPages = BackEndService.UpdateUserPages(user, FillInUserPages(UserPages));

            return this;
        }

        /// <summary>
        /// Looks the user up again from the stored UserId, so the layout must already carry one
        /// from loading or from an earlier Save(user).
        /// </summary>
        public TraderLayout Save()
        {
            return Save(TestFixtureService.GetUser(UserPages.UserId));
        }
        /// <summary>
        /// One-based position of the page in the layout: the first page gives 1, and a page not in
        /// the layout gives 0.
        /// </summary>
        public int PageNumber(Page page)
        {
            return UserPages.Pages.IndexOf(page) + 1;
        }

        public string PageLabel(Page page)
        {
            if (!string.IsNullOrEmpty(page.Name))
                return page.Name;

            return $"Page {PageNumber(page)}";
        }

        #region Pages

        /// <summary>
        /// Pages are added at the end until the requested one exists; for example, page 5 on a
        /// three-page layout adds pages 4 and 5 and returns page 5. Any number below 1 adds exactly
        /// one page and returns it.
        /// </summary>
        public Page GetOrAddPage(int pageNumber = -1)
        {
            if (pageNumber < 1)
                pageNumber = UserPages.Pages.Count + 1;

            for (int i = UserPages.Pages.Count; i < pageNumber; i++)
            {
                AddPages(BlankPage());
            }

            return UserPages.Pages[pageNumber - 1];
        }

        /// <summary>
        /// Returns the first page whose Name matches exactly; otherwise GetNewPage names a page
        /// with the label.
        /// </summary>
        public Page GetOrAddPage(string pageLabel)
        {
            return UserPages.Pages.Any(page => page.Name == pageLabel)
                ? UserPages.Pages.First(page => page.Name == pageLabel)
                : GetNewPage(pageLabel);
        }

        /// <summary>
        /// Reuses the last page and renames it unless it holds a non-Blank item and its Name is not
        /// empty; only then is a fresh page added. An empty layout gets a first page before the
        /// check.
        /// </summary>
        public Page GetNewPage(string pageLabel)
        {
            if (UserPages.Pages.Count == 0)
                UserPages.Pages.Add(BlankPage());
            var lastPage = UserPages.Pages.Last();
            if (lastPage.Items.Any(item => item.Type != ItemType.Blank) && lastPage.Name != string.Empty)
            {
                lastPage = BlankPage();
                UserPages.Pages.Add(lastPage);
            }
            lastPage.Name = pageLabel;
            return lastPage;
        }

        public TraderLayout AddPages(params Page[] pages)
        {
            UserPages.Pages.AddRange(pages);

            return this;
        }

        /// <summary>
        /// Page numbers are one-based, so 0 or less and numbers past the page count are rejected
        /// before removal.
        /// </summary>
        public TraderLayout DeletePage(int pageNumber)
        {
            if (pageNumber <= 0)
                throw new System.ArgumentOutOfRangeException("pageNumber");
            if (pageNumber > UserPages.Pages.Count)
                throw new Exception(string.Format("The layout only has {0} pages, cannot delete page {1}",
                    UserPages.Pages.Count, pageNumber));

            UserPages.Pages.RemoveAt(pageNumber - 1);

            return this;
        }

        public TraderLayout InsertPagesAtPageNumber(int pageNumber, params Page[] pages)
        {
            InsertPagesAt(pageNumber, pages);

            return this;
        }

        /// <summary>
        /// The page after afterPage has the one-based number IndexOf + 2: a page at index 1 gives
        /// page number 3, so the new pages start right after it.
        /// </summary>
        public TraderLayout InsertPagesAfterPage(Page afterPage, params Page[] pages)
        {
            if (!UserPages.Pages.Contains(afterPage))
                throw new Exception("Page does not exist in the layout");
            InsertPagesAt(UserPages.Pages.IndexOf(afterPage) + 2, pages);

            return this;
        }

        public TraderLayout RemoveEmptyPages()
        {
            // A page counts as empty when it has no items or only items of type Blank; named empty
            // pages are removed too.
            UserPages.Pages.RemoveAll(
                page => page.Items.Count == 0 || page.Items.All(item => item.Type == ItemType.Blank));

            // Keeps at least DefaultPageNumber pages, even when every page was empty and removed.
            while (UserPages.Pages.Count < DefaultPageNumber)
            {
                AddPages(BlankPage());
            }

            return this;
        }
        #endregion Pages

        #region Items

        /// <summary>
        /// Always starts from the first page. A page with no Blank slot but fewer than PageSize
        /// items gets a new slot added. A page already at PageSize moves the search on, adding a
        /// blank page at the end when none is left. Each source item's Type and ItemId are copied
        /// into the slot rather than the item itself being stored.
        /// </summary>
        public TraderLayout AddItems(params Item[] items)
        {
            // Despite its name, this is a zero-based index into Pages.
            int pageNumber = 0;

            if (UserPages.Pages.Count == 0)
                UserPages.Pages.Add(BlankPage());

            foreach (var item in items)
            {
                var pageItem =
                    UserPages.Pages[pageNumber].Items.FirstOrDefault(candidate => candidate.Type == ItemType.Blank);

                if (pageItem == null)
                {
                    while (pageItem == null && UserPages.Pages[pageNumber].Items.Count >= PageSize)
                    {
                        pageNumber++;
                        if (pageNumber >= UserPages.Pages.Count)
                            InsertPagesAtPageNumber(pageNumber + 1, BlankPage());
                        pageItem = UserPages.Pages[pageNumber].Items
                            .FirstOrDefault(candidate => candidate.Type == ItemType.Blank);
                    }
                    if (pageItem == null)
                    {
                        pageItem = new Item();
                        UserPages.Pages[pageNumber].Items.Add(pageItem);
                    }
                }
                pageItem.Type = item.Type;
                pageItem.ItemId = item.ItemId;
            }

            return this;
        }

        public TraderLayout AddItemsToPage(Page page, params Item[] items)
        {
            // The free-slot count counts only non-Blank items, so a page already over PageSize is
            // rejected first.
            if (page.Items.Count > PageSize)
                throw new Exception(
                    string.Format("The page has more items ({0}) than the maximum page size ({1}).",
                        page.Items.Count, PageSize));
            // Slots not yet present count as free: a page with 10 items, 3 of them non-Blank, has
            // 16 - 3 = 13 free slots.
            int emptyButtons = PageSize -
                               page.Items.Count(item => item.Type != ItemType.Blank);
            if (emptyButtons < items.Length)
                throw new Exception(
                    string.Format("There are not enough empty buttons on the page: needed {0}, actual {1}",
                        items.Length, emptyButtons));
            int index = 0;

            // Makes sure slot 0 exists so the scan below can index it.
            if (page.Items.Count <= index)
                page.Items.Add(EmptyItem());

            // index is not reset between items: each search resumes at the slot just filled, which
            // is no longer Blank, so the next item goes to the next free slot. Missing slots are
            // appended as Blank.
            foreach (var item in items)
            {
                while (page.Items[index].Type != ItemType.Blank)
                {
                    index++;
                    if (page.Items.Count <= index)
                        page.Items.Add(EmptyItem());
                }


                page.Items[index].Type = item.Type;
                page.Items[index].ItemId = item.ItemId;
            }

            return this;
        }

        /// <summary>
        /// pageNumber is one-based. Pages are appended until the start page exists, and filling
        /// spills over to later pages. For example, starting on a page whose 16 slots are all taken
        /// puts the first item in slot 0 of the next page.
        /// </summary>
        public TraderLayout AddItemsStartingFromPage(int pageNumber, params Item[] items)
        {
            int pageIndex = pageNumber - 1;

            while (pageIndex >= UserPages.Pages.Count)
                AddPages(BlankPage());

            int itemIndex = 0;

            if (UserPages.Pages[pageIndex].Items.Count <= itemIndex)
                UserPages.Pages[pageIndex].Items.Add(EmptyItem());

            foreach (var item in items)
            {
                while (UserPages.Pages[pageIndex].Items[itemIndex].Type != ItemType.Blank)
                {
                    itemIndex++;
                    // After the last of PageSize slots, the scan wraps to slot 0 of the next page
                    // and appends a page if the layout has none left.
                    if (itemIndex >= PageSize)
                    {
                        itemIndex = 0;
                        pageIndex++;
                        if (pageIndex >= UserPages.Pages.Count)
                            AddPages(BlankPage());
                    }
                    if (UserPages.Pages[pageIndex].Items.Count <= itemIndex)
                        UserPages.Pages[pageIndex].Items.Add(EmptyItem());
                }

                UserPages.Pages[pageIndex].Items[itemIndex].Type = item.Type;
                UserPages.Pages[pageIndex].Items[itemIndex].ItemId = item.ItemId;
            }

            return this;
        }

        public TraderLayout AddItemsStartingFromPage(Page page, params Item[] items)
        {
            return AddItemsStartingFromPage(PageNumber(page), items);
        }

        public TraderLayout AddItemsStartingFromPage(string pageLabel, params Item[] items)
        {
            return AddItemsStartingFromPage(FindPage(pageLabel), items);
        }

        /// <summary>
        /// Each item must be on the page as found by List.Contains, or GetIndexOfItemOnPage throws.
        /// Its slot is blanked rather than removed, so later slots keep their indices.
        /// </summary>
        public TraderLayout RemoveItemsFromPage(int pageNumber, params Item[] items)
        {
            if (pageNumber <= 0 || pageNumber > UserPages.Pages.Count)
                throw new System.ArgumentOutOfRangeException("pageNumber");

            foreach (var item in items)
            {
                var indexOfItem = GetIndexOfItemOnPage(item, UserPages.Pages[pageNumber - 1]);
                UserPages.Pages[pageNumber - 1].Items[indexOfItem.IndexOfItemInPage].ItemId = string.Empty;
                UserPages.Pages[pageNumber - 1].Items[indexOfItem.IndexOfItemInPage].Type = ItemType.Blank;
            }


            return this;
        }

        public TraderLayout RemoveItemsFromPage(Page page, params Item[] items)
        {
            return RemoveItemsFromPage(PageNumber(page), items);
        }

        /// <summary>
        /// Each item's page is found by ItemId. Items whose id is on no page are skipped without an
        /// error.
        /// </summary>
        public TraderLayout RemoveItems(params Item[] items)
        {
            foreach (var item in items)
            {
                var page = FindItemPage(itm => itm.ItemId == item.ItemId);
                if (page != null)
                    RemoveItemsFromPage(page, item);
            }

            return this;
        }
        /// <summary>
        /// Blanks every matching slot on every page in place, not only the first match.
        /// </summary>
        public TraderLayout RemoveItems(Func<Item, bool> predicate)
        {
            foreach (var page in UserPages.Pages)
            {
                foreach (var item in page.Items)
                {
                    if (predicate(item))
                    {
                        item.Type = ItemType.Blank;
                        item.ItemId = string.Empty;
                    }
                }
            }

            return this;
        }

        public bool ContainsPage(Func<Page, bool> predicate)
        {
            return UserPages.Pages.Any(predicate);
        }

        public bool ContainsItem(Func<Item, bool> predicate)
        {
            return UserPages.Pages.Any(page => page.Items.Any(predicate));
        }

        public Page FindItemPage(Func<Item, bool> predicate)
        {
            return UserPages.Pages.FirstOrDefault(page => page.Items.Any(predicate));
        }

        public Item FindItem(Func<Item, bool> predicate)
        {
            foreach (var page in UserPages.Pages)
            {
                var item = page.Items.FirstOrDefault(predicate);
                if (item != null)
                    return item;
            }

            throw new Exception("Item not found");
        }

        /// <summary>
        /// Type and ItemId are copied first because RemoveItemsFromPage blanks the original slot in
        /// place. The copy then takes the first free slot on toPage. Moving to the page the item is
        /// already on changes nothing.
        /// </summary>
        public TraderLayout MoveItem(Func<Item, bool> predicate, Page toPage)
        {
            var originalItem = FindItem(predicate);
            var item = new Item
            {
                Type = originalItem.Type,
                ItemId = originalItem.ItemId
            };

            var fromPage = FindItemPage(predicate);
            if (fromPage == null)
                throw new Exception("Item not found");
            if (!fromPage.Equals(toPage))
                return RemoveItemsFromPage(fromPage, originalItem).AddItemsToPage(toPage, item);

            return this;
        }

        /// <summary>
        /// A page label takes precedence over a page number. With neither set, a new page is added
        /// at the end.
        /// </summary>
        internal Page GetStartPage<T, TP>(TestFixtureProfileOnPage<T, TP> profile)
            where T : ITestFixture where TP : TestFixtureProfileOnPage<T, TP>, new()
        {
            if (profile.PageLabel != null)
                return GetOrAddPage(profile.PageLabel);

            return GetOrAddPage(profile.PageNumber ?? UserPages.Pages.Count + 1);
        }

        #endregion

        #region Internal

        class IndexOfItem
        {
            public int IndexOfPage { get; set; }
            public int IndexOfItemInPage { get; set; }
        }

        /// <summary>
        /// A pageNumber past the page count appends. Otherwise the one-based number becomes an
        /// index clamped to 0 through Count - 1, and the pages are inserted back to front at that
        /// index so they keep the given order.
        /// </summary>
        private void InsertPagesAt(int pageNumber, params Page[] pages)
        {
            if (pageNumber > UserPages.Pages.Count)
            {
                UserPages.Pages.AddRange(pages);
                return;
            }

            var index = Math.Min(UserPages.Pages.Count - 1, Math.Max(0, pageNumber - 1));

            for (var i = pages.Length - 1; i >= 0; i--)
                UserPages.Pages.Insert(index, pages[i]);
        }

        /// <summary>
        /// Replaces the first Blank slot with the item itself, or appends it while the page has
        /// fewer than PageSize slots; false means the page is full.
        /// </summary>
        private bool TryAddItem(Page page, Item item)
        {
            for (var i = 0; i < page.Items.Count; i++)
            {
                if (page.Items[i].Type == ItemType.Blank)
                {
                    page.Items[i] = item;
                    return true;
                }
            }

            if (page.Items.Count < PageSize)
            {
                page.Items.Add(item);
                return true;
            }

            return false;
        }

        private Page FindPage(string pageLabel)
        {
            var pageResult = UserPages.Pages.FirstOrDefault(page => page.Name == pageLabel);
            if (pageResult == null)
                throw new Exception("Page with label " + pageLabel + " does not exist in the layout");
            return pageResult;
        }

        private int GetIndexOfPage(Page page)
        {
            return UserPages.Pages.IndexOf(page);
        }

        /// <summary>
        /// Returns the page's and the item's indices, and throws when List.Contains does not find
        /// the item on the page.
        /// </summary>
        private IndexOfItem GetIndexOfItemOnPage(Item item, Page page)
        {
            if (page.Items.Contains(item))
            {
                return new IndexOfItem
                {
                    IndexOfPage = UserPages.Pages.IndexOf(page),
                    IndexOfItemInPage = page.Items.IndexOf(item)
                };
            }

            throw new Exception("Could not locate the item on the page");
        }

        /// <summary>
        /// Same as GetIndexOfItemOnPage, but searches every page in order and returns the first one
        /// holding the item.
        /// </summary>
        private IndexOfItem GetIndexOfItem(Item item)
        {
            foreach (var page in UserPages.Pages)
            {
                if (page.Items.Contains(item))
                {
                    return new IndexOfItem
                    {
                        IndexOfPage = UserPages.Pages.IndexOf(page),
                        IndexOfItemInPage = page.Items.IndexOf(item)
                    };
                }
            }

            throw new Exception("Could not locate the item in the layout");
        }

        private static UserPages BlankUserPages()
        {
            var result = new UserPages();
            for (int i = 0; i < DefaultPageNumber; i++)
            {
                result.Pages.Add(BlankPage());
            }

            return result;
        }

        private static Page BlankPage()
        {
            return new Page();
        }

        /// <summary>
        /// The Blank type with an empty id is the form every removal method also leaves behind in a
        /// slot.
        /// </summary>
        private static Item EmptyItem()
        {
            return new Item {ItemId = string.Empty, Type = ItemType.Blank};
        }

        /// <summary>
        /// Pads with Blank items up to PageSize. A page already at or over that size is left as it
        /// is.
        /// </summary>
        private static Page FillInPage(Page page)
        {
            while (page.Items.Count < PageSize)
            {
                page.Items.Add(EmptyItem());
            }
            return page;
        }

        private static UserPages FillInUserPages(UserPages userPages)
        {
            foreach (var page in userPages.Pages)
            {
                FillInPage(page);
            }
            return userPages;
        }
        #endregion
    }
}
