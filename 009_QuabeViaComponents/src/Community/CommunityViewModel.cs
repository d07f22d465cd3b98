namespace QuabeVia.Components.Community
{
    using DalbeDex.Common.Models;
    using DrameNix.Common;
    using DrameNix.Common.Components.UserPreferences;
    using QuabeVia.Components.Community.ConnectionInvite;
    using QuabeVia.Components.Community.Contacts;
    using QuabeVia.Components.ExtensionAppearances;
    using QuabeVia.Components.RequestInvitation;
    using Prism.Regions;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Hosts the community pages (create, accept, my connections, contacts) and lets only one be
    /// selected at a time. Each switch goes through ChangeSelectedViewModel so that the outgoing
    /// page can refuse to unload.
    /// </summary>
    public class CommunityViewModel : SelectableViewModelBase, ICommunityViewModel
    {
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        private readonly IRegionManager _regionManager;

        private ISelectableViewModel _selectedViewModel;

        /// <summary>Initializes a new instance of the <see cref="CommunityViewModel" /> class.</summary>
        /// <param name="createConnectionViewModel">Creates new community invitations.</param>
        /// <param name="acceptInvitationViewModel">Accepts connection invitations.</param>
        /// <param name="myConnectionsViewModel">Maintains active community connections.</param>
        /// <param name="userPreferenceCacheService">Retrieves shared application preferences.</param>
        /// <param name="regionManager">Provides access to UI regions.</param>
        /// <param name="addOrEditContactViewModel">Creates and edits contacts.</param>
        /// <param name="speedDialExtensionManager">Creates and edits speed dial extensions.</param>
        /// <param name="invitationService">Invitation Service.</param>
        public CommunityViewModel(
            ICreateConnectionViewModel createConnectionViewModel,
            IAcceptInvitationViewModel acceptInvitationViewModel,
            IMyConnectionsViewModel myConnectionsViewModel,
            IUserPreferenceCacheService userPreferenceCacheService,
            IRegionManager regionManager,
            IAddOrEditContactViewModel addOrEditContactViewModel,
            ISpeedDialExtensionManagerFactory speedDialExtensionManager,
            IInvitationService invitationService)
            : base()
        {
            _userPreferenceCacheService = userPreferenceCacheService;
            _regionManager = regionManager;
            InvitationService = invitationService;
            AddOrEditContactViewModel = addOrEditContactViewModel;
            SpeedDialExtensionManager = speedDialExtensionManager;
            CreateConnectionViewModel = createConnectionViewModel;
            AcceptInvitationViewModel = acceptInvitationViewModel;
            MyConnectionsViewModel = myConnectionsViewModel;

            NewInviteCommand = new Prism.Commands.DelegateCommand(OnNavigateToNewInvite);
            CreateInviteCommand = new Prism.Commands.DelegateCommand(OnNavigateToCreateInvite);
            MyConnectionCommand = new Prism.Commands.DelegateCommand<bool?>(OnNavigateToMyConnection);
            NavigateToAddContactCommand = new Prism.Commands.DelegateCommand<ContactInfo>(OnNavigateToAddContact);
            // Both the add and the "ToEdit" commands open the add form with a history contact.
            // NavigateEditContactCommand is the one that loads by contact id.
            NavigateToEditContactCommand = new Prism.Commands.DelegateCommand<ContactInfo>(OnNavigateToAddContact);
            NavigateEditContactCommand = new Prism.Commands.DelegateCommand<ContactInfo>(OnNavigateToEditContact);
        }

        /// <summary>Gets the create connection view model.</summary>
        /// <value>The create connection view model.</value>
        public ICreateConnectionViewModel CreateConnectionViewModel { get; }

        /// <summary>Gets the accept invitation view model.</summary>
        /// <value>The accept invitation view model.</value>
        public IAcceptInvitationViewModel AcceptInvitationViewModel { get; }

        /// <summary>Gets the my connections view model.</summary>
        /// <value>The my connections view model.</value>
        public IMyConnectionsViewModel MyConnectionsViewModel { get; }

        /// <summary>Gets the add or edit contact view model.</summary>
        /// <value>The add or edit contact view model.</value>
        public IAddOrEditContactViewModel AddOrEditContactViewModel { get; }

        /// <summary>Gets the speed dial extension manager.</summary>
        /// <value>The speed dial extension manager.</value>
        public ISpeedDialExtensionManagerFactory SpeedDialExtensionManager { get; }

        /// <summary>Gets the invitation service.</summary>
        /// <value>The invitation service.</value>
        public IInvitationService InvitationService { get; }

        /// <summary>Gets or sets the selected view model.</summary>
        /// <value>The selected view model.</value>
        public ISelectableViewModel SelectedViewModel
        {
            get => _selectedViewModel;
            set => SetProperty(ref _selectedViewModel, value);
        }

        /// <summary>Gets the new invite command.</summary>
        /// <value>The new invite command.</value>
        public ICommand NewInviteCommand { get; }

        /// <summary>Gets the create invite command.</summary>
        /// <value>The create invite command.</value>
        public ICommand CreateInviteCommand { get; }

        /// <summary>Gets the my connection command.</summary>
        /// <value>The my connection command.</value>
        public ICommand MyConnectionCommand { get; }

        /// <summary>Gets the navigate to add contact command.</summary>
        /// <value>The navigate to add contact command.</value>
        public ICommand NavigateToAddContactCommand { get; }

        /// <summary>Gets the navigate to edit contact command.</summary>
        /// <value>The navigate to edit contact command.</value>
        public ICommand NavigateToEditContactCommand { get; }

        /// <summary>Gets the navigate edit contact command.</summary>
        /// <value>The navigate edit contact command.</value>
        public ICommand NavigateEditContactCommand { get; }

        private void OnNavigateToMyConnection(bool? openContactTab = false)
        {
            // A null argument from the command parameter is treated as false.
            if (openContactTab ?? false)
            {
                MyConnectionsViewModel.IsContacts = true;
            }

            _ = ChangeSelectedViewModel(MyConnectionsViewModel);
            // When the current page refuses to unload, SelectedViewModel stays the old page, and
            // this pattern check skips the refresh.
            if (SelectedViewModel != null)
            {
                if (SelectedViewModel is MyConnectionsViewModel myConnectionsViewModel)
                {
                    myConnectionsViewModel.EnterpriseVisibility = _userPreferenceCacheService.ApplicationType == ApplicationType.Enterprise;
                    myConnectionsViewModel.UpdateButtonStatus();
                }
            }
        }

        private void OnNavigateToCreateInvite()
        {
            _ = ChangeSelectedViewModel(CreateConnectionViewModel);
        }

        private void OnNavigateToNewInvite()
        {
            _ = ChangeSelectedViewModel(AcceptInvitationViewModel);
        }

        private void OnNavigateToAddContact(ContactInfo? contact = null)
        {
            _ = ChangeSelectedViewModel(AddOrEditContactViewModel);
            // The history contact is set after the page is loaded, so the page's own OnLoaded runs
            // first and does not overwrite it.
            AddOrEditContactViewModel.SetHistoryContact(contact);
        }

        private void OnNavigateToEditContact(ContactInfo? contact)
        {
            // The id is set before selection so that the page's OnLoaded can already see it. A
            // null contact throws here.
            AddOrEditContactViewModel.ContactId = contact.Id;
            _ = ChangeSelectedViewModel(AddOrEditContactViewModel);
        }

        /// <inheritdoc />
        public override void OnLoaded()
        {
            base.OnLoaded();
            // Navigation to this view happens on every load, and the create page is always the
            // first one shown.
            _ = _regionManager.RequestNavigate(RegionName.WorkingRegion, new Uri(nameof(Community), UriKind.Relative));
            OnNavigateToCreateInvite();
        }

        /// <inheritdoc />
        public override bool OnUnloaded()
        {
            // The outer unload succeeds only when the inner page agrees to unload. Because of
            // short-circuit evaluation, base.OnUnloaded is skipped when it refuses.
            return ChangeSelectedViewModel(null) && base.OnUnloaded();
        }

        private bool ChangeSelectedViewModel(ISelectableViewModel? newViewModel)
        {
            // Change selected viewmodel
            if (SelectedViewModel == newViewModel)
            {
                if (SelectedViewModel != null)
                {
                    SelectedViewModel.Selected = true;
                }

                return false;
            }

            // The page is treated as unloaded-refused only when the current page exists and its
            // OnUnloaded returns false. With no current page, the result is false, so the switch
            // goes ahead.
            var viewModelUnloaded = !SelectedViewModel?.OnUnloaded() ?? false;

            if (!viewModelUnloaded)
            {
                SelectedViewModel = newViewModel;
                SelectedViewModel?.OnLoaded();
            }
            else
            {
                if (newViewModel != null)
                {
                    // Clears the requested page's selection flag so that the UI falls back to the
                    // page that stays.
                    newViewModel.Selected = false;
                }
            }

            return !viewModelUnloaded;
        }
    }
}
