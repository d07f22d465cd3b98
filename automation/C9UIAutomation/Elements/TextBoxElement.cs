
/*
 * Gives text boxes their own element type, found by Locator within an optional timeout.
 */
namespace C9UIAutomation.Elements
{
    public class TextBoxElement : Element, ITextBoxElement
    {
        public TextBoxElement(
          Locator locator,
          int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS
        )
          : base(locator, timeOutMilliSeconds)
        {
        }
    }
}
