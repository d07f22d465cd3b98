/*
 * Declares the speed dial search model. It holds search text, a mode chosen from Modes, an
 * observable result list and a busy flag, with commands to search, to invoke an entry and to add a
 * contact. Clear resets the view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using DrameNix.Common.DialPadState;

namespace DrameNix.Common.CallWell
{
    public interface ICallWellDialPadSpeedDial : INotifyPropertyChanged
    {
        ObservableCollection<ISearchResult> SearchResults { get; }
        string SearchText { get; set; }
        bool IsSearching { get; set; }
        ICommand SearchCommand { get; }
        IEnumerable<IDialPadItem> ExistingSpeedDials { get; }
        ObservableCollection<ContactSearchModeDescription> Modes { get; }
        ContactSearchModeDescription SelectedMode { get; set; }
        ICommand InvokeCommand { get; }

        ICommand AddToCloud9ContactCommand { get; }
        void Clear();
    }
}
