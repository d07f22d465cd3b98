/*
 * The new-invitations screen: count the invitations, read the message shown when there are none,
 * or fetch one invitation panel by its button label.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityNewInvitationsPage
    {
        void Close();
        string GetNoInvitationMessage();
        ICommunityNewInvitationsPanel GetInvitation(string buttonLabel);
        int GetInvitationCount();
    }
}
