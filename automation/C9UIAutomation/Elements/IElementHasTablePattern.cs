/*
 * Table headers and row- or column-major order, on top of the grid item position members inherited
 * from IElementHasGridItemPattern.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasTablePattern : IElementHasGridItemPattern
    {
        AutomationElement[] ColumnHeaders { get; }
        AutomationElement[] RowHeaders { get; }
        RowOrColumnMajor RowOrColumnMajor { get; }
        AutomationElement[] GetColumnHeaders();
        AutomationElement[] GetRowHeaders();
    }
}
