/*
 * The fields of an intercom connection row. Users and groups each come as a single string rather
 * than a list, and the subscriber count is an int.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityIntercomConnectionsListItem
    {
        string IntercomUsers { get; }
        string Groups { get; }
        string ButtonLabel { get; }
        int Subscribers { get; }
        string Type { get; }
        string Page { get; }
    }
}
