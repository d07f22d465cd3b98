/*
 * Represents one page list item with its number, label, enabled state and a Select action.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IPaginationPageListItemPage : IPageBase
    {
        int GetPageNumber();
        string GetPageLabel();

        void Select();

        bool IsEnabled();
    }
}
