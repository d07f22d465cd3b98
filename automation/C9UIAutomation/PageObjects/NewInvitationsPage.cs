/*
 * Exposes the new-invitations view: closing it, reading the empty-state message and the invitation
 * count, and opening one invitation panel by its button label. Each panel is built on the window
 * that was passed to the constructor.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class NewInvitationsPage : NewInvitationsPageBase, ICommunityNewInvitationsPage
    {
        private readonly IWindowElement _windowElement;

        public NewInvitationsPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
            _windowElement = windowElement;
        }

        public void Close()
        {
            GetCloseButton().Click();
        }

        public string GetNoInvitationMessage()
        {
            return GetNoNewInviteText().Text;
        }

        public ICommunityNewInvitationsPanel GetInvitation(string buttonLabel)
        {
            var invitationPanelElement = GetInvitationPanelElement(buttonLabel);

            return new NewInvitationsPanel(_windowElement, invitationPanelElement);
        }

        public int GetInvitationCount()
        {
            // The TryParse result is ignored, so an ItemStatus that is not a number yields 0, the
            // same as an empty list.
            int.TryParse(GetInvitationCountElement().ItemStatus, out var result);
            return result;
        }
    }
}
