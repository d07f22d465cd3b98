/*
 * Page object for the ShoutListen trader-button context panel. Its interfaces add a label, device
 * radio buttons, an audio position combo box, a float toggle and an advanced settings button to
 * the panel base. The class itself only passes the window element to TraderButtonContextPanelPage.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.TraderButtonPadPages.TraderButtonContextPanels
{
    public interface IShoutListenTraderButtonContextPanelPageBase : ITraderButtonContextPanelPageBase, ITraderButtonContextPanelHasLabel, ITraderButtonContextPanelHasDeviceRadioButtons, ITraderButtonContextPanelHasAudioPositionComboBox, ITraderButtonContextPanelHasFloatToggleButton, ITraderButtonContextPanelHasAdvancedSettingsButton
    {
    }

    public interface IShoutListenTraderButtonContextPanelPage : ITraderButtonContextPanelPage, IShoutListenTraderButtonContextPanelPageBase
    {
    }

    public class ShoutListenTraderButtonContextPanelPage : TraderButtonContextPanelPage, IShoutListenTraderButtonContextPanelPage
    {
        public ShoutListenTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
