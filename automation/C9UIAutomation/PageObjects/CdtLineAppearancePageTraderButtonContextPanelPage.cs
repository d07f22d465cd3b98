/*
 * Page object for the CDT line appearance page context panel; it adds no members, so only its
 * interfaces change which shared panel operations apply.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CdtLineAppearancePageTraderButtonContextPanelPage : TraderButtonContextPanelPage, ICdtLineAppearancePageTraderButtonContextPanelPage
    {
        public CdtLineAppearancePageTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
