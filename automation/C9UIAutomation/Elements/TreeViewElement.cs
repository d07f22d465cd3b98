/*
 * Treats a tree view as a list of TreeViewItem elements matched by class name, gathered with
 * FindChildElements in place of the base search.
 */
using System.Collections.Generic;
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class TreeViewElement : ElementList<ITreeViewItemElement>, ITreeViewElement
    {
        public TreeViewElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS)
          : base(locator, Locate.ByClassName("TreeViewItem"), timeOutMilliSeconds)
        {
        }

        protected override IEnumerable<AutomationElement> FindListElements()
        {
            return this.FindChildElements(ItemLocator);
        }
    }
}
