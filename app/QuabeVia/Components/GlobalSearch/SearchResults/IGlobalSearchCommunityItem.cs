/*
 * Community search result extending IGlobalSearchItem with firm, location, initials, an internal
 * flag, footer and tooltip text. It also adds an action command alongside CanExecuteAction and a
 * view-in-directory command.
 */
namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    using System.Windows.Input;

    using DrameNix.Common.Models;

    public interface IGlobalSearchCommunityItem : IGlobalSearchItem
    {
        string FirmName { get; }

        string Location { get; }

        string Initials { get; }

        bool IsInternal { get; }

        string Footer { get; }

        string ActionText { get; }

        string ViewOnDirectoryText { get; }

        ICommand ViewInDirectoryCommand { get; }

        bool CanExecuteAction { get; }

        ICommand ExecuteActionCommand { get; }

        string ToolTip { get; }
    }
}
