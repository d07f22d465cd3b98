
/*
 * Gives toggle buttons their own element type, found by Locator within an optional timeout.
 */
namespace C9UIAutomation.Elements
{
    public class ToggleButtonElement : Element, IToggleButtonElement
    {
        public ToggleButtonElement(
          Locator locator,
          int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS
        )
          : base(locator, timeOutMilliSeconds)
        {
        }
    }
}
