/*
 * Wrapper with no behaviour beyond Element; ElementFactory builds it for IScrollableElement.
 */
namespace C9UIAutomation.Elements
{
    public class ScrollableElement : Element, IScrollableElement
    {
        public ScrollableElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
