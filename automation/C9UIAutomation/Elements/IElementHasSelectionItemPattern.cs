/*
 * Selection state of one item, its container, and commands that select it alone or add it to or
 * remove it from a multi-selection.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasSelectionItemPattern
    {
        bool IsSelected { get; }
        AutomationElement SelectionContainer { get; }

        void AddToSelection();
        void RemoveFromSelection();
        void Select();
    }
}
