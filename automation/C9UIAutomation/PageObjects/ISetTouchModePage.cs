/*
 * Extends ISetTouchModePageBase with a touch flag, set by property or method, and a Next action.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ISetTouchModePage : ISetTouchModePageBase
    {
        bool TouchEnabled { get; set; }

        void ClickNext();
        void SetTouchEnabled(bool touchEnabled);
    }
}
