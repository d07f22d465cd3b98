/*
 * Drives the shared contacts screen. On load it shows a busy state, checks whether an outbound
 * extension exists and asks the contact service to load. On unload it closes any open fly-out and
 * unloads that service. Its commands open a contact's detail fly-out, or start a one-step chain
 * that shows the add-or-edit contact view, optionally after seeding the add-or-edit view model
 * with a history contact.
 */
using C9Logging.Contracts;
using C9RemoteContracts;
using DrameNix.Common;
using DrameNix.Common.Command;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Controls.SearchControl;
using DrameNix.Common.Wpf.Command;
using QuabeVia.Components.Community.FlyOut;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Commands;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;


namespace QuabeVia.Components.Community.Contacts
{
    public class CommunitySharedContactsViewModel : SelectableViewModelBase, ICommunitySharedContactsViewModel
    {
        private readonly ICommunityFlyOutService _communityFlyOutService;
        private readonly ILogService _logService;
        private readonly IAddOrEditContactViewModel _addOrEditContactViewModel;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;

        /// <summary>
        /// Backs IsAnyExtensionAvailable and is written only during OnLoaded.
        /// </summary>
        private bool _isAnyExtensionAvailable;
        public CommunitySharedContactsViewModel(IApplicationSizeService applicationSizeService,
            ICommunityContactService communityContactService,
            ICommunityFlyOutService communityFlyOutService,
            ILogService logService,
            IChainableService chainableService,
            IAddOrEditContactViewModel addOrEditContactViewModel,
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory)
        {
            _communityFlyOutService = communityFlyOutService;
            _logService = logService;
            _addOrEditContactViewModel = addOrEditContactViewModel;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            ApplicationSizeService = applicationSizeService;
            CommunityContactService = communityContactService;

            // The clicked contact wrapper is passed unchanged as the parameter for the detail
            // fly-out view and view model.
            ShowContactDetailCommand = new DelegateCommand<ContactInfoWrapper>((c) => communityFlyOutService.ShowFlyOut(typeof(IContactDetailFlyOutView), typeof(IContactDetailFlyOutViewModel), c));
            CreateContactCommand = new DelegateCommand(() =>
            {
                // The chain is reset, given the single create step and launched with null, since
                // CreateContactChainable ignores any parameter.
                chainableService.Reset();
                chainableService.AddStep(new CreateContactChainable());
                chainableService.Launch(null);
            });
            FinalizeCreateContactCommmand = new DelegateCommand<ContactInfo>(contact =>
            {
                // The history contact is stored on the add-or-edit view model before launching,
                // because the create step passes no parameter on; this is the only route for the
                // contact to reach that view model here.
                _addOrEditContactViewModel.SetHistoryContact(contact);
                chainableService.Reset();
                chainableService.AddStep(new CreateContactChainable());
                chainableService.Launch(null);
            });
        }
        #region ICommunitySharedContactsViewModel implementation

        public IApplicationSizeService ApplicationSizeService { get; }

        public ICommunityContactService CommunityContactService { get; }

        #region commands
        public ICommand ShowContactDetailCommand { get; }
        public ICommand CreateContactCommand { get; }
        public ICommand FinalizeCreateContactCommmand { get; }

        #endregion

        public bool IsAnyExtensionAvailable
        {
            get
            {
                return _isAnyExtensionAvailable;
            }
            private set
            {
                SetProperty(ref _isAnyExtensionAvailable, value);
            }
        }
        #endregion

        #region ICommunityViewModel implementation

        /// <summary>
        /// Because this is async void, callers cannot await it, so the try/catch here is the only
        /// handler for load failures.
        /// </summary>
        public override async void OnLoaded()
        {
            try
            {
                BusyText = "Loading...";
                IsBusy = true;

                // base.OnLoaded runs after the busy flag is raised, so the busy indicator also
                // covers its work.
                base.OnLoaded();
                // True only when the first outbound extension is a non-empty string. An empty
                // sequence gives null and so false, and ["", "101"] also gives false because only
                // the first entry is checked.
                IsAnyExtensionAvailable = !string.IsNullOrEmpty(_speedDialExtensionManagerFactory
                    .GetOutBoundExtensions()
                    .FirstOrDefault());

                // Busy state is cleared whether loading succeeds or not; if LoadAsync throws, the
                // exception is logged.
                await CommunityContactService.LoadAsync();

                
            }
            catch (Exception ex)
            {
                _logService.Warn(ex);
            }
            finally
            {
                BusyText = string.Empty;
                IsBusy = false;
            }
        }
        #endregion

        #region ILifetime implementation

        public override bool OnUnloaded()
        {
            // Closes any fly-out opened from this screen before the contact service is unloaded,
            // then defers to the base class for the return value.
            _communityFlyOutService.CloseCommand.Execute(null);
            CommunityContactService.Unload();

            return base.OnUnloaded();
        }
        #endregion
    }
}
