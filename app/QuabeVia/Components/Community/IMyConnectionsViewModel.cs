/*
 * Connections list contract: an observable list of ConnectionViewModel items with one selected,
 * search text and command, a group-connections flag, and the button connection manager. Initialize
 * returns a Task to await, while Clear is synchronous.
 */
namespace QuabeVia.Components.Community
{
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using QuabeVia.Components.RequestInvitation;

    public interface IMyConnectionsViewModel : ISelectableViewModel
    {
        bool IsGroupConnections { get; set; }

        ObservableCollection<ConnectionViewModel> Connections { get; set; }

        IButtonConnectionManager ButtonConnectionManager { get; }

        ConnectionViewModel SelectedConnection { get; set; }

        string SearchText { get; set; }

        ICommand SearchCommand { get; set; }

        void Clear();

        Task Initialize();
    }
}
