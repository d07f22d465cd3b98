/*
 * Builds generic element lists and supports only TList equal to IElementList<TItem>, which becomes
 * a plain ElementList. The by-element overload then copies the source element's timeout and
 * AutomationElement onto the new list.
 */
using System;

namespace C9UIAutomation.Elements
{
    public static class ElementListFactory<TList, TItem> where TList : IElementList<TItem> where TItem : IElement
    {
        public static TList CreateElementList(Locator locator, Locator itemLocator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS)
        {
            if (typeof(TList) == typeof(IElementList<TItem>))
            {
                return (TList)(IElementList<TItem>) new ElementList<TItem>(locator, itemLocator, timeOutMilliSeconds);
            }

            throw new Exception($"Cannot create list element from type {typeof(TList)}");
        }
        
        public static TList CreateElementList(IElement fromElement, Locator itemLocator)
        {
            if (fromElement == null)
            {
                throw new Exception("Cannot create list element from null.");
            }
            
            var element = CreateElementList(Locate.ByElement(fromElement), itemLocator);
            // Replaces the default timeout from the first overload, since that call passes none.
            element.TimeOutMilliseconds = fromElement.TimeOutMilliseconds;
            element.AutomationElement = fromElement.AutomationElement;
            return element;
        }
    }
}
