/*
 * Page object for the CDT box-on context panel; it passes the type checks in the base class's
 * firm-subscriber and active-participant getters.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CdtBoxOnTraderButtonContextPanelPage : TraderButtonContextPanelPage, ICdtBoxOnTraderButtonContextPanelPage
    {
        public CdtBoxOnTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
