/*
 * Reads the assigned-button list in a group context menu. It counts the entries, wraps them as
 * GroupContextMenuAssignedButton objects, or finds one entry by its ItemStatus. Before reading,
 * the count and enumeration steps wait briefly for the list to be displayed. TryGetAssignedButton
 * turns any failure of the lookup into a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class GroupContextMenuAssignedButtonPanel : GroupContextMenuAssignedButtonPanelBase, IGroupContextMenuAssignedButtonPanel
    {
        public GroupContextMenuAssignedButtonPanel(IWindowElement windowElement) : base(windowElement)
        {
        }

        public int AssignedButtonCount
        {
            get {
                var elementList = GetAssignedButtonsList();
                // The wait's result is ignored, so the count still runs if the list never shows.
                // The timeout here is 3, while the other files pass values such as 5000.
                Utils.IsTrueBeforeTimeOut(() => elementList.Displayed, 3); // will help wait till list is loaded
                return elementList.GetItems().Count();                
            }
        }

        public IEnumerable<IGroupContextMenuAssignedButton> GetAssignedButtons()
        {           
            var elementList = GetAssignedButtonsList();
            Utils.IsTrueBeforeTimeOut(() => elementList.Displayed, 3); // will help wait till list is loaded
            // Select is deferred, so the wrappers are only built when the caller enumerates the
            // result, and they are built again on each enumeration.
            return elementList.GetItems().Select(e => new GroupContextMenuAssignedButton(WindowElement, e));

        }

        public IGroupContextMenuAssignedButton GetAssignedButton(string buttonName)
        {
            // This matches on ItemStatus rather than on the Name the wrapper exposes, and it does
            // not wait for the list to be displayed first.
            var button = GetAssignedButtonsList().GetItems().FirstOrDefault(e => e.ItemStatus == buttonName);

            if (button == null)
            {
                throw new Exception("Could not find button " + buttonName + " in the assigned list");
            }

            return new GroupContextMenuAssignedButton(WindowElement, button);
        }

        public bool TryGetAssignedButton(string buttonLabel, out IGroupContextMenuAssignedButton assignedButton)
        {
            assignedButton = null;

            try
            {
                // Every exception lands in the catch below, including one from creating the list
                // element, so any failure returns false with a null button.
                assignedButton = GetAssignedButton(buttonLabel);

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
