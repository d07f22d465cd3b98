/*
 * Builds on IPagePanelPage with a page label and checks of that page against a label or a page
 * number.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IPagePanelPageModePage : IPagePanelPage
    {
        string Label { get; }
        bool HasLabel(string label);
        bool IsNumber(int number);
    }
}
