/*
 * Gives selection-list items their own type on top of ListBoxItemElement. An item is built either
 * from an AutomationElement already found, as SelectionListBoxElement does for its selection, or
 * from a Locator and timeout.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class SelectionListBoxItemElement : ListBoxItemElement, ISelectionListBoxItemElement, IElement, IListBoxItemAutomationElement, IAutomationElement
    {
        public SelectionListBoxItemElement(AutomationElement automationElement, InputMode inputMode)
          : base(automationElement, inputMode)
        {
        }

        public SelectionListBoxItemElement(
          Locator locator,
          int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS
        )
          : base(locator, timeOutMilliSeconds)
        {
        }
    }
}
