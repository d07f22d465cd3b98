/*
 * The community invitation builder. Search for and pick a firm or community, chaining the calls,
 * then list the firm's group names and get an invitee panel for a group or for an invitee.
 * GetCreateAnInvitationPage hands off to the call-type step of the create-button chain.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ICreateCommunityInvitationPage
    {
        ICreateCommunityInvitationPage Search(string firmName);
        ICreateCommunityInvitationPage SearchFirm(string firmName);
        ICreateCommunityInvitationPage SelectFirstFirm();
        ICreateCommunityInvitationPage SelectFirm(string firmName);
        List<string> GetGroupNameList();
        IC9CommunityInviteePanel GetGroupPage(string groupName);
        IC9CommunityInviteePanel GetInviteDetails(string invitee);
        ICreateButtonCallTypePage GetCreateAnInvitationPage();
        ICreateCommunityInvitationPage SelectCommunityByName(string communityName);
    }
}
