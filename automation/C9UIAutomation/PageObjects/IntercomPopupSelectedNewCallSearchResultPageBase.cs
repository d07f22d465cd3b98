/*
 * Wraps one contact already chosen for a new intercom call. It exposes the contact's name, the
 * status of the row and the button that removes the contact from the selection.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class IntercomPopupSelectedNewCallSearchResultPageBase : PageBase
    {
        /// <summary>
        /// Status comes from ItemStatus on the row element itself, not from a child element.
        /// </summary>
        internal string Status => Element.ItemStatus;

        /// <summary>
        /// Element is assigned after the window-only base constructor, so the lookups target this
        /// selected row.
        /// </summary>
        internal IntercomPopupSelectedNewCallSearchResultPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        internal ITextElement GetContactNameText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchContactName"));
        }

        internal IButtonElement GetRemoveButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("RemoveMember"));
        }

    }
}
