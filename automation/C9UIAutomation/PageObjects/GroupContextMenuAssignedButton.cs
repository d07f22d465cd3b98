/*
 * Wraps one entry in a group context menu's assigned-button list, with its displayed name and
 * checkbox. Name and GetButtonName return the same text, and Check passes the wanted state
 * straight to the checkbox.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class GroupContextMenuAssignedButton : GroupContextMenuAssignedButtonBase, IGroupContextMenuAssignedButton
    {
        public GroupContextMenuAssignedButton(IWindowElement windowElement, IElement element) : base(
            windowElement, element)
        {
        }

        public string Name => GetAssignedButtonText().Name;

        public bool IsChecked => GetAssignedButtonCheckbox().Checked;

        public string GetButtonName()
        {
            return GetAssignedButtonText().Name;
        }

        public void Check(bool enable)
        {
            GetAssignedButtonCheckbox().Check(enable);
        }
    }
}
