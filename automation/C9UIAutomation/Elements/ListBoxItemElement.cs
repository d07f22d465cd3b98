/*
 * List box entry wrapper, built either around an existing AutomationElement and input mode or from
 * a locator; ComboBoxItemElement extends it.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class ListBoxItemElement : Element, IListBoxItemElement
    {
        public ListBoxItemElement(AutomationElement automationElement, InputMode inputMode) : base(automationElement, inputMode) { }

        public ListBoxItemElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
