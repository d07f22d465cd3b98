/*
 * Position of a cell within its grid, given as row, column and their spans, plus the grid element
 * that contains it.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasGridItemPattern
    {
        int Column { get; }
        int ColumnSpan { get; }
        AutomationElement ContainingGrid { get; }
        int Row { get; }
        int RowSpan { get; }
    }
}
