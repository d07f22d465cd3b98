/*
 * Page object for the CDT speed dial context panel; it passes the type checks in the base class's
 * firm-subscriber and active-participant getters.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CdtSpeedDialTraderButtonContextPanelPage : TraderButtonContextPanelPage, ICdtSpeedDialTraderButtonContextPanelPage
    {
        public CdtSpeedDialTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
