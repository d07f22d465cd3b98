/*
 * Makes each tree item a list in its own right by gathering its TreeViewItem children with
 * FindChildElements, so a tree can be walked one level at a time from TreeViewElement.
 */
using System.Collections.Generic;
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class TreeViewItemElement : ElementList<ITreeViewItemElement>, ITreeViewItemElement
    {
        public TreeViewItemElement(
          Locator locator,
          int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS
        )
          : base(locator, Locate.ByClassName("TreeViewItem"), timeOutMilliSeconds)
        {
        }

        protected override IEnumerable<AutomationElement> FindListElements()
        {
            return this.FindChildElements(ItemLocator);
        }
    }
}
