/*
 * The community hub with four sub-pages: create invitation, new invitations, connections and
 * shared contacts. Each sub-page has an Is...Opened flag, a Get method and an Open method. Shared
 * contacts reuse the IContactsPage contract, and IsOptionAvailable checks whether a
 * CommunityPageOptions entry is offered.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityPage : IPageBase
    {
        bool IsCreateInvitationPageOpened { get; }
        bool IsNewInvitationsPageOpened { get; }
        bool IsConnectionsPageOpened { get; }
        bool IsSharedContactsPageOpened { get; }

        bool IsOptionAvailable(CommunityPageOptions option);

        ICreateInvitationPage GetCreateInvitationPage();
        ICreateInvitationPage OpenCreateInvitationPage();

        ICommunityNewInvitationsPage GetNewInvitationsPage();
        ICommunityNewInvitationsPage OpenNewInvitationsPage();

        ICommunityConnectionsPage GetConnectionsPage();
        ICommunityConnectionsPage OpenConnectionsPage();

        IContactsPage GetSharedContactsPage();
        IContactsPage OpenSharedContactsPage();
    }
}
