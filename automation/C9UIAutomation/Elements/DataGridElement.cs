/*
 * Data grid whose rows are DataGridRow-class elements found through ElementList; GetRows
 * re-queries them and wraps them as IDataGridRowElement on each call.
 */
using System.Collections.Generic;

namespace C9UIAutomation.Elements
{
    public class DataGridElement : ElementList<IDataGridRowElement>, IDataGridElement
    {
        public DataGridElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, Locate.ByClassName("DataGridRow"), timeOutMilliSeconds) { }
                
        public List<IDataGridRowElement> GetRows()
        {
            return GetItems();
        }
    }
}
