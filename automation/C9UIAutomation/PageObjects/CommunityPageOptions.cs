/*
 * Community page sections, numbered 0 to 4 starting from Directory.
 */
namespace C9UIAutomation.PageObjects
{
    public enum CommunityPageOptions
    {
        Directory = 0,
        CreateInvitation,
        NewInvitation,
        Connections,
        SharedContacts
    }
}
