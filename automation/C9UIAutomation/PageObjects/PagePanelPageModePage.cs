/*
 * A page-mode page panel whose label is the element's Name; the label is parsed to test the page
 * name or the page number.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class PagePanelPageModePage : PagePanelPage, IPagePanelPage
    {
        public PagePanelPageModePage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public string Label => Element.Name;

        public bool HasLabel(string label)
        {
            // Both checks read Name again on each call and compare the parsed value, not the raw
            // label.
            return MiscellaneousExtensions.ParsePageName(Label) == label;
        }

        public bool IsPageNumber(int number)
        {
            return MiscellaneousExtensions.ParsePageNumber(Label) == number;
        }
    }
}
