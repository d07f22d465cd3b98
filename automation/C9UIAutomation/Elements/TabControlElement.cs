/*
 * Treats a tab control as a list of its TabItem elements, found by class name through the
 * ElementList base.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class TabControlElement : ElementList<ITabItemElement>, ITabControlElement
    {
        public TabControlElement(
          Locator locator,
          int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS
        )
          : base(locator, Locate.ByClassName("TabItem"), timeOutMilliSeconds)
        {
        }
    }
}
