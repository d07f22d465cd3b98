/*
 * Wrapper with no behaviour beyond Element; ElementFactory builds it when IBorderElement is
 * requested.
 */
namespace C9UIAutomation.Elements
{
    public class BorderElement : Element, IBorderElement
    {
        public BorderElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
