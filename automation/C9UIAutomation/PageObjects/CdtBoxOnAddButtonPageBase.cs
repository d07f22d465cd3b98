/*
 * Base for one page-list item that locates the item's label text by the automation id
 * CdtBoxOnAddButtonPageLabel.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CdtBoxOnAddButtonPageBase : PageBase
    {
        public CdtBoxOnAddButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal ITextElement GetPageLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CdtBoxOnAddButtonPageLabel"));
        }
    }
}
