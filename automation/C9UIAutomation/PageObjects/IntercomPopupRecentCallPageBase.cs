/*
 * Wraps one entry in the intercom recent-call list. For a group call the entry can be expanded to
 * reveal its user rows. The getters read the entry's name, header, start time and status, and
 * return its expander, header button, add and call buttons.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class IntercomPopupRecentCallPageBase : PageBase
    {
        /// <summary>
        /// ItemStatus of the row element itself, read live on each access.
        /// </summary>
        internal string Status => Element.ItemStatus;

        /// <summary>
        /// Element must be a RecentRecordId row, such as one from GetRecentCallList. Every lookup
        /// below is scoped to it.
        /// </summary>
        internal IntercomPopupRecentCallPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        internal IButtonElement GetButton()
        {
            // Matched by class name, not automation id. The HeaderSite part of the expander is
            // what this page treats as the clickable button.
            return this.WaitCreateElement<IButtonElement>(Locate.ByClassName("HeaderSite"));
        }

        internal IExpanderElement GetExpander()
        {
            // Also matched by class name. Test code uses it to expand the entry before reading its
            // user list.
            return this.WaitCreateElement<IExpanderElement>(Locate.ByClassName("Expander"));
        }

        internal IElementList<IElement> GetUserElementList()
        {
            // Uses this row as the container and matches each RecentRecordUser child. The list is
            // empty or missing unless the entry holds users.
            return this.WaitCreateElementList<IElement>(Locate.ByElement(Element), Locate.ByAutomationId("RecentRecordUser"));
        }

        internal ITextElement GetContactNameText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("RecentCallContactName"));
        }

        internal ITextElement GetGroupCallHeaderText()
        {
            // Header text used for group call entries. A single-contact entry shows
            // RecentCallContactName instead.
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("IntercomCallWellPopupRecentCallGroupCallHeader"));
        }

        internal ITextElement GetStartTimeText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("RecentCallStartTime"));
        }

        internal IButtonElement GetAddButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("RecentCallAddButton"));
        }

        internal IButtonElement GetCallButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("RecentCallCallButton"));
        }
    }
}
