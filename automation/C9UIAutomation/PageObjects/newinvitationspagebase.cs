/*
 * Page object for the new invitations view. It gives access to the close button, the empty-list
 * text, the invitation count and an element for each invitation, keyed by button label.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class NewInvitationsPageBase : PageBase
    {
        public NewInvitationsPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SettingsCloseBlk"));
        }

        internal ITextElement GetNoNewInviteText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("NewInvitationIntercomPageNoNewInvitationsText"));
        }

        internal IElement GetInvitationPanelElement(string buttonLabel)
        {
            // The id is InvitationButton_ followed by the label, so a label of Desk A gives
            // InvitationButton_Desk A; the returned element fits the NewInvitationsPanelBase
            // constructor.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("InvitationButton_" + buttonLabel));
        }

        internal IElement GetInvitationCountElement()
        {
            // Uses an absolute reference, unlike the other lookups in this class.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("NewInvitationIntercomPageInvitationCount", ReferenceType.Absolute));
        }
    }
}
