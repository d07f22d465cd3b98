/*
 * Page object for the button selection context panel; it adds no members, so only its interfaces
 * change which shared panel operations apply.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ButtonSelectionTraderButtonContextPanelPage : TraderButtonContextPanelPage, IButtonSelectionTraderButtonContextPanelPage
    {
        public ButtonSelectionTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
