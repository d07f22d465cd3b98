/*
 * Combo box entry that reuses ListBoxItemElement's two constructors: one around an existing
 * AutomationElement and input mode, one from a locator.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class ComboBoxItemElement : ListBoxItemElement, IComboBoxItemElement
    {
        public ComboBoxItemElement(AutomationElement automationElement, InputMode inputMode) : base(automationElement,
            inputMode)
        {
        }

        public ComboBoxItemElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
