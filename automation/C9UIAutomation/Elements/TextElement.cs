/*
 * Gives text elements their own type, found by Locator within an optional timeout.
 */
namespace C9UIAutomation.Elements
{
    public class TextElement : Element, ITextElement
    {
        public TextElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS)
          : base(locator, timeOutMilliSeconds)
        {
        }
    }
}
