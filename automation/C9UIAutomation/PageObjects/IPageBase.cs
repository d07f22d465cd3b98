/*
 * Supplies members shared by the page objects that derive from it: the owning process id, whether
 * the page is displayed, and focus checks and setting.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IPageBase
    {
        int GetProcessId();
        bool IsDisplayed { get; }

        bool HasFocus();
        void SetFocus();
    }
}
