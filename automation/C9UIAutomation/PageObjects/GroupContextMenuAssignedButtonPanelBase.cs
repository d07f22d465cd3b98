/*
 * Waits for the group context menu's assigned-button list and returns its assigned-button entries.
 * Each entry can be passed, with the window, to the GroupContextMenuAssignedButtonBase
 * constructor.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class GroupContextMenuAssignedButtonPanelBase : PageBase
    {
        internal GroupContextMenuAssignedButtonPanelBase(IWindowElement windowElement) : base(windowElement)
        {

        }

        internal IElementList<IElement> GetAssignedButtonsList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("GroupTraderButtonContextMenuAssignedButtonList", ReferenceType.Absolute), Locate.ByAutomationId("GroupTraderButtonContextMenuAssignedButton", ReferenceType.Relative));
        }
    }
}
