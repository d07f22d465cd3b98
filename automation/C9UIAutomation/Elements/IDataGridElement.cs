/*
 * Data grid contract that combines click, vertical scrolling and the grid, table, scroll and
 * selection automation patterns. GetRows returns the rows as typed elements, and each row exposes
 * its cells through GetCells.
 */
using System.Collections.Generic;

using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IDataGridElement : IElement, IAutomationElement, IClickable, IContextClickable, IScrollableVertical, 
        IDataGridAutomationElement, IElementHasGridPattern, IElementHasItemContainerPattern, IElementHasScrollPattern, IElementHasSelectionPattern, IElementHasSynchronizedInputPattern, IElementHasTablePattern, IElementHasGridItemPattern
    {
        List<IDataGridRowElement> GetRows();
    }
}
