/*
 * Declares the view model that lists connections. It has flags for group connections and contacts,
 * search text with a command, a selected connection with a delete command, and an asynchronous
 * Initialize.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using QuabeVia.Components.RequestInvitation;

namespace QuabeVia.Components.Community
{
    public interface IMyConnectionsViewModel : ISelectableViewModel
    {
        bool IsGroupConnections { get; set; }
        
        bool IsContacts { get; set; }
        
        bool EnterpriseVisibility { get; set; }

        ObservableCollection<ConnectionViewModel> Connections { get; set; }
        
        IButtonConnectionManager ButtonConnectionManager { get; }
        
        ConnectionViewModel SelectedConnection { get; set; }

        ICommand DeleteConnectionCommand { get; set; }

        string SearchText { get; set; }

        ICommand SearchCommand { get; set; }

        /// <summary>
        /// Clear is synchronous, while Initialize returns a Task that callers can await.
        /// </summary>
        void Clear();

        Task Initialize();

        ICommunityContactService CommunityContactService { get; }
    }
}
