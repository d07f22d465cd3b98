/*
 * View model for the invitation-accept screen. It keeps the injected services as read-only
 * properties for binding. It sorts the shared invitation list newest first once, at construction.
 * Each time the screen is loaded, it asks the invitation service to run its invitation call.
 */
namespace QuabeVia.Components.Community
{
    using DrameNix.Common.Components.ConnectionAmountControl;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.UserPreferences;
    using System.Threading;
    using System.Windows.Data;
    using QuabeVia.Components.RequestInvitation;

    public class AcceptInvitationViewModel : SelectableViewModelBase, IAcceptInvitationViewModel
    {
        private string _acceptItemStatus;

        public AcceptInvitationViewModel(IUserPreferenceCacheService userPreferenceCacheService, IGatewayService gatewayService, IInvitationService invitationService, IButtonConnectionManager buttonConnectionManager, IConnectionCountController connectionCountController)
            : base()
        {
            UserPreferenceCacheService = userPreferenceCacheService;
            ButtonConnectionManager = buttonConnectionManager;
            ConnectionCountController = connectionCountController;
            GatewayService = gatewayService;
            InvitationService = invitationService;

            // The sort is added to the collection's default view. Every binding that shows this
            // same collection without its own view shares that view, so it also sees the list
            // sorted by CreatedOn, newest first.
            CollectionViewSource.GetDefaultView(InvitationService.Invitations).SortDescriptions.Add(new System.ComponentModel.SortDescription("CreatedOn", System.ComponentModel.ListSortDirection.Descending));
        }

        /// <inheritdoc />
        public IInvitationService InvitationService { get; }

        /// <inheritdoc />
        public IConnectionCountController ConnectionCountController { get; }
        public IButtonConnectionManager ButtonConnectionManager { get; }
        public IGatewayService GatewayService { get; }

        public IUserPreferenceCacheService UserPreferenceCacheService { get; }

        public string AcceptItemStatus
        {
            get => _acceptItemStatus;
            set
            {
                // SetProperty raises the change notification only when the value differs. The
                // explicit raise below makes every assignment notify, including one with an
                // unchanged value.
                SetProperty(ref _acceptItemStatus, value);
                RaisePropertyChanged(nameof(AcceptItemStatus));
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Called with a null argument and a token that can never be cancelled, so nothing on
            // this path can stop the call once started.
            InvitationService.InvitationInvoke(null, default(CancellationToken));
        }
    }
}
