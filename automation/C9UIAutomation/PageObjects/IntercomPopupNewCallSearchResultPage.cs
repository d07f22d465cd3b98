/*
 * Wraps one new call search result row in the intercom popup, reading the contact name and groups
 * and selecting the row by clicking its item element.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    class IntercomPopupNewCallSearchResultPage : IntercomPopupChippedSearchResultPageBase, IIntercomPopupNewCallSearchResultPage
    {
        public string ContactName => GetContactNameText().Text;

        public string ContactGroups => GetContactGroupsText().Text;

        internal IntercomPopupNewCallSearchResultPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {

        }

        public void Select()
        {
            GetItemElement().Click();
        }
    }
}
