/*
 * Declares the page object for the CdtBoxOn trader-button context panel. Its interfaces combine
 * the panel base with a label, device radio buttons and a float toggle. The class adds no code;
 * all behaviour comes from TraderButtonContextPanelPage.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.Buttons
{
    public interface ICdtBoxOnTraderButtonContextPanelPageBase : ITraderButtonContextPanelPageBase, ITraderButtonContextPanelHasLabel, ITraderButtonContextPanelHasDeviceRadioButtons, ITraderButtonContextPanelHasFloatToggleButton
    {
    }

    public interface ICdtBoxOnTraderButtonContextPanelPage : ITraderButtonContextPanelPage, ICdtBoxOnTraderButtonContextPanelPageBase
    {
    }

    public class CdtBoxOnTraderButtonContextPanelPage : TraderButtonContextPanelPage, ICdtBoxOnTraderButtonContextPanelPage
    {
        public CdtBoxOnTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }

    }
}
