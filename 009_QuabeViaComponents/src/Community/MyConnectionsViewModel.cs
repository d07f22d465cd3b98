/*
 * Backs a connections screen: loads button connections through ButtonConnectionManager, shows them
 * through a collection view filtered by OnFilter, and supports group, intercom, hoot, TV audio and
 * contacts modes plus search, grouping and deletion. The group, intercom, hoot and TV audio
 * setters call ResetView when they change, and OnUnloaded uses them too; ResetView clears
 * grouping, search and selection and refreshes the view. The _suppressFreshView flag, raised by
 * Initialize and ResetView during bulk changes, makes the grouping, search and selection handlers
 * return early. Selecting a connection fetches its buttons from the invitation service and
 * recomputes whether it can be deleted.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.Interfaces;
using DrameNix.Common.Models;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Events;
using QuabeVia.Search;
using Prism.Events;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models.Groups;
using QuabeVia.Components.Community;

namespace QuabeVia.Components.Community {
    public class MyConnectionsViewModel : SelectableViewModelBase, IMyConnectionsViewModel {
        #region Fields

        private readonly IEventAggregator _eventAggregator;
        private readonly PropertyChangeListener<MyConnectionsViewModel> _propertyChangeListener;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ISearchHelper _searchHelper;
        private readonly IInvitationService _invitationService;
        private bool _groupByTheirFirms;
        private bool _groupByYourGroups;
        private ConnectionViewModel _selectedConnection;
        private bool _isGroupConnections;
        private SaveStatus _saved;
        private bool _isContacts;
        private bool _isIntercomConnections;
        /// <summary>
        /// Replaced by a new collection on each successful Initialize and null before the first
        /// one.
        /// </summary>
        private ObservableCollection<ConnectionViewModel> _connections;
        /// <summary>
        /// Default collection view over Connections that OnFilter, grouping and Refresh all act on;
        /// it is null until Initialize first succeeds, which is why ResetView uses null-conditional
        /// access.
        /// </summary>
        private ICollectionView _view;
        /// <summary>
        /// While true, the grouping, search and selection handlers return early and OnFilter hides
        /// every row in group-connections mode; ResetView lowers it again before refreshing, so it
        /// never outlives a ResetView call.
        /// </summary>
        private bool _suppressFreshView;
        private bool _enterpriseVisibility;
        private bool _isBusy;
        private string _busyText;
        private bool _isHootConnections;
        private bool _isTVAudioConnections;

        #endregion

        #region Constructors

        public MyConnectionsViewModel(
            IEventAggregator eventAggregator,
            IUserInfoCacheService userInfoCacheService,
            IGatewayService gatewayService,
            IApplicationSizeService applicationSizeService,
            ISearchHelper searchHelper,
            IOutlookService outlookService,
            IButtonConnectionManager buttonConnectionManager,
            ICommunityContactService communityContactService,
            IInvitationService invitationService,
            IConnectionCountController connectionCountController) {
            ButtonConnectionManager = buttonConnectionManager;
            OutlookService = outlookService;
            GatewayService = gatewayService;
            _eventAggregator = eventAggregator;
            // Label changes are delivered on the UI thread, so OnButtonLabelChanged can edit bound
            // rows directly.
            _eventAggregator.GetEvent<ButtonLabelChanged>().Subscribe(OnButtonLabelChanged, ThreadOption.UIThread);
            _userInfoCacheService = userInfoCacheService;
            ApplicationSizeService = applicationSizeService;
            _searchHelper = searchHelper;
            _invitationService = invitationService;
            ConnectionCountController = connectionCountController;
            CommunityContactService = communityContactService;
            DeleteConnectionCommand = new DelegateCommand(async () => await OnDeleteConnection());
            SearchCommand = new DelegateCommand(OnSearch);
            _propertyChangeListener = new PropertyChangeListener<MyConnectionsViewModel>(this);
            // Either grouping flag rebuilds the view's group descriptions; a selection change
            // starts the button lookup, and the task it returns is discarded.
            _propertyChangeListener.Subscribe(nameof(GroupByTheirFrims), _ => OnGroupingChanged());
            _propertyChangeListener.Subscribe(nameof(GroupByYourGroups), _ => OnGroupingChanged());
            _propertyChangeListener.Subscribe(nameof(SelectedConnection), _ => OnSelectedConnectionChanged());
            // Set on the field so group connections is the default mode without running the
            // setter's ResetView.
            _isGroupConnections = true;
            BusyText = "Loading...";
            // Initialization runs on Loaded only when this view model is the selected one.
            LoadedCommand = new DelegateCommand(async () => {
                if (Selected)
                    Initialize();
            });

        }
        #endregion

        #region Properties

        public IApplicationSizeService ApplicationSizeService { get; }
        public ICommand LoadedCommand { get; }

        public IGatewayService GatewayService { get; }

        public IOutlookService OutlookService { get; }
        public IConnectionCountController ConnectionCountController { get; }

        public bool IsBusy {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, nameof(IsBusy)); }
        }

        public string BusyText {
            get { return _busyText; }
            set { SetProperty(ref _busyText, value, nameof(BusyText)); }
        }

        public bool GroupByYourGroups {
            get { return _groupByYourGroups; }
            set { SetProperty(ref _groupByYourGroups, value, nameof(GroupByYourGroups)); }
        }

        public bool GroupByTheirFrims {
            get { return _groupByTheirFirms; }
            set { SetProperty(ref _groupByTheirFirms, value, nameof(GroupByTheirFrims)); }
        }

        public bool EnterpriseVisibility {
            get { return _enterpriseVisibility; }
            set { SetProperty(ref _enterpriseVisibility, value, nameof(EnterpriseVisibility)); }
        }

        public ObservableCollection<ConnectionViewModel> Connections {
            get { return _connections; }
            set { SetProperty(ref _connections, value, nameof(Connections)); }
        }

        public IButtonConnectionManager ButtonConnectionManager { get; }


        public ConnectionViewModel SelectedConnection {
            get { return _selectedConnection; }
            set { SetProperty(ref _selectedConnection, value, nameof(SelectedConnection)); }
        }

        #endregion

        #region Methods

        #region ICommand

        public ICommand DeleteConnectionCommand { get; set; }

        #endregion

        public void Clear() {
            Connections.Clear();
        }

        /// <summary>
        /// Returns to group-connections mode; each flag that actually changes runs ResetView, so
        /// grouping, search and selection are cleared for the next visit.
        /// </summary>
        public override bool OnUnloaded() {
            IsGroupConnections = true;
            IsIntercomConnections = false;
            IsContacts = false;
            IsHootConnections = false;
            IsTvAudioConnections = false;
            _invitationService.InvitationInvoke(null);
            return base.OnUnloaded();
        }

        public async Task Initialize() {
            // Falls back to group-connections mode unless it or contacts mode is on; because
            // OnFilter tests IsGroupConnections first, this overrides an intercom, hoot or TV
            // audio flag left set.
            if (!IsGroupConnections && !IsContacts) {
                IsGroupConnections = true;
            }

            Saved = SaveStatus.None;
            IsBusy = true;
            // Raised for the load, but ResetView below lowers it again before refreshing, so the
            // SelectedConnection assignment afterwards does start the button lookup.
            _suppressFreshView = true;

            try {
                _invitationService.Stop();
                var connectionsDownloaded = await ButtonConnectionManager.LoadAsync();
                // Contacts are loaded with empty search text, the same as when IsContacts is
                // switched on while selected.
                if (IsContacts)
                    await CommunityContactService.LoadAsync("");
                // On a failed download the previous Connections and view are kept and only the
                // busy and suppress flags are cleared.
                if (connectionsDownloaded) {
                    // A new collection gets its own default view, so grouping and filtering start
                    // over on it.
                    Connections = new ObservableCollection<ConnectionViewModel>(ButtonConnectionManager.AllConnections);

                    _view = CollectionViewSource.GetDefaultView(Connections);
                    // Delegate combination appends OnFilter to any filter the view already has; a
                    // new view starts with none, leaving OnFilter alone.
                    _view.Filter = _view.Filter + OnFilter;
                    ResetView();

                    // Picks the first row of the collection, not of the filtered view, or null
                    // when the download returned nothing.
                    SelectedConnection = Connections.FirstOrDefault();
                }
            } finally {
                _suppressFreshView = false;
                IsBusy = false;
            }
        }

        public ICommunityContactService CommunityContactService { get; }

        private void OnButtonLabelChanged(ButtonLabelChangeInfo buttonLabelChangeInfo) {
            // The null-conditional skips events that arrive before the first load; matching is by
            // exact, case-sensitive C9RefNum, and only the first match is renamed.
            var connection = Connections?.FirstOrDefault(x => string.Equals(x.C9RefNum, buttonLabelChangeInfo.C9RefNum));
            if (connection is null)
                return;
            connection.ButtonLabel = buttonLabelChangeInfo.NewLabel;
        }

        private async Task OnDeleteConnection() {
            // Captured before the await so the row removed afterwards is the one sent for
            // deletion, even if the selection changes meanwhile.
            var connection = _selectedConnection;
            if (connection == null)
                return;
            if (await ButtonConnectionManager.DeleteConnection(_userInfoCacheService.Value, connection.C9RefNum)) {
                Connections.Remove(connection);
                // Moves the selection to the first remaining row, or to null when the list is now
                // empty.
                SelectedConnection = Connections.FirstOrDefault();
            }
        }

        /// <summary>
        /// Decides visibility row by row, testing modes in the order group, intercom, TV audio,
        /// hoot; group and intercom return from their own branches, while TV audio and hoot only
        /// narrow the call type and fall through to the shared search, which is also where every
        /// row goes when no mode flag is set.
        /// </summary>
        private bool OnFilter(object connection) {
            var searchFilter = _searchHelper.ApplyFilterRules(SearchText);
            if (!(connection is ConnectionViewModel connectionViewModel))
                return false;
            if (IsGroupConnections) {
                // Group mode hides internal, hoot and TV audio connections, and hides every row
                // while a bulk change is under way.
                if ((connectionViewModel.C9RefNum.GetCallType() == CallType.Internal || (connectionViewModel.C9RefNum.GetCallType() == CallType.Hoot || connectionViewModel.C9RefNum.GetCallType() == CallType.TVAudio)) || _suppressFreshView)
                    return false;
                // Search text shorter than the helper's minimum shows every remaining row; with a
                // minimum of 3, typing ab filters nothing.
                if (searchFilter.Length < _searchHelper.MinimumCharactersForSearch)
                    return true;
                // Case-insensitive substring match over the label, firm name, both group names and
                // reference number, with null group names treated as empty; the last term adds an
                // ordinal, case-sensitive Contains on the reference number.
                return CultureInfo.InvariantCulture.CompareInfo.IndexOf(connectionViewModel.ButtonLabel, searchFilter, CompareOptions.IgnoreCase) >= 0 || CultureInfo.InvariantCulture.CompareInfo.IndexOf(connectionViewModel.FeFirmName, searchFilter, CompareOptions.IgnoreCase) >= 0 || CultureInfo.InvariantCulture.CompareInfo.IndexOf(connectionViewModel.FeGroupName ?? "", searchFilter, CompareOptions.IgnoreCase) >= 0 || CultureInfo.InvariantCulture.CompareInfo.IndexOf(connectionViewModel.GroupName ?? "", searchFilter, CompareOptions.IgnoreCase) >= 0 || CultureInfo.InvariantCulture.CompareInfo.IndexOf(connectionViewModel.C9RefNum, searchFilter, CompareOptions.IgnoreCase) >= 0 || connectionViewModel.C9RefNum.Contains(searchFilter);
            }

            if (IsIntercomConnections) {
                if (connectionViewModel.C9RefNum.GetCallType() != CallType.Internal)
                    return false;
                if (searchFilter.Length < _searchHelper.MinimumCharactersForSearch)
                    return true;
                // Null for plain connections, which are then searched by label and reference
                // number only.
                var intercomConnectionViewModel = connectionViewModel as IntercomConnectionViewModel;
                return CultureInfo.InvariantCulture.CompareInfo.IndexOf(connectionViewModel.ButtonLabel, searchFilter, CompareOptions.IgnoreCase) >= 0 ||
                       CultureInfo.InvariantCulture.CompareInfo.IndexOf(connectionViewModel.C9RefNum, searchFilter, CompareOptions.IgnoreCase) >= 0 ||
                       intercomConnectionViewModel != null && !string.IsNullOrEmpty(intercomConnectionViewModel.IntercomUsers) && CultureInfo.InvariantCulture.CompareInfo.IndexOf(intercomConnectionViewModel.IntercomUsers, searchFilter, CompareOptions.IgnoreCase) >= 0 ||
                       intercomConnectionViewModel != null && !string.IsNullOrEmpty(intercomConnectionViewModel.IntercomGroups) && CultureInfo.InvariantCulture.CompareInfo.IndexOf(intercomConnectionViewModel.IntercomGroups, searchFilter, CompareOptions.IgnoreCase) >= 0 ||
                       connectionViewModel.C9RefNum.Contains(searchFilter);
            }

            if (IsTvAudioConnections) {
                if (connectionViewModel.C9RefNum.GetCallType() != CallType.TVAudio)
                    return false;
            }

            if (IsHootConnections) {
                if (connectionViewModel.C9RefNum.GetCallType() != CallType.Hoot)
                    return false;
            }
            // The shared search used by the TV audio, hoot and unflagged cases matches only the
            // label and reference number.
            if (searchFilter.Length < _searchHelper.MinimumCharactersForSearch)
                return true;
            return CultureInfo.InvariantCulture.CompareInfo.IndexOf(connectionViewModel.ButtonLabel, searchFilter, CompareOptions.IgnoreCase) >= 0 ||
                   CultureInfo.InvariantCulture.CompareInfo.IndexOf(connectionViewModel.C9RefNum, searchFilter, CompareOptions.IgnoreCase) >= 0 || connectionViewModel.C9RefNum.Contains(searchFilter);
        }

        private void OnGroupingChanged() {
            if (_suppressFreshView)
                return;
            // Rebuilt from scratch; with both flags set, rows group first by GroupName and then,
            // nested inside, by FeFirmName.
            _view.GroupDescriptions.Clear();
            if (GroupByYourGroups)
                _view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            if (GroupByTheirFrims)
                _view.GroupDescriptions.Add(new PropertyGroupDescription("FeFirmName"));
            _view.Refresh();
        }

        public string SearchText {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value, nameof(SearchText)); }
        }

        public ICommand SearchCommand { get; set; }

        private void OnSearch() {
            if (_suppressFreshView)
                return;
            // In contacts mode the text goes to the contact service and its task is not awaited;
            // otherwise refreshing the view runs OnFilter again against the current SearchText.
            if (IsContacts) {
                CommunityContactService.LoadAsync(_searchText);
                return;
            }

            _view.Refresh();
        }

        /// <summary>
        /// On a failed response the row keeps its previous buttons and CanDelete value.
        /// </summary>
        private async Task OnSelectedConnectionChanged() {
            if (SelectedConnection == null)
                return;
            if (_suppressFreshView)
                return;
            var connection = SelectedConnection;
            var response = await _invitationService.GetButtonInformationAsync(connection.C9RefNum);
            if (response.IsSuccessStatusCode) {
                var buttons = response.Data.ToList();
                if (SelectedConnection is IntercomConnectionViewModel intercomConnectionViewModel) {
                    // Intercom rows list their users as first and last names joined by commas.
                    intercomConnectionViewModel.IntercomUsers = string.Join(",", buttons.Select(x => x.FirstName + " " + x.LastName));
                }
                var tuple = new Tuple<ConnectionViewModel, IEnumerable<BtnInfo>>(connection, buttons);
                // Buttons is replaced rather than merged, so CanDeleteConnection sees exactly the
                // fetched list.
                tuple.Item1.Buttons.Clear();
                tuple.Item1.Buttons.AddRange(tuple.Item2);
                tuple.Item1.CanDelete = CanDeleteConnection(tuple);
            } 
        }

        /// <summary>
        /// SIP intercoms can never be deleted; otherwise &amp;&amp; binds tighter than ||, so
        /// deletion is allowed with no buttons or with exactly one button owned by the current
        /// user, meaning one own button gives true and an own button plus another user's gives
        /// false.
        /// </summary>
        private bool CanDeleteConnection(Tuple<ConnectionViewModel, IEnumerable<BtnInfo>> tuple) {
             if (tuple.Item1 is IntercomConnectionViewModel intercom && intercom.IsSip)
                return false;
            return tuple.Item1.Buttons.Any(x => x.Username.Equals(_userInfoCacheService.Value.UserName)) && tuple.Item1.Buttons.Count == 1 || tuple.Item1.Buttons.Count == 0;
        }

        public void UpdateButtonStatus() {
        }

        public string SearchBoxWatermark {
            get { return IsContacts ? "Search Contacts" : "Search Connections"; }
        }

        private string _searchText = string.Empty;
       
        public bool IsGroupConnections {
            get => _isGroupConnections;
            set {
                // Returns on no change so that ResetView, which clears search and grouping, runs
                // only when the mode really switches; the other mode flags follow the same
                // pattern.
                if (value == _isGroupConnections)
                    return;
                SetProperty(ref _isGroupConnections, value, "IsGroupConnections");
                ResetView();
            }
        }

        public bool IsHootConnections {
            get => _isHootConnections;
            set {
                if (value == _isHootConnections)
                    return;
                SetProperty(ref _isHootConnections, value, "IsHootConnections");
                ResetView();
            }
        }

        public bool IsTvAudioConnections {
            get => _isTVAudioConnections;
            set {
                if (value == _isTVAudioConnections)
                    return;
                SetProperty(ref _isTVAudioConnections, value, "IsTvAudioConnections");
                ResetView();
            }
        }

        public SaveStatus Saved {
            get { return _saved; }
            set { SetProperty(ref _saved, value, nameof(Saved)); }
        }

        public bool IsContacts {
            get => _isContacts;
            set {
                if (value == _isContacts)
                    return;
                SetProperty(ref _isContacts, value, "IsContacts");
                // Does not reset the view; contacts load with empty search text only while this
                // view model is selected, and that task is not awaited.
                if (IsContacts && Selected)
                    CommunityContactService.LoadAsync("");
            }
        }

        public bool IsIntercomConnections {
            get => _isIntercomConnections;
            set {
                if (value == _isIntercomConnections)
                    return;
                SetProperty(ref _isIntercomConnections, value, "IsIntercomConnections");
                ResetView();
            }
        }

        private void ResetView() {
            // Raised first so clearing the grouping flags below does not trigger
            // OnGroupingChanged, which would rebuild and refresh the view halfway through.
            _suppressFreshView = true;
            GroupByTheirFrims = false;
            GroupByYourGroups = false;
            _view?.GroupDescriptions.Clear();
            SearchText = string.Empty;
            // Cleared through the field, so no change notification fires and no button lookup
            // starts.
            _selectedConnection = null;
            // Lowered before the refresh, since OnFilter would otherwise hide every row in
            // group-connections mode.
            _suppressFreshView = false;
            _view?.Refresh();
            // The watermark depends on IsContacts, so it is announced again with each reset.
            RaisePropertyChanged("SearchBoxWatermark");
        }

        #endregion
    }
}
