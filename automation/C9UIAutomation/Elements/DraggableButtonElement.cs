/*
 * ButtonElement subclass with no added behaviour, built by ElementFactory for
 * IDraggableButtonElement.
 */
namespace C9UIAutomation.Elements
{
    public class DraggableButtonElement : ButtonElement, IDraggableButtonElement
    {
        public DraggableButtonElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
