/*
 * Flex-mode page panel that adds nothing of its own; every lookup comes from PagePanelPage.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class PagePanelFlexModePage : PagePanelPage
    {
        public PagePanelFlexModePage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
