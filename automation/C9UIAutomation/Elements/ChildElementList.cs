/*
 * List element that keeps ElementList's anchored item locator but searches with FindChildElements
 * instead of FindElements; ListBoxElement and ComboBoxElement build on it.
 */
using System.Collections.Generic;
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class ChildElementList<T> : ElementList<T> where T : IElement
    {
        public ChildElementList(Locator locator, 
                                Locator itemLocator, 
                                int timeOutMilliSeconds = DEFAULT_TIMEOUT_MILLISECONDS) 
            : base(locator, itemLocator, timeOutMilliSeconds) {}

        protected override IEnumerable<AutomationElement> FindListElements() {
            return FindChildElements(ItemLocator);
        }
    }
}
