/*
 * Coordinates the community screen by switching one selected child view model among the directory,
 * create-connection, accept-invitation, my-connections and shared-contacts panes. Each navigation
 * command goes through ChangeSelectedViewModel. That method asks the current pane to unload and
 * switches only if the pane agrees, loading the new one. Loading this view model navigates the
 * working region and picks the first pane by directory availability. Unloading closes the flyout
 * and clears the selection.
 */
using System;
using System.Windows.Input;

using JetBrains.Annotations;

using MahApps.Metro.Controls;

using DrameNix.Common;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.EnhancedDirectory;

using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.Community.FlyOut;
using QuabeVia.Components.Community.ConnectionInvite;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.RequestInvitation;

using Prism.Commands;
using Prism.Regions;

namespace QuabeVia.Components.Community
{
    public class CommunityViewModel : SelectableViewModelBase, ICommunityViewModel
    {
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// The pane currently shown; it changes only through ChangeSelectedViewModel.
        /// </summary>
        private ISelectableViewModel _selectedViewModel;

        public IDirectoryService DirectoryService { get; }

        public INotificationService NotificationService { get; }

        public CommunityViewModel(
            ICreateConnectionViewModel createConnectionViewModel,
            IAcceptInvitationViewModel acceptInvitationViewModel,
            IMyConnectionsViewModel myConnectionsViewModel,
            IUserPreferenceCacheService userPreferenceCacheService,
            IRegionManager regionManager,
            ISpeedDialExtensionManagerFactory speedDialExtensionManager,
            IInvitationService invitationService,
            IEnhancedDirectoryViewModel enhancedDirectoryViewModel,
            INotificationService notificationService,
            IDirectoryService directoryService,
            ICommunitySharedContactsViewModel communitySharedContactsViewModel,
            ICommunityFlyOutService communityFlyOutService
            )
        {
            _userPreferenceCacheService = userPreferenceCacheService;
            _regionManager = regionManager;

            InvitationService = invitationService;
            EnhancedDirectoryViewModel = enhancedDirectoryViewModel;

            NotificationService = notificationService;

            DirectoryService = directoryService;

            CommunitySharedContactsViewModel = communitySharedContactsViewModel;
            SpeedDialExtensionManager = speedDialExtensionManager;
            CreateConnectionViewModel = createConnectionViewModel;
            AcceptInvitationViewModel = acceptInvitationViewModel;
            CommunityFlyOutService = communityFlyOutService;
            MyConnectionsViewModel = myConnectionsViewModel;

            // Every command wraps a navigation method below. Only NavigateToAddContactCommand
            // takes a parameter, a ContactInfo.
            NewInviteCommand = new DelegateCommand(OnNavigateToNewInvite);
            OpenEnhancedDirectoryCommand = new DelegateCommand(OnNavigateToEnhancedDirectory);
            CreateInviteCommand = new DelegateCommand(OnNavigateToCreateInvite);
            MyConnectionCommand = new DelegateCommand(OnNavigateToMyConnection);
            NavigateToContactCommand = new DelegateCommand(OnNavigateToContacts);
            NavigateToAddContactCommand = new DelegateCommand<ContactInfo>(OnNavigateToAddContact);
        }

        public IEnhancedDirectoryViewModel EnhancedDirectoryViewModel { get; }

        public ICreateConnectionViewModel CreateConnectionViewModel { get; }

        public IAcceptInvitationViewModel AcceptInvitationViewModel { get; }

        public IMyConnectionsViewModel MyConnectionsViewModel { get; }

        public ICommunitySharedContactsViewModel CommunitySharedContactsViewModel { get; }

        public ISpeedDialExtensionManagerFactory SpeedDialExtensionManager { get; }

        public IInvitationService InvitationService { get; }

        public ICommunityFlyOutService CommunityFlyOutService { get; }

        public ISelectableViewModel SelectedViewModel
        {
            get => _selectedViewModel;
            set => SetProperty(ref _selectedViewModel, value);
        }

        [UsedImplicitly]
        public ICommand NewInviteCommand { get; }

        [UsedImplicitly]
        public ICommand OpenEnhancedDirectoryCommand { get; }

        [UsedImplicitly]
        public ICommand CreateInviteCommand { get; }

        [UsedImplicitly]
        public ICommand MyConnectionCommand { get; }

        [UsedImplicitly]
        public ICommand NavigateToContactCommand { get; }
        [UsedImplicitly]
        public ICommand NavigateToAddContactCommand { get; }

        private void OnNavigateToMyConnection()
        {
            ChangeSelectedViewModel(MyConnectionsViewModel);
        }

        private void OnNavigateToEnhancedDirectory()
        {
            // The as cast yields null if the directory view model is not selectable, which would
            // clear the selection.
            ChangeSelectedViewModel(EnhancedDirectoryViewModel as ISelectableViewModel);
        }

        private void OnNavigateToCreateInvite()
        {
            ChangeSelectedViewModel(CreateConnectionViewModel);
        }

        private void OnNavigateToNewInvite()
        {
            ChangeSelectedViewModel(AcceptInvitationViewModel);
        }

        private void OnNavigateToContacts()
        {
            ChangeSelectedViewModel(CommunitySharedContactsViewModel);
        }

        private void OnNavigateToAddContact(ContactInfo contact)
        {
            // The switch to the contacts pane happens first, so the contact is finalized on the
            // pane now shown. The finalize command runs even if the current pane refused to
            // unload.
            OnNavigateToContacts();
            CommunitySharedContactsViewModel.FinalizeCreateContactCommmand.Execute(contact);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Navigates the working region to the Community view before choosing a pane.
            _regionManager.RequestNavigate(RegionName.WorkingRegion, new Uri("Community", UriKind.Relative));

            // Without an available directory service, the create-invite pane opens instead of the
            // directory.
            if (!DirectoryService.IsAvailable)
            {
                OnNavigateToCreateInvite();
            }
            else
            {
                OnNavigateToEnhancedDirectory();
            }
        }

        public override bool OnUnloaded()
        {
            // The flyout is closed with a null close source before the selected pane is unloaded.
            CommunityFlyOutService.CloseCommand.Execute(null);

            // The && short-circuits: base.OnUnloaded runs only when ChangeSelectedViewModel(null)
            // returns true. If no pane is selected, that call returns false, so base.OnUnloaded is
            // skipped and false is returned.
            return ChangeSelectedViewModel(null) && base.OnUnloaded();
        }

        /// <summary>
        /// Returns true only when a switch happened. Reselecting the current pane re-marks it
        /// Selected and returns false.
        /// </summary>
        private bool ChangeSelectedViewModel(ISelectableViewModel newViewModel)
        {
            if (SelectedViewModel == newViewModel)
            {
                if (SelectedViewModel != null)
                {
                    SelectedViewModel.Selected = true;
                }

                return false;
            }

            // A null current pane counts as unloaded, because null != false is true. A pane
            // returning false from OnUnloaded vetoes the switch.
            bool unloaded = SelectedViewModel?.OnUnloaded() != false;

            if (unloaded)
            {
                SelectedViewModel = newViewModel;
                SelectedViewModel?.OnLoaded();
            }
            else if (newViewModel != null)
            {
                // On a veto the requested pane is marked unselected, so a selection control bound
                // to it reverts. For example, from MyConnections to Contacts, a false from
                // MyConnections.OnUnloaded leaves MyConnections selected and sets
                // Contacts.Selected false.
                newViewModel.Selected = false;
            }

            return unloaded;
        }
    }
}
