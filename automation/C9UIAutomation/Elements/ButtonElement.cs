/*
 * Wrapper with no behaviour beyond Element; ElementFactory builds it for IButtonElement, and
 * DraggableButtonElement extends it.
 */
namespace C9UIAutomation.Elements
{
    public class ButtonElement : Element, IButtonElement
    {
        public ButtonElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
