/*
 * Wraps one search result row on the ongoing-call search. The row shows a contact's name and
 * groups, and the row itself is the control that adds that user to the call.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class IntercomPopupOngoingCallSearchResultPageBase : PageBase, IIntercomPopupOngoingCallSearchResultPageBase
    {
        /// <summary>
        /// Element is set to the result row after the base constructor, so the text lookups are
        /// scoped to it.
        /// </summary>
        internal IntercomPopupOngoingCallSearchResultPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        internal ITextElement GetContactNameText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchContactName"));
        }

        internal ITextElement GetContactGroupsText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchContactGroups"));
        }

        internal IButtonElement GetAddUserToOngoingCallButton()
        {
            // Resolves the row element itself as a button with CreateElement rather than
            // WaitCreateElement. Clicking the whole row is the add action.
            return this.CreateElement<IButtonElement>(Locate.ByElement(Element));
        }
    }
}
