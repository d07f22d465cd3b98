/*
 * Reads and acts on one invitation panel. Each getter returns the Text or ItemStatus of a labelled
 * element inside the panel, and each click method presses one of its buttons. Accept differs from
 * ClickAccept only in also returning a page for the connections button position view, so callers
 * can continue from that view.
 */
using System;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{

    public class NewInvitationsPanel : NewInvitationsPanelBase, ICommunityNewInvitationsPanel
    {
        public NewInvitationsPanel(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public string GetCreatedByUser()
        {
            return GetCreatedByUserText().Text;
        }

        /// <summary>
        /// DateTime.TryParse uses the current culture, so the displayed text must match that
        /// culture's date format. Unparsable text throws, with the raw text in the message.
        /// </summary>
        public DateTime GetCreatedByDateTime()
        {
            var dateTimeString = GetCreatedByDateTimeText().Text;

            if (!DateTime.TryParse(dateTimeString, out var dateTime))
            {
                throw new Exception($"Could not convert {dateTimeString} to DateTime");
            }

            return dateTime;
        }

        public string GetMyFirmName()
        {
            return GetMyFirmNameText().Text;
        }

        public string GetMyGroupName()
        {
            return GetMyFirmGroupText().Text;
        }

        public string GetInvitationButtonLabel()
        {
            return GetButtonLabelText().Text;
        }

        public string GetCallType()
        {
            return GetCallTypeIconElement().ItemStatus;
        }

        /// <summary>
        /// The count comes from ItemStatus, not the visible text. int.Parse throws on a non-numeric
        /// or empty status, unlike the zero fallback used for the invitation count.
        /// </summary>
        public int GetUsersAcceptedInviteCount()
        {
            return int.Parse(GetUserAcceptedInviteCountText().ItemStatus);
        }

        public string GetMyFirmUsers()
        {
            return GetMyFirmUsersText().Text;
        }

        public string GetFarEndFirmName()
        {
            return GetFarEndFirmNameText().Text;
        }

        public string GetOtherFirmUsers()
        {
            return GetOtherFirmUsersText().Text;
        }

        public void ClickAccept()
        {
            GetAcceptButton().Click();
        }

        public ICommunityConnectionsButtonPositionViewPage Accept()
        {
            GetAcceptButton().Click();
            return new CommunityConnectionsButtonPositionViewPage(WindowElement, ConnectionsButtonPositionViewElement());
        }

        public void ClickRequestApproval()
        {
            GetRequestApprovalButton().Click();
        }

        public void ClickPending()
        {
            GetPendingButton().Click();
        }

        public void ClickIgnore()
        {
            GetIgnoreButton().Click();
        }
    }
}
