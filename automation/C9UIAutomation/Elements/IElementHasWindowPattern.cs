/*
 * Window access: capability and state flags, visual state changes, and closing. WaitForInputIdle
 * takes a timeout in milliseconds and returns whether the window became idle within it.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasWindowPattern
    {
        bool CanMaximize { get; }
        bool CanMinimize { get; }
        bool IsModal { get; }
        bool IsTopmost { get; }
        WindowInteractionState WindowInteractionState { get; }
        WindowVisualState WindowVisualState { get; }
        void Close();
        void SetWindowVisualState(WindowVisualState state);
        bool WaitForInputIdle(int milliseconds);
    }
}
