/*
 * Base for a connections list backed by a legacy data grid: it delegates scrolling to the grid,
 * collects every row across the whole scroll range as cached snapshots, and reads user names from
 * a panel under the outer page element. Subclasses supply GetItemList for the rows currently
 * visible. The collector calls it once per page and keeps only snapshots not already collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public abstract class
        CommunityConnectionsListPageBase<T, TCache> : CommunityListPageBase, ICommunityConnectionsListPage<T, TCache>
        where T : ICommunityConnectionsListItemPage<TCache> where TCache : ICommunityConnectionsListItemCache
    {
        protected readonly IElement OuterPageElement;

        protected ILegacyDataGridElement DataGridElement { get; }

        internal CommunityConnectionsListPageBase(IWindowElement windowElement, ILegacyDataGridElement element, IElement outerPageElement) : base(windowElement, element)
        {
            // The same element goes to the base as Element and is kept here with its grid type so
            // the scrolling calls are available.
            DataGridElement = element;
            OuterPageElement = outerPageElement;
        }

        public abstract List<T> GetItemList();

        public List<TCache> ScrollAndGetFullCachedItemList()
        {
            var cacheList = new List<TCache>();

            // Starts from the top so the pass below reads every row in order.
            while (!HasScrolledToTop)
            {
                ScrollPageUp();
            }

            int count;
            bool scrolledToBottom;
            // The bottom flag and the count are taken before each page is read, so the page
            // reached last is still read once. The loop ends after a pass that adds nothing new or
            // after a pass that began with the grid already at the bottom.
            do
            {
                scrolledToBottom = HasScrolledToBottom;
                count = cacheList.Count;
                var listItems = GetItemList();

                // A snapshot is skipped when it Equals any already collected, so rows repeated on
                // overlapping pages are kept once.
                cacheList.AddRange(listItems.Select(i => i.Cache()).Where(i => cacheList.All(c => !c.Equals(i))));
                ScrollPageDown();
            } while (count != cacheList.Count && !scrolledToBottom);

            return cacheList;
        }

        internal List<string> GetUserList()
        {
            var conversationElement =
                WaitCreateElementList<ITextElement>(
                    Locate.ByAutomationId("ConnectionUserItemScr", ReferenceType.Relative, OuterPageElement),
                    Locate.ByAutomationId("ConnectionUserWrapTb", ReferenceType.Relative));

            var rawElements = new List<string>();
            foreach (var item in conversationElement.GetItems())
            {
                var userNameElements = WaitCreateElementList<ITextElement>(Locate.ByElement(item),
                    Locate.ByClassName("TextBlock"));
                // Joins the non-blank TextBlock texts of one entry with single spaces: "Ann", " "
                // and "Lee" give "Ann Lee"; an entry with no such text is left out.
                var user = string.Join(" ",
                    userNameElements.GetItems().Where(e => !String.IsNullOrWhiteSpace(e.Text))
                        .Select(e => e.Text).ToArray());
                if (!String.IsNullOrWhiteSpace(user))
                    rawElements.Add(user);
            }

            return rawElements;
        }

        public List<ICommunityConnectionsListItemPage> GetCommonItemList()
        {
            return GetItemList().Select(i => (ICommunityConnectionsListItemPage) i).ToList();
        }

        public void ScrollUp()
        {
            DataGridElement.ScrollUp();
        }

        public void ScrollPageUp()
        {
            DataGridElement.ScrollPageUp();
        }

        public void ScrollDown()
        {
            DataGridElement.ScrollDown();
        }

        public void ScrollPageDown()
        {
            DataGridElement.ScrollPageDown();
        }

        public bool HasScrolledToTop => DataGridElement.HasScrolledToTop;

        public bool HasScrolledToBottom => DataGridElement.HasScrolledToBottom;
    }
}
