/*
 * View-model for dial-pad speed dial: SearchText, IsSearching and SearchCommand sit with
 * SearchResults, alongside ExistingSpeedDials, invoke and add-contact commands, and Clear. It
 * raises property-change notifications for binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;

namespace DrameNix.Common.CallWell
{
    public interface ICallWellDialPadSpeedDial : INotifyPropertyChanged
    {
        ObservableCollection<ISearchResult> SearchResults { get; }
        string SearchText { get; set; }
        bool IsSearching { get; set; }
        ICommand SearchCommand { get; }
        IEnumerable<IDialPadItem> ExistingSpeedDials { get; }
        ICommand InvokeCommand { get; }
        ICommand AddToCloud9ContactCommand { get; }
        void Clear();
    }
}
