/*
 * Searches a container's items in both raw and wrapped form. FindItemByProperty returns a raw
 * AutomationElement, while the Find methods return IElement wrappers with an optional Locator
 * filter. Passing a start-after element lets a caller step through matches one at a time.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IElementHasItemContainerPattern
    {
        AutomationElement FindItemByProperty(AutomationElement startAfter, AutomationProperty property, object value);

        IElement FindFirstElement(Locator locator);

        IElement FindNextElement(IElement startAfter, Locator locator);

        List<IElement> FindAllElements(Locator locator);

        IElement FindFirstElement();

        IElement FindNextElement(IElement startAfter);

        List<IElement> FindAllElements();
    }
}
