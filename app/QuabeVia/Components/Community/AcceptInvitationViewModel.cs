/*
 * Keeps a sorted list of incoming invitations in sync with the invitation service. Service events
 * rebuild the whole list, update one entry's buttons, or remove one entry. Loading the view asks
 * the service to fetch invitations. Ignoring an invitation goes through the service and removes
 * the entry only when the server reports success.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

using C9CallTypes.Intercom.Wpf.Community;

using C9Logging.Contracts;

using MineTra.Contracts;

using DrariRia.Dto;

using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;

using QuabeVia.Components.RequestInvitation;

using Prism.Commands;

namespace QuabeVia.Components.Community
{
    public class AcceptInvitationViewModel : SelectableViewModelBase, IAcceptInvitationViewModel
    {
        private readonly INotificationService _notificationService;
        private readonly ILogService _logService;
        /// <summary>
        /// Backing field for AcceptItemStatus; nothing else in this class reads it.
        /// </summary>
        private string _acceptItemStatus;
        private ObservableCollection<IConnectionViewModel> _invitations;

        public AcceptInvitationViewModel(IUserPreferenceCacheService userPreferenceCacheService,
            IGatewayService gatewayService,
            IInvitationService invitationService,
            IButtonConnectionManager buttonConnectionManager,
            IConnectionCountController connectionCountController,
            INotificationService notificationService,
            ILogService logService)
        {
            _notificationService = notificationService;
            _logService = logService;
            UserPreferenceCacheService = userPreferenceCacheService;
            ButtonConnectionManager = buttonConnectionManager;
            ConnectionCountController = connectionCountController;
            GatewayService = gatewayService;
            InvitationService = invitationService;

            Invitations = new ObservableCollection<IConnectionViewModel>();

            // The sort applies to the default view of this collection instance only;
            // InvitationsChanged adds it again to each collection that replaces this one.
            CollectionViewSource.GetDefaultView(Invitations)
                .SortDescriptions.Add(new SortDescription(nameof(IConnectionViewModel.CreatedOn),
                    ListSortDirection.Descending));

            // The command parameter must be a ConnectionViewModel. The lambda awaits
            // OnIgnoreConnection, which only acts on RingDown and AudioBroadcast calls.
            IgnoreIncomingConnection = new DelegateCommand<ConnectionViewModel>(
                async connection => await OnIgnoreConnection(connection));

            // These handlers keep Invitations in step with the service; the subscriptions are made
            // once, here.
            invitationService.InvitationsChanged += InvitationServiceOnInvitationsChanged;
            invitationService.InvitationButtonsChanged += InvitationServiceOnInvitationButtonsChanged;
            invitationService.InvitationRemoved += InvitationServiceOnInvitationRemoved;
        }

        /// <summary>
        /// Each call replaces the collection instead of editing it, so the Invitations setter
        /// raises change notification and bindings move to the new instance. A fresh default view
        /// has no sort, hence the SortDescription is added again.
        /// </summary>
        private void InvitationServiceOnInvitationsChanged(object sender,
            IList<IInvitationConnection> invitationConnections)
        {
            Invitations = new ObservableCollection<IConnectionViewModel>(DtoToModels(invitationConnections));
            CollectionViewSource.GetDefaultView(Invitations)
                .SortDescriptions.Add(new SortDescription(nameof(IConnectionViewModel.CreatedOn),
                    ListSortDirection.Descending));
        }

        private void InvitationServiceOnInvitationButtonsChanged(object sender, ButtonsChangedArgs buttonsChangedArgs)
        {
            // Entries are matched by C9RefNum, and only the first match is updated. An unknown
            // reference is ignored.
            IConnectionViewModel connection = Invitations.FirstOrDefault(i => i.C9RefNum == buttonsChangedArgs.C9RefNum);

            if (connection != null)
            {
                connection.Buttons = buttonsChangedArgs.Buttons;
                // Refresh is called after Buttons is assigned so the entry's bindings re-read the
                // new buttons.
                connection.Refresh();
            }
        }

        private void InvitationServiceOnInvitationRemoved(object sender, IInvitationConnection e)
        {
            // Entries are matched by the connection's VcInstId, and only the first match is
            // removed; an unknown id changes nothing.
            IConnectionViewModel connection =
                Invitations.FirstOrDefault(invite => invite.Connection.VcInstId == e.Connection.VcInstId);

            if (connection != null)
            {
                Invitations.Remove(connection);
            }
        }

        /// <summary>
        /// This is a lazy iterator: models are created while the ObservableCollection constructor
        /// enumerates it. Invitations carrying intercom data get the intercom-specific view model;
        /// all others get the plain one.
        /// </summary>
        private IEnumerable<ConnectionViewModel> DtoToModels(IEnumerable<IInvitationConnection> connections)
        {
            foreach (var connection in connections)
            {
                ConnectionViewModel model;
                if (connection.IntercomInvitationData != null)
                {
                    model = new IntercomConnectionViewModel(connection);
                }
                else
                {
                    model = new ConnectionViewModel(connection);
                }

                yield return model;
            }
        }

        public IInvitationService InvitationService { get; }

        public IConnectionCountController ConnectionCountController { get; }

        public IButtonConnectionManager ButtonConnectionManager { get; }

        public IGatewayService GatewayService { get; }

        public IUserPreferenceCacheService UserPreferenceCacheService { get; }

        public string AcceptItemStatus
        {
            get => _acceptItemStatus;
            // RaisePropertyChanged fires even when SetProperty found the value unchanged.
            set
            {
                SetProperty(ref _acceptItemStatus, value);
                RaisePropertyChanged(nameof(AcceptItemStatus));
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // The cast selects the overload taking IEnumerable<VirtualCircuitType>, passing null
            // as the circuit types, with no cancellation.
            InvitationService.InvitationInvoke((IEnumerable<VirtualCircuitType>)null, CancellationToken.None);
        }

        public ObservableCollection<IConnectionViewModel> Invitations
        {
            get => _invitations;
            // The setter is private; only the InvitationsChanged handler replaces the collection.
            private set => SetProperty(ref _invitations, value);
        }

        public ICommand IgnoreIncomingConnection { get; }

        /// <summary>
        /// Only asks the service to remove the invite by VcInstId; this method does not touch
        /// Invitations itself.
        /// </summary>
        public void RemoveInvite(IConnectionViewModel connection)
        {
            InvitationService.RemoveInvite(connection.Connection.VcInstId);
        }

        private async Task OnIgnoreConnection(IConnectionViewModel connection)
        {
            // Other call types are ignored with no request sent. A response without a success
            // status code leaves the invitation in the list.
            if (connection.CallType is CallType.RingDown or CallType.AudioBroadcast)
            {
                StatusResponse response =
                    await InvitationService.IgnoreConnection(connection.Connection.VcInstId.ToString());

                if (response.IsSuccessStatusCode)
                {
                    RemoveInvite(connection);
                }
            }
        }
    }
}
