/*
 * Invitee panel with summary fields and Detailed fields, plus expand and collapse; ClickInvite
 * returns an ICreateButtonCallTypePage for the next step.
 */
using System.Windows;

namespace C9UIAutomation.PageObjects
{
    public interface IC9CommunityInviteePanel
    {
        string GroupName { get; }    
        string City { get; }
        string DetailedFirmName { get; }
        string DetailedCity { get; }
        string DetailedGroupName { get; }
        string DetailedStreet { get; }
        string DetailedState { get; }
        string DetailedZip { get; }
        string DetailedDescription { get; }
        string DetailedWebsite { get; }
        ICreateButtonCallTypePage ClickInvite();

        void Expand();
        void Collapse();
    }
}
