/*
 * Element that holds child items and returns them as a typed list from GetItems.
 */
using System.Collections.Generic;

using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IElementList<T> : IElement, IAutomationElement where T : IElement
    {
        List<T> GetItems();
    }
}
