/*
 * Downloads the group list from the REST service and builds a tree of communities, each holding
 * firms, each holding groups, plus a last "My Firm" node with the groups of the user's own firm.
 * The tree is rebuilt when the view loads and after a login that did not use cached data; a
 * serialized copy of the previous download lets a reload skip rebuilding when nothing changed.
 * Search re-runs WPF collection-view filters that match the search text against firm names, group
 * names and cities. Inviting first checks permission and connection limits, then hands the chosen
 * group to the new-connection window view model and publishes a request to open that window.
 */
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using MineTra.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Search;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class CreateConnectionViewModel   : SelectableViewModelBase, ICreateConnectionViewModel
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
        private readonly IEventAggregator _eventAggregator;
        private readonly INewConnectionViewModel _newConnectionWindowViewModel;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Default view of the firms of the last community built; each community's firm view
        /// receives the firm filter while the tree is built.
        /// </summary>
        private ICollectionView _collectionView;
        private FirmViewModel _selectedFirm;
        private bool _isStandardViewSelected ;
        private FirmCommunityViewModel _selectedCommunity;
        private bool _isBusy;
        private string _busyText;
        /// <summary>
        /// JSON of the last downloaded group list; it is empty until the first successful load,
        /// which is what makes that first load show the busy state.
        /// </summary>
        private string _groups;
        private ObservableCollection<FirmCommunityViewModel> _communities;
        /// <summary>
        /// The user's own groups; the same instance is passed to every GroupViewModel and to the
        /// new-connection window, so the login handler refills it in place.
        /// </summary>
        private ObservableCollection<Group> _myGroups;
        private bool _isMenuEnabled;
        private string _searchText = string.Empty;

        public bool IsMenuEnabled
        {
            get { return _isMenuEnabled; }
            set { SetProperty(ref _isMenuEnabled, value); }
        }

        public ObservableCollection<Group> MyGroups
        {
            get { return _myGroups; }
            set { SetProperty(ref _myGroups, value); }
        }

        public IIntercomInviteViewModel IntercomInviteViewModel { get; }= null;

        public CreateConnectionViewModel(IEventAggregator eventAggregator,  INewConnectionViewModel newConnectionWindowViewModel, 
		   IUserPreferenceCacheService userPreferenceCacheService, IUserInfoCacheService userInfoCacheService, IConnectionCountController connectionCountController,
		   IIntercomInviteViewModel intercomInviteViewModel, IMyConnectionsViewModel connectionsViewModel, ISearchHelper searchHelper, IRestCallService restCallService,
           INotificationService notificationService, IInvitationService invitationService, ILoginDataManager loginDataManager, IDispatcherProvider dispatcherProvider)
        {
            IntercomInviteViewModel = intercomInviteViewModel;
            _eventAggregator = eventAggregator;
            // The handler runs on a background thread, so it changes MyGroups through the
            // dispatcher.
            _eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted, ThreadOption.BackgroundThread);
            _newConnectionWindowViewModel = newConnectionWindowViewModel;
            _userPreferenceCacheService = userPreferenceCacheService;
            _searchHelper = searchHelper;
            _restCallService = restCallService;
            _notificationService = notificationService;
            _invitationService = invitationService;
            _loginDataManager = loginDataManager;
            _dispatcherProvider = dispatcherProvider;
            _userInfoCacheService= userInfoCacheService;
            _connectionCountController = connectionCountController;
            _connectionsViewModel = connectionsViewModel;
            Communities = new ObservableCollection<FirmCommunityViewModel>();
            MyGroups=new ObservableCollection<Group>();
            // CanInvite also writes the reason for a refusal into the group's tooltip.
            InviteCommand = new RelayCommand<GroupViewModel>(OnInvite, CanInvite);
            SearchCommand = new DelegateCommand(OnSearch);
            SelectCommunityCommand = new DelegateCommand<FirmCommunityViewModel>(SelectCommunity);
            _isStandardViewSelected = true;
            BusyText = "Loading...";
            _groups = string.Empty;
        }

        public FirmViewModel SelectedFirm
        {
            get => _selectedFirm;
            set => SetProperty(ref _selectedFirm, value);
        }

        public ObservableCollection<FirmCommunityViewModel> Communities
        {
            get => _communities;
            set => SetProperty(ref _communities, value);
        }

        public ICommand SearchCommand { get; set; }

        public FirmCommunityViewModel SelectedCommunity
        {
            get => _selectedCommunity;
            set => SetProperty(ref _selectedCommunity, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public ICommand InviteCommand { get; set; }

        public ICommand SelectCommunityCommand { get; set; }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string BusyText
        {
            get => _busyText;
            set => SetProperty(ref _busyText, value);
        }

        /// <summary>
        /// Every load starts a reload without awaiting it; an unchanged list makes that reload
        /// return early.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            Initialize();
        }

        /// <summary>
        /// Rebuilds the community tree from a fresh download; isLogin forces the rebuild even when
        /// the data matches the previous download, so the new GroupViewModels get the current user
        /// info.
        /// </summary>
        private async Task Initialize(bool isLogin = false)
        {
             // Queued on the UI thread without waiting, so the download below starts right away.
             _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => IntercomInviteViewModel.Initialize()));
            var userInfoCacheLocal = _userInfoCacheService.Value;
            // Only the first load blocks the menu; on later visits the existing tree stays usable
            // while the refresh runs.
            IsBusy = string.IsNullOrEmpty(_groups);
            IsMenuEnabled = !IsBusy;
            SearchText = string.Empty;
            var response = await GetGroupAsync();
            // On failure the existing communities are left in place and the UI is re-enabled.
            if (!response.IsSuccessStatusCode || response.Data == null)
            {
                _notificationService.Publish("Unable to download groups", NotificationLevel.Error);
                IsBusy = false;
                IsMenuEnabled = true;
                return;
            }
            var result = response.Data.ToList();
            // Comparing serialized text gives a cheap equality check: the same groups in the same
            // order yield identical JSON, and the method returns without touching the tree.
            var serialized = JsonConvert.SerializeObject(result);
            if (string.CompareOrdinal(serialized, _groups) == 0 && !isLogin)
            {
                IsBusy = false;
                IsMenuEnabled = true;
                return;
            }
            _groups = serialized;
            //In case the user navigated back before the list has changed.
            IsBusy = true;
            IsMenuEnabled = false;
            SearchText = string.Empty;
            var list = new List<FirmCommunityViewModel>();
            // Rows of other firms are grouped by the pair of community id and name; for example,
            // three rows with community 5 named "North" become one node named "North Community".
            foreach (var communityGroup in result.Where(x => x.FirmId != userInfoCacheLocal.LoginInfo.FirmId).GroupBy(x => new { x.CommunityId, x.CommunityName }))
            {
                var c = new FirmCommunityViewModel
                {
                    Id = communityGroup.Key.CommunityId,
                    Name = communityGroup.Key.CommunityName + " Community",
                    IsExpanded = false,
                    FirmsFound = true
                };
                var firms = new List<FirmViewModel>();
                // Sorting by firm name before grouping makes the firms appear in alphabetical
                // order within the community.
                foreach (var firmGroup in communityGroup.Where(x => x.CommunityId == c.Id).OrderBy(x => x.FirmName).GroupBy(x => new { x.FirmId, x.FirmName }))
                {
                    if (firmGroup.Key.FirmId != userInfoCacheLocal.LoginInfo.FirmId)
                    {
                        var f = new FirmViewModel
                        {
                            Id = firmGroup.Key.FirmId,
                            Name = firmGroup.Key.FirmName,
                            IsNew = DateTime.Today.Subtract(firmGroup.Min(x => x.CreatedOn)).Days < 14,
                            Groups = new ObservableCollection<GroupViewModel>(
                                firmGroup
                                    .Select(x => new GroupViewModel(x, MyGroups, userInfoCacheLocal, _invitationService))
                                    .OrderBy(g => g.Name))
                        };
                        firms.Add(f);
                        // The default view is fetched and filtered on the UI thread; Invoke waits,
                        // so the filter is attached before the firm is shown.
                        _dispatcherProvider.Dispatcher.Invoke(() =>
                        {
                            ICollectionView view = CollectionViewSource.GetDefaultView(f.Groups);
                            view.Filter += OnGroupFilter;
                        });
                    }
                }
                c.Firms = new ObservableCollection<FirmViewModel>(firms);
                list.Add(c);
                _dispatcherProvider.Dispatcher.Invoke(() =>
                {
                    _collectionView = CollectionViewSource.GetDefaultView(c.Firms);
                    _collectionView.Filter += OnFirmFilter;
                });
            }
            // The user's own firm is collected into a synthetic node with Id -100 that is always
            // added last, so the list is never empty.
            var my = result.Where(x => x.FirmId == userInfoCacheLocal.LoginInfo.FirmId);
            // No filter is attached to this node's collections, so search never narrows the user's
            // own firm.
            var myFirm = new FirmCommunityViewModel
            {
                Id = -100,
                Name = "My Firm",
                Firms = new ObservableCollection<FirmViewModel>
                {
                    new FirmViewModel
                    {
                        Id = userInfoCacheLocal.LoginInfo.FirmId,
                        Name = userInfoCacheLocal.LoginInfo.FirmName,
                        IsNew = false,
                        Groups = new ObservableCollection<GroupViewModel>(my.Select(x => new GroupViewModel(x, MyGroups, userInfoCacheLocal, _invitationService)).OrderBy(g => g.Name))
                    }
                }
            };
            list.Add(myFirm);
            // Replacing the whole collection gives bindings a single change instead of one per
            // community.
            Communities = new ObservableCollection<FirmCommunityViewModel>(list);
            // When no other community exists, this is the "My Firm" node.
            var first = Communities.First();
            first.IsExpanded = true;
            SelectedCommunity = first;
            IsBusy = false;
            IsMenuEnabled = true;
        }

        private async Task<StatusResponse<Group>> GetGroupAsync()
        {
            var queryParams = new Dictionary<string, string>
            {
                {"cmd", "groupList"},
            };
            // Sends cmd=groupList and returns the raw status response; Initialize checks its
            // status and data.
            return await _restCallService.GetAsync<Group>(queryParams);
        }

        public void Clear()
        {
            Communities.Clear();
        }

        /// <summary>
        /// The tooltip is reset first so a reason from an earlier evaluation does not linger. A
        /// limit value of 1 blocks every invitation; otherwise the connection-count check depends
        /// on whether the user already belongs to the target group.
        /// </summary>
        private bool CanInvite(GroupViewModel arg)
        {
            arg.ToolTip = null;
            if (_userInfoCacheService?.Value == null || _userPreferenceCacheService?.General == null)
            {
                return false;
            }
            if (_userPreferenceCacheService.General.LimitInvitation == 1)
            {
                arg.ToolTip = "Please contact your administrator \nas you do not have permissions to create a new invitation.";
                return false;
            }
            // Membership needs both the firm id and the group id to match; a member group is
            // checked against the Outbound limit, any other against OutboundToCom.
            if (MyGroups.Any(x => x.FirmId == arg.Model.FirmId && x.GroupId == arg.Model.GroupId))
            {
                var status = _connectionCountController.GetStatus(CallType.Outbound);
                if (status != ResultStatus.Success)
                {
                    arg.ToolTip = _connectionCountController.GetStatusMessage(status);
                    return false;
                }
            }
            else
            {
                var status = _connectionCountController.GetStatus(CallType.OutboundToCom);
                if (status != ResultStatus.Success)
                {
                    arg.ToolTip = _connectionCountController.GetStatusMessage(status);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Skipped for the IntegrationHub application type and for logins that used cached data;
        /// otherwise it loads the user's groups and forces a tree rebuild.
        /// </summary>
        private void OnLoginCompleted(UserInfo a)
        {
            if (_userPreferenceCacheService.ApplicationType == ApplicationType.IntegrationHub)
            {
                return;
            }
            if (_loginDataManager.LoggedInWithCachedData)
            {
                return;
            }
            var queryParams = new Dictionary<string, string>
            {
                {"cmd", "group"},
                {"action", "user"},
            };
            // The user's own groups load in parallel with the group list and refill MyGroups in
            // place whenever they arrive, so GroupViewModels built earlier see the current groups.
            _restCallService.GetAsync<Group>(queryParams, "Error getting userGroups").ContinueWith(task =>
            {
                // ContinueWith runs after the request finishes, so Result is already available
                // here.
                var response = task.Result;
                if (response.IsSuccessStatusCode && response.Data != null)
                {
                    _dispatcherProvider.Dispatcher.Invoke(() =>
                    {
                        MyGroups.Clear();
                        foreach (var g in response.Data)
                        {
                            MyGroups.Add(g);
                        }
                    });
                }
            });
            // Started without waiting for the user's groups; the two requests run side by side.
            Initialize(true);
        }

        public void OnLogOff()
        {
            // Cleared in place, so the GroupViewModels and the new-connection window holding this
            // instance see it empty.
            MyGroups.Clear();
        }

        public bool IsStandardViewSelected
        {
            get => _isStandardViewSelected;
            set => SetProperty(ref _isStandardViewSelected, value);
        }

        /// <summary>
        /// Refreshing each firm view re-runs OnFirmFilter, which in turn refreshes group views;
        /// then each community records whether any firm survived. "My Firm" is excluded by a
        /// case-insensitive name check.
        /// </summary>
        private void OnSearch()
        {
            foreach (var x in Communities.Select(x => x.Firms))
            {
                CollectionViewSource.GetDefaultView(x).Refresh();
            }
            var result = Communities.Where(x => x.Name.ToUpper() != "MY FIRM").ToList();
            foreach (var c in result)
            {
                // The default view of an ObservableCollection is a ListCollectionView, whose Count
                // reflects only the items that pass the filter.
                var view = (ListCollectionView)CollectionViewSource.GetDefaultView(c.Firms);
                c.FirmsFound = view.Count>0;
            }
            if (result.Any())
            {
                // Expands the first community with matches, or the first community when none
                // matches. For example, if North has no matches and South has one, South is
                // selected.
                var firstCommunity = result.FirstOrDefault(x => x.FirmsFound) ?? result.First();
                firstCommunity.IsExpanded = true;
                SelectedCommunity = firstCommunity;
            }
        }

        /// <summary>
        /// When the phrase is shorter than the helper's minimum, every firm is shown and its group
        /// view is refreshed so all its groups reappear. Otherwise a firm is shown when its name,
        /// or any group's name or city, contains the phrase; these values are lowercased before the
        /// comparison.
        /// </summary>
        private bool OnFirmFilter(object obj)
        {
            var searchPhrase = _searchHelper.ApplyFilterRules(SearchText);
            if (obj is FirmViewModel ff)
            {
                if (searchPhrase.Length >= _searchHelper.MinimumCharactersForSearch)
                {
                    var groupFound = ff.Groups.Any(x => x.Name.ToLower().Contains(searchPhrase) || x.City.ToLower().Contains(searchPhrase));
                    var firmFound = ff.Name.ToLower().Contains(searchPhrase);
                    if (groupFound && !firmFound)
                    {
                        // A firm matched only through its groups refreshes its group view so only
                        // the matching groups show. For example, the search "oak" keeps firm
                        // "Smith" and shows only its group in "Oakland".
                        CollectionViewSource.GetDefaultView(ff.Groups).Refresh();
                        return true;
                    }
                    return firmFound || groupFound;
                }
                CollectionViewSource.GetDefaultView(ff.Groups).Refresh();
                return true;
            }
            return true;
        }

        /// <summary>
        /// Lowercases both the phrase and the group's name and city; a phrase below the minimum
        /// length, or an item that is not a group, passes.
        /// </summary>
        private bool OnGroupFilter(object obj)
        {
            var searchPhrase = _searchHelper.ApplyFilterRules(SearchText);
            if (obj is GroupViewModel gg)
            {
                if (searchPhrase.Length >= _searchHelper.MinimumCharactersForSearch)
                {
                    return (gg.Name.ToLower().Contains(searchPhrase.ToLower()) || gg.City.ToLower().Contains(searchPhrase.ToLower()));
                }
            }
            return true;
        }

        /// <summary>
        /// The window's view model is initialized before the open request is published, so the
        /// window opens with the chosen group, the user info and MyGroups.
        /// </summary>
        private void OnInvite(GroupViewModel group)
        {
            if (_userInfoCacheService.Value == null) return;
            SearchText = string.Empty;
            _newConnectionWindowViewModel.Initialize(_userInfoCacheService.Value, MyGroups, group.Model, this);
            _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(NewConnection));
        }

        private void SelectCommunity(FirmCommunityViewModel community)
        {
            SelectedCommunity = community;
            // The "My Firm" node holds exactly one firm, which becomes the selected firm.
            if (SelectedCommunity.Name.ToUpper() == "MY FIRM")
            {
                SelectedFirm = SelectedCommunity.Firms.First();
            }
        }
    }

    /// <summary>
    /// One community node in the tree; the synthetic "My Firm" node uses Id -100. FirmsFound is
    /// recalculated by each search.
    /// </summary>
    public class FirmCommunityViewModel : BindableBase
    {
        private bool _isExpanded;
        private bool _firmsFound;

        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public ObservableCollection<FirmViewModel> Firms { get; set; }

        public bool FirmsFound
        {
            get => _firmsFound;
            set => SetProperty(ref _firmsFound, value);
        }
    }

    public class FirmViewModel : BindableBase
    {
        private bool _isNew;

        public int Id { get; set; }

        public string Name { get; set; }

        
        public bool IsNew
        {
            get => _isNew;
            set => SetProperty(ref _isNew, value);
        }

        public bool IsExpanded
        {
            // Always reads false and ignores writes.
            get => false; set  {}
        }

        public ObservableCollection<GroupViewModel> Groups { get; set; }

        public DateTime CreatedOn { get; set; }
    }

    /// <summary>
    /// Wraps one Group for display and holds the shared MyGroups collection. The detail record is
    /// loaded on demand when the group is expanded.
    /// </summary>
    public class GroupViewModel : BindableBase
    {
        private readonly ObservableCollection<Group> _myGroups;
        private readonly UserInfo _userInfo;
        private readonly IInvitationService _invitationService;
        private Group _detail;
        private string _toolTip;

        public GroupViewModel(Group group, ObservableCollection<Group> myGroups, UserInfo userInfo,IInvitationService invitationService)
        {
            Model = group;
            Id = group.GroupId;
            Name = group.GroupName;
            City = group.City;
            _userInfo = userInfo;
            _invitationService = invitationService;
            _myGroups = myGroups;
            // The task from OnExpanded is discarded, so the command returns before the detail
            // arrives.
            ExpandedCommand = new DelegateCommand(() => { OnExpanded(); });
            NavigateCommand = new DelegateCommand<string>(OnNavigate);
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string City { get; set; }

        public bool CanInviteGroup
        {
            get
            {
                // Recomputed on every read, so it follows changes to the shared MyGroups; it is
                // true when the user belongs to any group whose community name matches this
                // group's.
                return _myGroups.Select(mgrp => mgrp.CommunityName).Contains(Model.CommunityName);
            }
        }

        public string ToolTip
        {
            get => _toolTip;
            set => SetProperty(ref _toolTip, value);
        }

        public Group Detail
        {
            get => _detail;
            set => SetProperty(ref _detail, value);
        }

        public bool IsExpanded { get; set; }

        public ICommand ExpandedCommand { get; set; }

        public ICommand NavigateCommand { get; set; }

        public Group Model { get; set; }

        private void OnNavigate(string stringUri)
        {
            // Only absolute URIs are opened; relative or malformed strings are ignored.
            if (Uri.TryCreate(stringUri, UriKind.Absolute, out var uri))
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri));
            }
        }

        private async Task OnExpanded()
        {
            // Cleared first so the detail from an earlier expansion is not shown while collapsed
            // or while loading.
            Detail = null;
            if (!IsExpanded || _userInfo == null)
            {
                return;
            }
            var response = await _invitationService.GetGroupAsync(Id, false);
            if (response.IsSuccessStatusCode && response.Data != null)
            {
                // Only the first returned record is kept.
                Detail = response.Data.FirstOrDefault();
            }
        }
    }

    /// <summary>
    /// Holding CTRL while clicking a checkbox toggles it between the null state and unchecked.
    /// </summary>
    public class IgnoreCheckBoxNullStateBehavior : System.Windows.Interactivity.Behavior<System.Windows.Controls.CheckBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // The handler is attached to PreviewMouseDown, so it runs before the checkbox handles
            // the click.
            AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseDown -= AssociatedObjectOnPreviewMouseUp;
        }

        /// <summary>
        /// With either Ctrl key down, a null state becomes unchecked and any other state becomes
        /// null; marking the event handled stops the normal toggle. Without Ctrl the click behaves
        /// normally.
        /// </summary>
        private void AssociatedObjectOnPreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                if (!AssociatedObject.IsChecked.HasValue)
                {
                    AssociatedObject.SetValue(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, false);
                }
                else
                {
                    AssociatedObject.SetValue(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, null);
                }
                e.Handled = true;
            }
        }
    }

}
