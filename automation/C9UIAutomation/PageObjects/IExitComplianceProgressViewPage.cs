/*
 * HasPercentageTextBlock reports whether the percentage text that GetPercentageText reads is
 * present.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IExitComplianceProgressViewPage : IPageBase
    {
        string GetPercentageText();
        bool HasPercentageTextBlock();
    }
}
