/*
 * Declares the intercom invite view model. It holds items with filtering, a selection with a count
 * and remove commands, an error display, default button labels, a peer-to-peer flag and an
 * asynchronous Initialize. NotifyCommandCanExecuteChange lets callers refresh the commands'
 * enabled state.
 */
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite
{
    public interface IIntercomInviteViewModel : INotifyPropertyChanged
    {
        void Clear();
        void NotifyCommandCanExecuteChange();
        Task Initialize();

        bool ErrorOpen { get; set; }

        string ErrorMessage { get; set; }

        bool EnterpriseVisibility { get; set; }

        string FilterText { get; set; }

        bool InviteesFound { get; set; }
        
        /// <summary>
        /// isClearSelection defaults to false, so filtering keeps the current selection unless the
        /// caller asks otherwise.
        /// </summary>
        void Filter(string filterText, bool isClearSelection = false);

        ICommand RemoveItemCommand { get; }

        ICommand RemoveAllCommand { get; }

        ICommand FilterCommand { get; }

        ICommand CreateInviteCommand { get; }

        /// <summary>
        /// The selected count is a settable int, while the total count comes from the GetItemsCount
        /// method.
        /// </summary>
        int NumberOfSelectedItems { get; set; }

        ObservableCollection<IIntercomInviteItem> Items { get; set; }
        int GetItemsCount();

        ObservableCollection<IIntercomInviteItem> SelectedItems { get; set; }

        bool IsPeerToPeer { get; }

        string DefaultLocalButtonLabel { get; }

        string DefaultConnectionButtonLabel { get; }

        string P2PRecipientButtonLabel { get; }

        ICommand LoadedCommand { get; }
        
        /// <summary>
        /// A settable flag recording whether the view was opened from the intercom call well.
        /// </summary>
        bool CreatedFromIntercomCallWell { get; set; }
    }
}
