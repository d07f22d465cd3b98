/*
 * Base for elements holding typed items: the constructor anchors the item locator to this element,
 * FindListElements runs the search, and GetItems wraps each hit through ElementFactory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class ElementList<T> : Element, IElementList<T> where T : IElement
    {
        protected Locator ItemLocator { get; set; }
        
        public ElementList(Locator locator, Locator itemLocator, int timeOutMilliSeconds = DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds)
        {
            // Locator is a struct, so this edits a copy; the caller's value is unchanged, while
            // any reference type or root element it carried is replaced.
            var childLocator = itemLocator;
            childLocator.ReferenceType = ReferenceType.Relative;
            childLocator.Element = this;
            ItemLocator = childLocator;            
        }

        protected virtual IEnumerable<AutomationElement> FindListElements()
        {
            return FindElements(ItemLocator);
        }

        /// <summary>
        /// Searches again on every call and returns a new list, empty when nothing matches; each
        /// hit becomes a plain Element with this InputMode before ElementFactory re-wraps it as T.
        /// </summary>
        public List<T> GetItems()
        {
            var result = FindListElements()
                .Select(element => ElementFactory<T>.CreateElement(new Element(element, InputMode)));
            return result.ToList();
        }
    }
}
