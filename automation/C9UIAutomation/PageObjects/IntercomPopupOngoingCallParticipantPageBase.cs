/*
 * Wraps one participant row of an ongoing intercom call. It exposes the row's name text, remove
 * button and two status values read from child elements.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class IntercomPopupOngoingCallParticipantPageBase : PageBase
    {
        /// <summary>
        /// Each read of either status property repeats the element lookup and returns the
        /// ItemStatus of the element found.
        /// </summary>
        internal string CallStatusString => GetCallStatusElement().ItemStatus;

        internal string UserStatusString => GetUserStatusElement().ItemStatus;

        /// <summary>
        /// Assigns Element after the window-only base constructor, so the lookups below search
        /// inside this participant row.
        /// </summary>
        internal IntercomPopupOngoingCallParticipantPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        internal IElement GetUserStatusElement()
        {
            return this.WaitCreateElement<IElement>(Locate.ByAutomationId("IntercomUserStatus"));
        }

        internal ITextElement GetContactNameText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchContactName"));
        }

        internal IElement GetCallStatusElement()
        {
            // Looks up the child with automation id OngoingCallMemberStatus-Connected.
            // CallStatusString reads its status from this element.
            return this.WaitCreateElement<IElement>(Locate.ByAutomationId("OngoingCallMemberStatus-Connected"));
        }

        internal IButtonElement GetRemoveButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("OngoingCallRemoveUserBtn"));
        }
    }

}
