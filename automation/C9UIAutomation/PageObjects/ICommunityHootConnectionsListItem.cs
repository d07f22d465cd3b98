/*
 * A hoot connection row with a button label, a page and an integer subscriber count.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityHootConnectionsListItem
    {
        string ButtonLabel { get; }
        int Subscribers { get; }
        string Page { get; }
    }
}
