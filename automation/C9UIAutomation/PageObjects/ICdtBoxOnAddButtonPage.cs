/*
 * One page entry from ICdtBoxOnAddButtonDialogPage.GetPageList, exposing its label and whether it
 * is selected.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICdtBoxOnAddButtonPage : IPageBase
    {
        string GetPageLabel();
        bool IsSelected();
    }
}
