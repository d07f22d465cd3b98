// Stands in for the part of the partial class Element that reads the selection pattern's current selection
// (IElementHasSelectionPattern.GetSelection), which Element's selection members call but the parts do not hold.
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public partial class Element
    {
        public AutomationElement[] GetSelection()
        {
            return ((SelectionPattern)AutomationElement.GetCurrentPattern(SelectionPattern.Pattern)).Current.GetSelection();
        }
    }
}
