/*
 * Represents a share target list entry with its name, a header check and a Select action.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IShareTargetItemPage : IPageBase
    {
        string GetName();
        bool IsHeader();

        void Select();
    }
}
