/*
 * Page object for the CdtLineAppearancePage trader-button context panel. Its interfaces add
 * nothing to the panel base, and the class only passes the window element to
 * TraderButtonContextPanelPage.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.TraderButtonPadPages.TraderButtonContextPanels
{
    public interface ICdtLineAppearancePageTraderButtonContextPanelPageBase : ITraderButtonContextPanelPageBase
    {
    }

    public interface ICdtLineAppearancePageTraderButtonContextPanelPage : ITraderButtonContextPanelPage, ICdtLineAppearancePageTraderButtonContextPanelPageBase
    {
    }

    public class CdtLineAppearancePageTraderButtonContextPanelPage : TraderButtonContextPanelPage, ICdtLineAppearancePageTraderButtonContextPanelPage
    {
        public CdtLineAppearancePageTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }

    }
}
