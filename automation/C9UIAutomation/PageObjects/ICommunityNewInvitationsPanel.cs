/*
 * One received invitation. Getters read its creator, its creation time as a DateTime, the firm and
 * group details for both sides, the call type and how many users have accepted. Four click actions
 * respond to the invitation.
 */
using System;

namespace C9UIAutomation.PageObjects
{
    public interface ICommunityNewInvitationsPanel
    {
        string GetCreatedByUser();
        DateTime GetCreatedByDateTime();
        string GetMyFirmName();
        string GetMyGroupName();
        string GetInvitationButtonLabel();
        string GetCallType();
        int GetUsersAcceptedInviteCount();
        string GetMyFirmUsers();
        string GetFarEndFirmName();
        string GetOtherFirmUsers();

        void ClickAccept();
        void ClickRequestApproval();
        void ClickPending();
        void ClickIgnore();

        /// <summary>
        /// Accept returns the button-position view for choosing where the button goes, while
        /// ClickAccept returns nothing.
        /// </summary>
        ICommunityConnectionsButtonPositionViewPage Accept();
    }
}
