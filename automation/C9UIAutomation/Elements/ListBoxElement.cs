/*
 * List box whose items are ListBoxItem-class elements, found through ChildElementList and returned
 * as IListBoxItemElement.
 */
namespace C9UIAutomation.Elements
{
    public class ListBoxElement : ChildElementList<IListBoxItemElement>, IListBoxElement
    {
        public ListBoxElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, Locate.ByClassName("ListBoxItem"),timeOutMilliSeconds) { }
    }
}
