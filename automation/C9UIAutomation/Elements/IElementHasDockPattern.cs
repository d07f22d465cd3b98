/*
 * Read-only access to an element's dock position from the UI Automation dock pattern.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasDockPattern
    {
        DockPosition DockPosition { get; }
    }
}
