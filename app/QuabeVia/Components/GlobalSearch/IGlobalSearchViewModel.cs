/*
 * Closable search dialog contract: FilterText, SearchCommand and the observable SearchResults,
 * with SelectedItem and commands to change the selection, invoke its action and locate a button.
 * It also has recent-search click and remove commands, a read-only IsSearchOngoing flag and an
 * OnLogOff method.
 */
namespace QuabeVia.Components.GlobalSearch
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using DrameNix.Common.Components.GlobalSearch;
    using DrameNix.Common.Controls.Dialog;

    public interface IGlobalSearchViewModel : IMessageDialogViewModel, IClosable
    {
        ObservableCollection<IGlobalSearchItem> SearchResults { get; }

        string FilterText { get; set; }

        IGlobalSearchItem SelectedItem { get; set; }

        ICommand SearchCommand { get; }

        ICommand LocateButtonCommand { get; }

        ICommand RecentSearchClickCommand { get; }

        ICommand RemoveRecentSearchCommand { get; }

        string Title { get; }

        bool Notified { get; set; }

        ICommand ChangeSelectionCommand { get; }

        ICommand InvokeSelectedItemActionCommand { get; }

        bool IsSearchOngoing { get; }

        void OnLogOff();
    }

    /// <summary>
    /// Kinds of input validation, ranging from AlphaNumeric through special-character sets to
    /// MaxCharacters.
    /// </summary>
    public enum ValidationType
    {
        AlphaNumeric,
        AlphaNumericWhiteSpace,
        AllowedSpecialChars,
        AlphaNumericWhiteSpaceSpecialChars,
        MaxCharacters
    }
}
