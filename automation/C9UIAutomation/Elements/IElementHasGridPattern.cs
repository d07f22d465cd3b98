/*
 * Grid dimensions and cell lookup by row and column, where the cell comes back as a raw automation
 * element.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasGridPattern
    {
        int ColumnCount { get; }
        int RowCount { get; }
        AutomationElement GetItem(int row, int column);
    }
}
