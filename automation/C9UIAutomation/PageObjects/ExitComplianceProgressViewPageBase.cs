/*
 * Page object for the exit-compliance progress view. The constructor assigns the caller's timeout
 * to TimeOutMilliseconds before its first wait for the page root. The percentage text can then be
 * fetched by a waiting getter or by a try-style variant.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ExitComplianceProgressViewPageBase : PageBase
    {
        internal ExitComplianceProgressViewPageBase(IWindowElement windowElement, int timeout)
            : base(windowElement)
        {
            TimeOutMilliseconds = timeout;
            Element = this.WaitCreateElement<IElement>(
                Locate.ByAutomationId("ExitComplianceProgressViewPage", ReferenceType.Absolute));
        }

        internal ITextElement GetPercentageTextBlock()
        {
            return this.WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("ExitComplianceProgressViewPercentageTb"));
        }

        /// <summary>
        /// Uses the same identifier as GetPercentageTextBlock but goes through
        /// TryWaitCreateElement, so the result is a bool and the element comes back in the out
        /// parameter.
        /// </summary>
        internal bool TryGetPercentageTextBlock(out ITextElement element)
        {
            return this.TryWaitCreateElement(
                Locate.ByAutomationId("ExitComplianceProgressViewPercentageTb"),
                out element);
        }
    }
}
