/*
 * Declares a manager over a bindable collection of ConnectionViewModel items, with full and slim
 * async loads, subscription commands and logoff hooks. Both loads take a CancellationTokenSource
 * rather than a token, so whoever holds it can cancel a load in flight.
 */
using QuabeVia.Components.Community;
using DrameNix.Common.Components.Gateway;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuabeVia.Components.RequestInvitation
{
    public interface IButtonConnectionManager
    {
        Task<bool> LoadAsync(bool isLogin, CancellationTokenSource calCancellationTokenSource);
        ObservableCollection<ConnectionViewModel> AllConnections { get; }

        ICommand SubscribeCommand { get; }
        ICommand UnsubscribeCommand { get; }
        ICommand ActionIncomingConnection { get; }

        void SetConnectionToPage();

        Task<bool> Unsubscribe(string c9Ref);
        Task<bool> DeleteConnection(UserInfo userInfo, string c9RefNum);
        Task RequestApproval(DrameNix.Contracts.Pagination.IConnectionPage selectedPage, ConnectionViewModel connectionViewModel);

        /// <summary>
        /// The getter hands out a mutable List, so holders can change it and no change notification
        /// is raised.
        /// </summary>
        List<ConnectionViewModel> StartupPendingConnections { get; }
        void OnLogOff();
        void LogOff();
        Task<IEnumerable<ConnectionViewModel>> LoadSlimAsync(CancellationTokenSource cancellationTokenSource);
    }
}
