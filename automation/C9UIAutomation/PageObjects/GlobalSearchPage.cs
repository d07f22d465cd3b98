/*
 * Automates the global search dialog: typing a query, waiting for the search to finish, and
 * wrapping each result list item in a page object chosen by its reported result type. Search sets
 * the text, then waits for the list's ItemStatus to read true and then false, so results read
 * afterwards come from a settled list. The result getters all build on Search and
 * GetSearchResultPageList. Those that pick a single result skip header and banner rows. Close
 * sends Escape through the window's input mode instead of clicking a button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using Win32Input;

namespace C9UIAutomation.PageObjects
{
    public class GlobalSearchPage : GlobalSearchPageBase, IGlobalSearchPage
    {
        public GlobalSearchPage(IWindowElement windowElement) : base(windowElement) { }

        /// <summary>
        /// The list element reports the search state in ItemStatus as a boolean string, and
        /// bool.Parse throws if it holds anything other than true or false.
        /// </summary>
        private bool IsSearchOngoing()
        {
            return bool.Parse(GetSearchResultListElement().ItemStatus);
        }

        public bool IsAnySelected => GetSearchResultList().GetSelectedElements<IElement>().Any();

        public IGlobalSearchPage Search(string text)
        {
            GetSearchTextBox().SetValue(text);
            // Both return values are ignored. If the search finishes before the status is ever
            // seen as true, this first wait runs out its full 750 value and the second wait
            // returns at once.
            Utils.IsTrueBeforeTimeOut(IsSearchOngoing, 750, 100);
            Utils.IsFalseBeforeTimeOut(IsSearchOngoing, 2000, 100);
            return this;
        }

        public List<IGlobalSearchResultPage> GetSearchResultPageList()
        {
            return GetSearchResultList()
                .GetItems()
                .Select(GetGlobalSearchResultPage)
                .ToList();
        }

        public List<IGlobalSearchResultPage> GetSearchResultPages(string text)
        {
            return Search(text).GetSearchResultPageList();
        }

        public IGlobalSearchResultPage GetFirstSearchResultPage(string text)
        {
            var @object = GetSearchResultPages(text).FirstOrDefault(page => !page.IsHeader && !page.IsBanner);
            if (@object == null)
            {
                throw new Exception("GlobalSearch did not yield any result");
            }

            return @object;
        }

        public IGlobalSearchResultPage GetSelectedSearchResultPage()
        {
            return GetGlobalSearchResultPage(
                GetSearchResultList().GetSelectedElement<IElement>());
        }

        /// <summary>
        /// The index counts only result rows. For example, index 0 gives the same page that
        /// GetFirstSearchResultPage returns. An index past the last result makes ElementAt throw
        /// instead of yielding the generic "no result" exception.
        /// </summary>
        public IGlobalSearchResultPage GetSearchResultAtIndexPage(string text, int index)
        {
            return GetSearchResultPages(text)
                .Where(page => !page.IsHeader && !page.IsBanner)
                .ElementAt(index);
        }

        public IGlobalSearchResultPage GetGlobalSearchResultPage(IElement element)
        {
            return (GetGlobalSearchResultPageBase(element).Type).ToGlobalSearchResultType() switch
            {
                GlobalSearchResultType.Header => new GlobalSearchResultHeaderPage(WindowElement, element),
                GlobalSearchResultType.Banner => new GlobalSearchResultBannerPage(WindowElement, element),
                GlobalSearchResultType.Recent => new GlobalSearchResultRecentPage(WindowElement, element),
                GlobalSearchResultType.Button => new GlobalSearchResultButtonPage(WindowElement, element),
                GlobalSearchResultType.Contact => new GlobalSearchResultContactPage(WindowElement, element),
                GlobalSearchResultType.DynamicIcm => new GlobalSearchResultDynamicIcmPage(WindowElement, element),
                GlobalSearchResultType.CommunityUser => new GlobalSearchResultCommunityUserPage(WindowElement, element),
                GlobalSearchResultType.CommunityGroup => new GlobalSearchResultCommunityGroupPage(WindowElement, element),
                GlobalSearchResultType.Explore => new GlobalSearchResultExploreDirectoryPage(WindowElement, element),
                GlobalSearchResultType.Extension => new GlobalSearchResultExtensionPage(WindowElement, element),
                _ => throw new Exception("Cannot create GlobalSearchResult"),
            };
        }

        public void Close()
        {
            new Actions(WindowElement.InputMode)
                .SendKeys(KeyCode.ESC)
                .Perform();
        }
    }
}
