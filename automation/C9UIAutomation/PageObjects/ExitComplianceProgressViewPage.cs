/*
 * Page object for the exit compliance progress view that reads the percentage text and reports
 * whether that text block is present.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ExitComplianceProgressViewPage : ExitComplianceProgressViewPageBase, IExitComplianceProgressViewPage, IPageBase
    {
        public ExitComplianceProgressViewPage(IWindowElement windowElement,int timeout) : base(windowElement,timeout)
        {
        }

        public string GetPercentageText()
        {
            return GetPercentageTextBlock().Text;
        }

        public bool HasPercentageTextBlock()
        {
            // The found element is discarded; only whether the lookup succeeded is returned.
            return TryGetPercentageTextBlock(out _);
        }
    }
}
