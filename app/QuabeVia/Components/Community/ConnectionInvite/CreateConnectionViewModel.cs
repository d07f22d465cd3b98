/*
 * Builds a tree of communities, firms and groups for creating connections from the server's group
 * list, filters it by the search text, and starts a chained invitation flow for a chosen group.
 * OnLoaded and a fresh login both run Initialize, which downloads the groups through
 * GetGroupAsync. It rebuilds Communities only when the serialized list differs from the last one
 * or when it is a login, and it attaches OnFirmFilter and OnGroupFilter to the default collection
 * views on the UI thread. OnSearch refreshes those views so the filters re-read SearchText.
 * CanInvite and OnInvite use MyGroups, which the login handler refills in place and which is also
 * passed to every GroupViewModel built here.
 */
using System.Windows.Data;
using MineTra.Contracts;
using Newtonsoft.Json;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using C9CallTypes.Intercom.Wpf.IntercomInvite;
    using DrameNix.Common.Components.ConnectionAmountControl;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.Components.RestCall;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Common.Events;
    using DrameNix.Common.Models;
    using DrameNix.Common.Models.Groups;
    using DrameNix.Common.ProductType;
    using DrameNix.Common.Wpf.Command;
    using QuabeVia.Components.Authentication.LoginServices;
    using QuabeVia.Components.GlobalSearch.ButtonCreation;
    using QuabeVia.Components.RequestInvitation;
    using QuabeVia.Search;
    using Prism.Commands;
    using Prism.Events;

    public class CreateConnectionViewModel : SelectableViewModelBase, ICreateConnectionViewModel
    {
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IConnectionCountController _connectionCountController;
        private readonly IMyConnectionsViewModel _connectionsViewModel;
        private readonly ISearchHelper _searchHelper;
        private readonly IRestCallService _restCallService;
        private readonly INotificationService _notificationService;
        private readonly IInvitationService _invitationService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IChainableService _chainableService;
        private readonly IEventAggregator _eventAggregator;
        private readonly INewConnectionViewModel _newConnectionWindowViewModel;
        readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Reassigned once per external community in Initialize, so it ends up holding the default
        /// view of the last community's Firms.
        /// </summary>
        private ICollectionView _collectionView;
        private FirmViewModel _selectedFirm;
        private bool _isStandardViewSelected;
        private FirmCommunityViewModel _selectedCommunity;
        /// <summary>
        /// JSON text of the group list the current tree was built from. It stays empty until the
        /// first successful build, which makes the first Initialize show the busy state.
        /// </summary>
        private string _groups;
        private string _searchText = string.Empty;
        private ObservableCollection<FirmCommunityViewModel> _communities;
        private ObservableCollection<Group> _myGroups;
        private bool _isMenuEnabled;
        private bool _isLoadingGroups;
        public CreateConnectionViewModel(IEventAggregator eventAggregator,
            INewConnectionViewModel newConnectionWindowViewModel,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService,
            IConnectionCountController connectionCountController,
            IIntercomInviteViewModel intercomInviteViewModel,
            IMyConnectionsViewModel connectionsViewModel,
            ISearchHelper searchHelper,
            IRestCallService restCallService,
            INotificationService notificationService,
            IInvitationService invitationService,
            ILoginDataManager loginDataManager,
            IDispatcherProvider dispatcherProvider,
            ITraderProductTypeService traderProductTypeService,
            IChainableService chainableService)
        {
            this.IntercomInviteViewModel = intercomInviteViewModel;
            this.TraderProductTypeService = traderProductTypeService;
            this._eventAggregator = eventAggregator;
            // The handler runs on a background thread, so OnLoginCompleted has to marshal any
            // change to MyGroups through the dispatcher.
            this._eventAggregator.GetEvent<LoginCompleted>().Subscribe(this.OnLoginCompleted, ThreadOption.BackgroundThread);
            this._newConnectionWindowViewModel = newConnectionWindowViewModel;
            this._userPreferenceCacheService = userPreferenceCacheService;
            this._searchHelper = searchHelper;
            this._restCallService = restCallService;
            this._notificationService = notificationService;
            this._invitationService = invitationService;
            this._loginDataManager = loginDataManager;
            this._dispatcherProvider = dispatcherProvider;
            this._chainableService = chainableService;
            this._userInfoCacheService = userInfoCacheService;
            this._connectionCountController = connectionCountController;
            this._connectionsViewModel = connectionsViewModel;
            this.Communities = new ObservableCollection<FirmCommunityViewModel>();
            this.MyGroups = new ObservableCollection<Group>();
            // CanInvite also writes the group's ToolTip, so every can-execute check updates the
            // reason shown to the user.
            this.InviteCommand = new RelayCommand<GroupViewModel>(this.OnInvite, this.CanInvite);
            this.SearchCommand = new DelegateCommand(this.OnSearch);
            this.SelectCommunityCommand = new DelegateCommand<FirmCommunityViewModel>(this.SelectCommunity);
            this._isStandardViewSelected = true;
            this.BusyText = "Loading...";
            _groups = string.Empty;
        }

        public bool IsLoadingGroups
        {
            get => _isLoadingGroups;
            set => this.SetProperty(ref _isLoadingGroups, value);
        }

        public bool IsMenuEnabled
        {
            get => _isMenuEnabled;
            set => this.SetProperty(ref _isMenuEnabled, value);
        }

        public ObservableCollection<Group> MyGroups
        {
            get => _myGroups;
            set => this.SetProperty(ref _myGroups, value);
        }

        public IIntercomInviteViewModel IntercomInviteViewModel { get; }
        public ITraderProductTypeService TraderProductTypeService { get; }

        public FirmViewModel SelectedFirm
        {
            get => _selectedFirm;
            set => this.SetProperty(ref _selectedFirm, value);
        }

        public ObservableCollection<FirmCommunityViewModel> Communities
        {
            get => _communities;
            set => this.SetProperty(ref _communities, value);
        }

        public ICommand SearchCommand { get; set; }
        public FirmCommunityViewModel SelectedCommunity
        {
            get => _selectedCommunity;
            set => this.SetProperty(ref _selectedCommunity, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => this.SetProperty(ref _searchText, value);
        }

        public ICommand InviteCommand { get; set; }
        public ICommand SelectCommunityCommand { get; set; }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // The task from Initialize is discarded, so OnLoaded returns before the groups are
            // downloaded.
            Initialize();
        }

        private async Task Initialize(bool isLogin = false)
        {
            // BeginInvoke queues the intercom setup on the UI thread and does not wait for it, so
            // the download below starts at once.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                IntercomInviteViewModel.Initialize();
            }));
            var userInfoCacheLocal = _userInfoCacheService.Value;

            // The busy overlay shows only when no tree has been built yet; on later loads the
            // existing tree stays usable while the download runs.
            IsBusy = string.IsNullOrEmpty(_groups);
            IsMenuEnabled = !IsBusy;

            SearchText = string.Empty;

            var groupsResponse = await GetGroupAsync();
            // On failure the error is published and the UI is re-enabled, but _groups and
            // Communities keep their previous contents.
            if (!groupsResponse.IsSuccessStatusCode ||
                groupsResponse.Data == null)
            {
                _notificationService.Publish("Unable to download groups", NotificationLevel.Error, true, false, false);
                IsBusy = false;
                IsMenuEnabled = true;
                return;
            }
            var groups = groupsResponse.Data.ToList();
            var groups_json = JsonConvert.SerializeObject(groups);
            // An unchanged list returns early unless this is a login. For example, a second
            // OnLoaded that gets identical groups stops here, while Initialize(true) from
            // OnLoginCompleted rebuilds anyway.
            if (string.CompareOrdinal(groups_json, _groups) == 0 && isLogin == false)
            {
                IsBusy = false;
                IsMenuEnabled = true;
                return;
            }
            _groups = groups_json;

            IsBusy = true;
            IsMenuEnabled = false;

            SearchText = string.Empty;

            var communitieslist = new List<FirmCommunityViewModel>();
            // When the product type disallows external connections, the tree holds only the "My
            // Firm" community built below.
            if (TraderProductTypeService.CurrentProductType.AllowCreateExternalShoutRingConnection)
            {
                // Drops the user's own firm, then groups by the pair of community id and name, so
                // one id that arrives with two names gives two communities.
                var group =
                from g in groups
                where g.FirmId != userInfoCacheLocal.LoginInfo.FirmId
                group g by new { g.CommunityId, g.CommunityName } into grp
                select grp;

                foreach (var communities in group)
                {
                    var communityViewModel = new FirmCommunityViewModel
                    {
                        Id = communities.Key.CommunityId,
                        Name = communities.Key.CommunityName + " Community",
                        IsExpanded = false,
                        FirmsFound = true
                    };

                    var firmsList = new List<FirmViewModel>();
                    // Splits one community's groups into firms keyed by id and name, ordered by
                    // firm name.
                    var firms = from f in communities
                                where f.CommunityId == communityViewModel.Id
                                group f by new { f.FirmId, f.FirmName } into grp2
                                orderby grp2.Key.FirmName
                                select grp2;

                    foreach (var firm in firms)
                    {
                        if (firm.Key.FirmId != userInfoCacheLocal.LoginInfo.FirmId) 
                        {
                            var firmViewModel = new FirmViewModel
                            {
                                Id = firm.Key.FirmId,
                                Name = firm.Key.FirmName,
                                IsNew =
                                    DateTime.Today.Subtract(firm.Select(x => x.CreatedOn).Min())
                                        .Days <
                                    14,
                                Groups =
                                    new ObservableCollection<GroupViewModel>(
                                        firm.Select(
                                            x => new GroupViewModel(x, MyGroups, userInfoCacheLocal, _invitationService, firm.Key.FirmId)).
                                            OrderBy(g => g.Name))
                            };

                            firmsList.Add(firmViewModel);
                            // Invoke runs synchronously on the UI thread because WPF collection
                            // views belong to that thread; each firm's group view gets
                            // OnGroupFilter.
                            _dispatcherProvider.Dispatcher.Invoke(() =>
                            {
                                var groupsView = CollectionViewSource.GetDefaultView(firmViewModel.Groups);
                                groupsView.Filter += this.OnGroupFilter;
                            });
                        }
                    }

                    communityViewModel.Firms = new ObservableCollection<FirmViewModel>(firmsList);
                    communitieslist.Add(communityViewModel);
                    // Each community's firm view gets OnFirmFilter, which is what OnSearch's
                    // refresh relies on.
                    _dispatcherProvider.Dispatcher.Invoke(() =>
                    {
                        _collectionView = CollectionViewSource.GetDefaultView(communityViewModel.Firms);
                        _collectionView.Filter += this.OnFirmFilter;
                    });
                }
            }

            var myGroup = from g in groups
                          where g.FirmId == userInfoCacheLocal.LoginInfo.FirmId
                          select g;

            // "My Firm" holds a single firm built from the login info with only the user's own
            // groups, and it is always added last. Its views get no filter here.
            var myFirmCommunity = new FirmCommunityViewModel
            {
                Id = -100,
                Name = "My Firm",
                Firms = new ObservableCollection<FirmViewModel>
                {
                    new()
                    {
                        Id = userInfoCacheLocal.LoginInfo.FirmId,
                        Name = userInfoCacheLocal.LoginInfo.FirmName,
                        IsNew = false,
                        Groups =
                            new ObservableCollection<GroupViewModel>(
                                myGroup.Select(x => new GroupViewModel(x, MyGroups, userInfoCacheLocal, _invitationService, userInfoCacheLocal.LoginInfo.FirmId)).OrderBy(g => g.Name))
                    }
                }
            };

            communitieslist.Add(myFirmCommunity);
            Communities = new(communitieslist);
            // This is the first external community when one exists, otherwise "My Firm". The list
            // is never empty because myFirmCommunity was just added.
            var selectedCommunity = Communities.First();
            selectedCommunity.IsExpanded = true;
            SelectedCommunity = selectedCommunity;
            IsBusy = false;
            IsMenuEnabled = true;
        }

        private async Task<StatusResponse<Group>> GetGroupAsync()
        {
            // IsLoadingGroups brackets the request so the view can show group loading separately
            // from IsBusy.
            IsLoadingGroups = true;
            var requestData = new Dictionary<string, string>
            {
                { "cmd", "groupList" },
            };
            var response = await _restCallService.GetAsync<Group>(requestData, null);
            IsLoadingGroups = false;
            return response;
        }

        /// <summary>
        /// Only the tree is emptied; _groups keeps its JSON, so a later Initialize rebuilds only if
        /// the server list differs or it is a login.
        /// </summary>
        public void Clear()
        {
            Communities.Clear();
        }

        private bool CanInvite(GroupViewModel arg)
        {
            // The tooltip is cleared first so a reason from an earlier check doesn't stay on a
            // group that can now be invited.
            arg.ToolTip = null;

            // With no user info or general preferences, invites are disabled without a tooltip.
            if (_userInfoCacheService?.Value == null ||
                _userPreferenceCacheService?.General == null)
            {
                return false;
            }

            // A LimitInvitation value of 1 blocks invitations regardless of connection counts.
            if (_userPreferenceCacheService.General.LimitInvitation == 1)
            {
                arg.ToolTip = "Please contact your administrator \nas you do not have permissions to create a new invitation.";
                return false;
            }

            // A connection is internal when the target group's firm is the logged-in user's firm.
            var isInternalConnection =
                arg.FirmId == _userInfoCacheService.Value.LoginInfo.FirmId;
            // The controller gets the ids of all the user's groups and the target group id; an
            // empty result means no connection type can be created, and its status message becomes
            // the tooltip.
            if (_connectionCountController
                .GetPossibleConnectionTypesForCreation(
                    MyGroups.Select(g => g.GroupId.ToString()).ToList(),
                    arg.Id.ToString(),
                    isInternalConnection).Any() == false)
            {
                arg.ToolTip = _connectionCountController.GetStatusMessage(isInternalConnection, CallType.Intercom, CallType.GroupBroadcast);
                return false;
            }

            return true;
        }

        private void OnLoginCompleted(UserInfo a)
        {
            // Product types that don't display communities skip both the MyGroups reload and the
            // tree rebuild.
            if (!TraderProductTypeService.CurrentProductType.ShouldDisplayCommunity)
            {
                return;
            }

            // Nothing is reloaded when the login used cached data.
            if (_loginDataManager.LoggedInWithCachedData == false)
            {
                var requestData = new Dictionary<string, string>
                {
                    { "cmd", "group" },
                    { "action", "user" }
                };
                // MyGroups is refilled in place on the dispatcher, so groups built during this
                // reload, which Initialize starts without waiting for it, see the current groups.
                _restCallService.GetAsync<Group>(requestData, "Error getting userGroups").ContinueWith(_ =>
                {
                    var response = _.Result;
                    if (response.IsSuccessStatusCode && response.Data != null)
                    {
                        _dispatcherProvider.Dispatcher.Invoke(() =>
                        {
                            MyGroups.Clear();
                            foreach (var group in response.Data)
                            {
                                MyGroups.Add(group);
                            }
                        });
                    }
                });
                // Passing true forces a rebuild even when the group JSON has not changed since the
                // last build.
                _ = Initialize(true);
            }
        }

        public void OnLogOff()
        {
            // Only MyGroups is cleared; the community tree and _groups stay as they are.
            MyGroups.Clear();
        }

        private void OnSearch()
        {
            IsBusy = true;
            // Each Refresh re-runs OnFirmFilter for every firm in that view. The "My Firm" view
            // has no filter, so its refresh keeps all of its items.
            foreach (var firms in Communities.Select(x => x.Firms)) 
            {
                CollectionViewSource.GetDefaultView(firms).Refresh();
            }

            // The match on "MY FIRM" ignores case, so the own-firm community never takes part in
            // the search result selection.
            var communities = Communities.Where(x => x.Name.ToUpper() != "MY FIRM").ToList();
            foreach (var community in communities) 
            {
                // For an ObservableCollection, WPF's default view is a ListCollectionView, whose
                // Count counts only the items that pass the filter.
                var firmsView = (ListCollectionView) CollectionViewSource.GetDefaultView(community.Firms);
                community.FirmsFound = firmsView.Count > 0;
            }
            
            if (communities.Any()) 
            {
                // The first community with a match is expanded and selected; if none matched, the
                // first external community is used instead.
                var firstFoundCommunity = communities.FirstOrDefault(x => x.FirmsFound) ?? communities.First();
                firstFoundCommunity.IsExpanded = true;
                SelectedCommunity = firstFoundCommunity;
            }

            IsBusy = false;
        }

        private bool OnFirmFilter(object obj)
        {
            // The phrase comes from the search helper's rules, and all comparisons below are
            // against lowercased firm names, group names and cities.
            var searchPhrase = _searchHelper.ApplyFilterRules(SearchText);
            var firm = obj as FirmViewModel;
            if (firm != null)
            {
                // Below the helper's minimum length every firm passes and its group view is
                // refreshed, so OnGroupFilter lets all groups through again.
                if (searchPhrase.Length >= _searchHelper.MinimumCharactersForSearch)
                {
                    // With a minimum of 3, the phrase "lon" keeps a firm whose own name lacks it
                    // when one of its groups has the city "London".
                    var isGroupFound = firm.Groups.Any(x => x.Name.ToLower().Contains(searchPhrase) || x.City.ToLower().Contains(searchPhrase));
                    var isFirmFound = firm.Name.ToLower().Contains(searchPhrase);
                    if (isGroupFound == true && isFirmFound == false ) {
                        // When only groups match, the group view is refreshed so the non-matching
                        // groups disappear under the firm.
                        CollectionViewSource.GetDefaultView(firm.Groups).Refresh();
                    }
                    // IsFiltered is true only when neither the firm name nor any group matched.
                    firm.IsFiltered = !isFirmFound && isGroupFound != true;
                    IsLoadingGroups = false;

                    return isFirmFound || isGroupFound;
                }
                CollectionViewSource.GetDefaultView(firm.Groups).Refresh();
            }

            return true;
        }

        /// <summary>
        /// Matches the phrase against a group's name or city, ignoring case. Below the minimum
        /// length it keeps every group and leaves IsFiltered as it was.
        /// </summary>
        private bool OnGroupFilter(object obj)
        {
            var searchPhrase = _searchHelper.ApplyFilterRules(SearchText);
            var group = obj as GroupViewModel;
            if (group != null)
            {
                if (searchPhrase.Length >= _searchHelper.MinimumCharactersForSearch)
                {
                    group.IsFiltered = !group.Name.ToLower().Contains(searchPhrase.ToLower()) && !group.City.ToLower().Contains(searchPhrase.ToLower());

                    return group.Name.ToLower().Contains(searchPhrase.ToLower()) || group.City.ToLower().Contains(searchPhrase.ToLower());
                }
            }

            return true;
        }

        private void OnInvite(GroupViewModel group)
        {
            // Without user info no chain is started.
            if (_userInfoCacheService.Value == null)
            {
                return;
            }
            this.SearchText = string.Empty;
            // The chain is reset before the steps are added, so earlier steps don't pile up. The
            // steps run in order: choose call type, choose own group, load the target group's user
            // details, confirm.
            _chainableService.Reset();
            _chainableService.AddStep(new ButtonCreationChooseCallTypeChainable())
                             .AddStep(new ButtonCreationChooseSelfGroupChainable())
                             .AddStep(new ButtonCreationLoadTargetGroupUserDetailChainable(_restCallService, this._notificationService))
                             .AddStep(new ButtonCreationConfirmationChainable());

            // Each of the user's groups becomes a selectable own group, with the first letter of
            // its name as its short label; an empty GroupName would make Substring throw.
            var groups = MyGroups.Select(g => new ButtonCreationFirmGroup(g.GroupId.ToString(), g.GroupName, g.City, g.GroupName.Substring(0, 1), g.FirmName, g.FirmId.ToString(), null, true))
                .ToList();

            // The user's initials come from the first letter of the first name and of the last
            // name, so both must be non-empty.
            var self = new ButtonCreationUser(_userInfoCacheService.Value.LoginInfo.UserId.ToString(),
                _userInfoCacheService.Value.LoginInfo.FirmName,
                _userInfoCacheService.Value.LoginInfo.FirstName + " " + _userInfoCacheService.Value.LoginInfo.LastName,
                _userInfoCacheService.Value.LoginInfo.FirstName.Substring(0, 1) + _userInfoCacheService.Value.LoginInfo.LastName.Substring(0, 1),
                string.Empty,
                groups);

            // The target group starts with an empty user list and is flagged internal when its
            // firm is the user's own firm.
            var otherUserGroup = new ButtonCreationFirmGroup(group.Id.ToString(), group.Name, group.City, group.Name.Substring(0, 1), group.FirmName, group.FirmId.ToString(), new List<string>(),
                group.FirmId == _userInfoCacheService.Value.LoginInfo.FirmId);

            // CallType.None leaves the call type open for the first step of the chain to choose.
            _chainableService.Launch(new ButtonCreationParameter(self, null, null, otherUserGroup,
                group.FirmId == _userInfoCacheService.Value.LoginInfo.FirmId, CallType.None));
        }

        private void SelectCommunity(FirmCommunityViewModel community)
        {
            SelectedCommunity = community;
            // Picking "My Firm", in any letter case, also selects its only firm; other communities
            // leave SelectedFirm unchanged.
            if (SelectedCommunity.Name.ToUpper() == "MY FIRM") 
            {
                SelectedFirm = SelectedCommunity.Firms.First();
            }
        }

        /// <summary>
        /// Starts true from the constructor and is not changed anywhere else in this class.
        /// </summary>
        public bool IsStandardViewSelected
        {
            get => _isStandardViewSelected;
            set => this.SetProperty(ref _isStandardViewSelected, value);
        }
    }
}
