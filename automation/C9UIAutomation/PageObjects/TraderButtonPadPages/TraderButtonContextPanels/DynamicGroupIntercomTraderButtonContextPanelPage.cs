/*
 * Page object for the DynamicGroupIntercom trader-button context panel. Its interfaces give it a
 * label and device radio buttons on top of the panel base. The class adds no code and inherits all
 * behaviour from TraderButtonContextPanelPage.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.TraderButtonPadPages.TraderButtonContextPanels
{
    public interface IDynamicGroupIntercomTraderButtonContextPanelPageBase : ITraderButtonContextPanelPageBase, ITraderButtonContextPanelHasLabel, ITraderButtonContextPanelHasDeviceRadioButtons
    {
    }

    public interface IDynamicGroupIntercomTraderButtonContextPanelPage : ITraderButtonContextPanelPage, IDynamicGroupIntercomTraderButtonContextPanelPageBase
    {
    }

    public class DynamicGroupIntercomTraderButtonContextPanelPage : TraderButtonContextPanelPage, IDynamicGroupIntercomTraderButtonContextPanelPage
    {
        public DynamicGroupIntercomTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
