/*
 * Data grid row whose cells are DataGridCell-class elements searched from the row itself; GetCells
 * re-queries them on each call.
 */
using System.Collections.Generic;

namespace C9UIAutomation.Elements
{
    public class DataGridRowElement : ElementList<IDataGridCellElement>, IDataGridRowElement
    {
        public DataGridRowElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, Locate.ByClassName("DataGridCell"), timeOutMilliSeconds) { }

        public List<IDataGridCellElement> GetCells() => GetItems();
    }
}
