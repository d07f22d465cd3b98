/*
 * Wrapper with no behaviour beyond Element; ElementFactory builds it for IContextMenuElement.
 */
namespace C9UIAutomation.Elements
{
    public class ContextMenuElement : Element, IContextMenuElement
    {
        public ContextMenuElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
