/*
 * Manages the user's button connections. LoadAsync and the slimmer LoadSlimAsync load them under a
 * CancellationTokenSource, and AllConnections holds the loaded view models. Commands and async
 * methods subscribe, unsubscribe, delete or request approval for a connection on a page.
 * Connections pending at startup are kept in their own list, and LogOff ends the session.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Components.Gateway;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.RequestInvitation
{
    public interface IButtonConnectionManager
    {
        Task<bool> LoadAsync(bool isLogin, CancellationTokenSource calCancellationTokenSource);
        ObservableCollection<IConnectionViewModel> AllConnections { get; }
        ICommand SubscribeCommand { get; }
        ICommand UnsubscribeCommand { get; }
        ICommand ActionIncomingConnection { get; }
        void SetConnectionToPage();

        Task<bool> Unsubscribe(string c9Ref);
        Task<bool> DeleteConnection(UserInfo userInfo, string c9RefNum);
        Task RequestApproval(IConnectionPage selectedPage, IConnectionViewModel connectionViewModel);
        List<IConnectionViewModel> StartupPendingConnections { get; }
        void LogOff();
        Task<IEnumerable<IConnectionViewModel>> LoadSlimAsync(CancellationTokenSource cancellationTokenSource);
    }
}
