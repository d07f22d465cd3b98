/*
 * The assigned-button panel of a group context menu. It offers a count, all entries, a lookup by
 * name, and a Try lookup that reports a miss through its bool.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IGroupContextMenuAssignedButtonPanel
    { 
        int AssignedButtonCount { get; }
        IEnumerable<IGroupContextMenuAssignedButton> GetAssignedButtons();
        IGroupContextMenuAssignedButton GetAssignedButton(string buttonName);
        bool TryGetAssignedButton(string buttonLabel, out IGroupContextMenuAssignedButton assignedButton);
    }    
}
