/*
 * Selects a page by label or number and checks whether a label appears in the page list.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IPaginationPage
    {
        void SelectPage(string pageLabel);
        void SelectPage(int pageNumber);
        bool IsPageInList(string pageLabel);
    }
}
