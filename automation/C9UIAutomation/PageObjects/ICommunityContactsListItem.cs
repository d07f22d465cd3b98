/*
 * The read-only fields of a contact row: name, phone, type and page as strings, plus whether edit
 * and delete are enabled.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityContactsListItem
    {
        string Name { get; }
        string Phone { get; }
        string Type { get; }
        string Page { get; }
        bool EditButtonEnabled { get; }
        bool DeleteButtonEnabled { get; }
    }
}
