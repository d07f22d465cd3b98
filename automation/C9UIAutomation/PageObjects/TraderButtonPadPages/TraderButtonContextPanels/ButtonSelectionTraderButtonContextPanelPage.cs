/*
 * Page object for the ButtonSelection trader-button context panel. Its interfaces add no label or
 * device controls to the panel base, and the class only passes the window element to
 * TraderButtonContextPanelPage.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.TraderButtonPadPages.TraderButtonContextPanels
{
    public interface IButtonSelectionTraderButtonContextPanelPageBase : ITraderButtonContextPanelPageBase
    {
    }

    public interface IButtonSelectionTraderButtonContextPanelPage : ITraderButtonContextPanelPage, IButtonSelectionTraderButtonContextPanelPageBase
    {
    }

    public class ButtonSelectionTraderButtonContextPanelPage : TraderButtonContextPanelPage, IButtonSelectionTraderButtonContextPanelPage
    {
        public ButtonSelectionTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
