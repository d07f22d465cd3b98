/*
 * Combo box whose ListBoxItem entries are found with FindElements instead of ChildElementList's
 * FindChildElements; all selection logic comes from ComboBoxElement.
 */
using System.Collections.Generic;
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class GroupedComboBoxElement : ComboBoxElement, IGroupedComboBoxElement
    {
        public GroupedComboBoxElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }

        protected override IEnumerable<AutomationElement> FindListElements()
        {
            return FindElements(ItemLocator);
        }
    }
}
