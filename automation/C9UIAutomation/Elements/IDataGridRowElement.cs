/*
 * Data grid row contract; GetCells returns the row's cells as typed elements, and the row also has
 * invoke, scroll-into-view and selection-item members.
 */
using System.Collections.Generic;

using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IDataGridRowElement : IElement, IAutomationElement, IDataGridRowAutomationElement, IElementHasInvokePattern, IElementHasItemContainerPattern, IElementHasScrollItemPattern, IElementHasSelectionItemPattern, IElementHasSelectionPattern, IElementHasSynchronizedInputPattern
    {
        List<IDataGridCellElement> GetCells();
    }
}
