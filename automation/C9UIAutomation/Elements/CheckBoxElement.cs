/*
 * Wrapper with no behaviour beyond Element; ElementFactory builds it when ICheckBoxElement is
 * requested.
 */
namespace C9UIAutomation.Elements
{
    public class CheckBoxElement : Element, ICheckBoxElement
    {
        public CheckBoxElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
