/*
 * Lists the rows of the community contacts data grid as item page objects and exposes the Outlook
 * search-result message shown with it. GetItemList waits for the DataGridRow children under the
 * grid element and wraps each one in a CommunityContactsListItemPage that shares this page's
 * window.
 */
using System.Collections.Generic;
using System.Linq;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CommunityContactsListPage
        : CommunityConnectionsListPageBase<CommunityContactsListItemPage, CommunityContactsListItemCached>, ICommunityContactsListPage
    {
        public CommunityContactsListPage(IWindowElement windowElement, IDataGridElement element, IElement outerElement)
            : base(windowElement, element, outerElement)
        {
        }

        public override IList<CommunityContactsListItemPage> GetItemList()
        {
            var items = WaitCreateElementList<IElement>(Locate.ByElement(Element), Locate.ByClassName("DataGridRow"))
                .GetItems()
                .Select(l => new CommunityContactsListItemPage(WindowElement, l))
                .ToList();

            return items;
        }

        /// <summary>
        /// Reports whether the message text element is displayed; the two Click methods below press
        /// its turn-off and disable buttons.
        /// </summary>
        public bool OutlookErrorVisible => GetTextElement("SearchResultOutlookMessage").Displayed;

        public void ClickOutlookErrorTurnOff() => GetButtonElement("SearchResultOutlookMessageOff").Click();
        public void ClickOutlookErrorDisable() => GetButtonElement("SearchResultOutlookMessageDisable").Click();
    }
}
