/*
 * A contact row that combines read-only contact fields with row actions and adds edit and delete;
 * confirmDelete defaults to true.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityContactsListClickableItemPage : ICommunityContactsListItem, ICommunityConnectionsListItemPage
    {
        void ClickEditButton();
        void ClickDeleteButton(bool confirmDelete = true);
    }
}
