/*
 * Wraps one result row of the intercom chipped search, giving access to the row itself and to its
 * name and groups texts.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class IntercomPopupChippedSearchResultPageBase : PageBase
    {
        /// <summary>
        /// Calls the window-only base constructor and then assigns Element, which scopes the later
        /// lookups to this row.
        /// </summary>
        internal IntercomPopupChippedSearchResultPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        internal IListItemElement GetItemElement()
        {
            // GetItemElement and GetButton both resolve the row element itself, as a list item and
            // as a button. They use CreateElement, not the WaitCreateElement used for the text
            // fields.
            return this.CreateElement<IListItemElement>(Locate.ByElement(Element));
        }

        internal IButtonElement GetButton()
        {
            return this.CreateElement<IButtonElement>(Locate.ByElement(Element));
        }

        internal ITextElement GetContactNameText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchContactName"));
        }

        internal ITextElement GetContactGroupsText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchContactGroups"));
        }
    }
}
