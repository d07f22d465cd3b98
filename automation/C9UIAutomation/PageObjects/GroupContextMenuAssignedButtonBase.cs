/*
 * Wraps one entry of a group context menu's assigned-button list. The entry's ItemStatus is the
 * prefix for the automation ids of its name text and checkbox; for example, "Desk" gives
 * "Desk_Name" and "Desk_Checkbox".
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class GroupContextMenuAssignedButtonBase : PageBase
    {
        internal string Name => Element.ItemStatus;

        internal GroupContextMenuAssignedButtonBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {

        }

        internal ITextElement GetAssignedButtonText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(Name +"_Name"));
        }

        internal ICheckBoxElement GetAssignedButtonCheckbox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId(Name + "_Checkbox"));
        }
    }
}
