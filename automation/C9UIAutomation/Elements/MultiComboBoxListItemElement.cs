/*
 * Wrapper with no behaviour beyond Element; ElementFactory builds it when
 * IMultiComboBoxListItemElement is requested.
 */
namespace C9UIAutomation.Elements
{
    public class MultiComboBoxListItemElement : Element, IMultiComboBoxListItemElement
    {
        public MultiComboBoxListItemElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
