/*
 * Wrapper deriving straight from Element, built by ElementFactory for IRepeatButtonElement.
 */
namespace C9UIAutomation.Elements
{
    public class RepeatButtonElement : Element, IRepeatButtonElement
    {
        public RepeatButtonElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
