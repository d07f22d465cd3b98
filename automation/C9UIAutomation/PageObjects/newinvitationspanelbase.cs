/*
 * Page object for a single invitation panel, which can be built over the element that
 * NewInvitationsPageBase.GetInvitationPanelElement returns. It reads the invitation's creator and
 * date, the firm and group names on both sides, the button label, the call type icon and the
 * accepted-user count. It also exposes the accept, request approval, pending and ignore buttons.
 * Each lookup uses a fixed automation id, and ConnectionsButtonPositionViewElement is the only one
 * with an absolute reference.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class NewInvitationsPanelBase : PageBase
    {
        public NewInvitationsPanelBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal ITextElement GetCreatedByUserText()
        {
            // The creator and date come back as text elements; reading and parsing their content
            // is left to callers.
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("NewInvitationUser"));
        }

        internal ITextElement GetCreatedByDateTimeText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("NewInvationDate"));
        }

        internal ITextElement GetMyFirmNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("MyFirmName"));
        }

        internal ITextElement GetMyFirmGroupText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("MyGroupName"));
        }

        internal ITextElement GetButtonLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("BtnLabelBox"));
        }

        internal IElement GetCallTypeIconElement()
        {
             // Created as a text element but returned as IElement, so callers see only the base
             // interface.
             return WaitCreateElement<ITextElement>(Locate.ByAutomationId("NewInvitationIntercomPageCallType"));
        }

        internal ITextElement GetUserAcceptedInviteCountText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("NewInvitationIntercomPageUsersAcceptedInviteText"));
        }

        internal ITextElement GetMyFirmUsersText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("MyFirmUsers"));
        }

        internal ITextElement GetFarEndFirmNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("FarEndFirmName"));
        }

        internal ITextElement GetOtherFirmUsersText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("OtherFirmUsers"));
        }

        internal IButtonElement GetAcceptButton()
        {
            // Each action button is looked up separately, so a caller fetches only the button it
            // needs.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AcceptBtn"));
        }

        internal IButtonElement GetRequestApprovalButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("RequestApprovalBtn"));
        }

        internal IButtonElement GetPendingButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("PendingBtn"));
        }

        internal IButtonElement GetIgnoreButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("IgnoreBtn"));
        }

        internal IElement ConnectionsButtonPositionViewElement()
        {
            // The only lookup in this class that passes ReferenceType.Absolute.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ConnectionsButtonPositionView", ReferenceType.Absolute));

        }
    }
}
