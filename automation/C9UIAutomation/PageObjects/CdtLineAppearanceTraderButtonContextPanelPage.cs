/*
 * Page object for the CDT line appearance context panel; it passes the type checks in the base
 * class's firm-subscriber and active-participant getters.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CdtLineAppearanceTraderButtonContextPanelPage : TraderButtonContextPanelPage, ICdtLineAppearanceTraderButtonContextPanelPage
    {
        public CdtLineAppearanceTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
