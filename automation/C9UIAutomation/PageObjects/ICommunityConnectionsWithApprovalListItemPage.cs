/*
 * A connection row that adds two approval click actions and flags for pending and rejected buttons
 * to the basic add and remove row.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityConnectionsWithApprovalListItemPage : ICommunityConnectionsListItemPage
    {
        void ClickAddApprovalButton();
        void ClickAddOrApprovalButton();
        bool HasPendingButton { get; }
        bool HasRejectedButton { get; }
    }
}
