
/*
 * Gives tab items their own element type, found by Locator within an optional timeout.
 */
namespace C9UIAutomation.Elements
{
    public class TabItemElement : Element, ITabItemElement
    {
        public TabItemElement(
          Locator locator,
          int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS
        )
          : base(locator, timeOutMilliSeconds)
        {
        }
    }
}
