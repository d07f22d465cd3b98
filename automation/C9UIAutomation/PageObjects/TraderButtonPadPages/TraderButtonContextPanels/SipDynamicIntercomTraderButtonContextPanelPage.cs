/*
 * Page object for the SipDynamicIntercom trader-button context panel. Its interfaces add a label,
 * device radio buttons and an advanced settings button to the panel base. The class only passes
 * the window element to TraderButtonContextPanelPage.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.TraderButtonPadPages.TraderButtonContextPanels
{
    public interface ISipDynamicIntercomTraderButtonContextPanelPageBase : ITraderButtonContextPanelPageBase, ITraderButtonContextPanelHasLabel, ITraderButtonContextPanelHasDeviceRadioButtons, ITraderButtonContextPanelHasAdvancedSettingsButton
    {
    }

    public interface ISipDynamicIntercomTraderButtonContextPanelPage : ITraderButtonContextPanelPage, ISipDynamicIntercomTraderButtonContextPanelPageBase
    {
    }

    public class SipDynamicIntercomTraderButtonContextPanelPage : TraderButtonContextPanelPage, ISipDynamicIntercomTraderButtonContextPanelPage
    {
        public SipDynamicIntercomTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
