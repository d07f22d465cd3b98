/*
 * A snapshot of a connection list row. It holds an Id plus presence and enabled flags for the
 * row's add and remove buttons, and it has no actions.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityConnectionsListItemCache
    {
        string Id { get; }
        bool HasAddButton { get; }
        bool AddButtonEnabled { get; }
        bool HasRemoveButton { get; }
        bool RemoveButtonEnabled { get; }
    }
}
