/*
 * Wrapper with no behaviour beyond Element; ElementFactory builds it for IListItemElement.
 */
namespace C9UIAutomation.Elements
{
    public class ListItemElement : Element, IListItemElement
    {
        public ListItemElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
