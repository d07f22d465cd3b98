/*
 * Describes a global search entry with a header, footer, tooltip and C9Ref. It also has an action
 * button whose text, visibility and enabled state come from separate properties.
 */
using System.Windows.Input;

namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    public interface IGlobalSearchButtonItem : IGlobalSearchItem
    {
        string Header { get; }
        string Footer { get; }
        ICommand ExecuteActionCommand { get; }
        bool CanExecuteAction { get; }
        bool ShouldDisplayActionButton { get; }
        string ViewOnDirectoryText { get; }
        string OpenDialPadText { get; }
        bool AppearOffLine { get; }
        string ActionButtonText { get; }
        string C9Ref { get; }
        string ToolTip { get; }
    }
}
