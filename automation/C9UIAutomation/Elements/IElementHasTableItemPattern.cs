/*
 * Header cells of a table element, offered as properties and as matching Get methods, on top of
 * grid dimensions and cell lookup.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasTableItemPattern : IElementHasGridPattern
    {
        AutomationElement[] ColumnHeaderItems { get; }
        AutomationElement[] RowHeaderItems { get; }

        AutomationElement[] GetColumnHeaderItems();
        AutomationElement[] GetRowHeaderItems();
    }
}
