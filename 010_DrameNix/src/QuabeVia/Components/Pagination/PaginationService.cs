/*
 * Keeps the user's button layout: a favorite page plus an ordered list of numbered pages, each a
 * fixed-size grid of pagination items that wrap dial pad items such as buttons, groups, broadcast
 * clients, speed dials, extension appearances, intercom speed dials and pending buttons.
 * InitialiseAsync gathers the session's items into AllItems, then either migrates the older
 * category layout or maps the server layout (set by LoadPageLayoutAsync or InitData) onto pages,
 * placing leftover items in free spots and saving when anything moved. Most layout changes end in
 * UpdatePages, which replaces Pages, renumbers them, picks PageOne, refreshes in-page flags and
 * pushes the result to the float manager and the cloud hub. PageOne drives the rotating window of
 * DisplayedPages. SaveAsync turns the pages into protobuf DTOs and keeps the returned version and
 * timestamp for the next write.
 */
using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts.TouchSwitchDialPad;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Pbx.Contracts;
using C9CloudHub.Contracts.Models;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.PartialSave;
using DrameNix.Common.RequestInvitation;
using DrameNix.Common.UI;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.CloudSFU;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.IntercomSpeedDial.DynamicIntercom;
using QuabeVia.Components.IntercomSpeedDial.DynamicIntercom.UserInfoList;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.RequestAndInvite.Connections.Hoot;
using GongSolutions.Wpf.DragDrop;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using DrameNix.Common.DispatcherProvider;
using C9ButtonBoard.Contracts.Services;
using DrameNix.Common.Components.ConnectionAmountControl;
using QuabeVia.Components.IntercomSpeedDial;

namespace QuabeVia.Components.Pagination
{
    /// <summary>
    /// Bindable so views can observe page, window and item changes; Pages is the only member marked
    /// for data contract serialization.
    /// </summary>
    [DataContract]
    public class PaginationService : BindableBase, IPaginationService
    {
        private readonly ILogService       _logService;
        private readonly IButtonStore      _buttonStore;
        private readonly IGroupStore       _groupStore;
        private readonly IBroadcastService _broadcastService;
        private readonly IRestCallService  _restCallService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IProtobufService _protobufService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        /// <summary>
        /// Lazy so these services are resolved from the container on first use, not while this
        /// service is being constructed.
        /// </summary>
        private readonly Lazy<IButtonConnectionManager> _buttonConnectionManager;
        private readonly Lazy<IInvitationService> _invitationService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IPaginationLayoutEditService _paginationLayoutEditService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly INotificationService _notificationService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IShellVisibilityService _shellVisibilityService;
        private Lazy<IConnectionCountController> _connectionCountController;
        private Lazy<ILoginDataManager> _loginDataManager;
        private readonly ISfuService _sfuService;
        /// <summary>
        /// Regular pages in display order, without the favorite page; the Pages setter replaces
        /// this collection with a copy, so code that holds the old instance keeps a detached list.
        /// </summary>
        private ObservableCollection<IPage> _pages;
        /// <summary>
        /// Every pagination item created for the session, whether or not it currently sits in a
        /// page slot; removal and lookup by id start from here.
        /// </summary>
        private IList<IPaginationItem> _allItems;
        private IPage _pageOne;
        private IPage _pageTwo;
        /// <summary>
        /// Slot count of a regular page; ItemsToPages and MigrateSpeedDialsToPages divide by the
        /// literal 16.0, which gives the same page counts.
        /// </summary>
        public const int SpacesPerPage = 16;
        /// <summary>
        /// Slot count of the favorite page; CreateFavoritePage trims or pads to this size.
        /// </summary>
        public const int FavoritePageSpaces = 14;
        /// <summary>
        /// Layout received from the server at login; SetupSavedLayout, CreatePendingButtons,
        /// GetUnmappedCdtAppearances and PendingButtonCount read it, so it must be set before a
        /// non-migration InitialiseAsync, and OnLogOff clears it.
        /// </summary>
        private UserPages _pageLayoutAtLogin;
        /// <summary>
        /// Version and timestamp sent back with each save; they are refreshed from every successful
        /// load or save response.
        /// </summary>
        private int _version;
        private Google.Protobuf.WellKnownTypes.Timestamp _lastUpdated;
        private IPage _selectedPage;
        private IPage _favoritePage;
        /// <summary>
        /// Number of pages shown side by side; the PageOne setter writes this field directly so the
        /// NumberOfPagesDisplayed setter's resizing and logging do not run.
        /// </summary>
        private int _numberOfPagesDisplayed;
        /// <summary>
        /// The visible window of pages, starting at PageOne and wrapping round the end of the
        /// regular pages.
        /// </summary>
        private ObservableCollection<IPage> _displayedPages;
        /// <summary>
        /// Flat flex-mode list: a float placeholder at index 0 followed by the non-blank, non-float
        /// items of the favorite page and then of the regular pages.
        /// </summary>
        private ObservableCollection<IPaginationItem> _items;
        private IPaginationItem _locateItem;
        private readonly ICdtManager _cdtManager;

        /// <summary>
        /// The container is kept only inside the lazy factories; everything else is stored
        /// directly.
        /// </summary>
        public PaginationService(ILogService logService, 
                                 IButtonStore buttonStore,
                                 IGroupStore groupStore,
                                 IBroadcastService broadcastService,
                                 IRestCallService restCallService,
                                 IApplicationSizeService applicationSizeService,
                                 ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
                                 IApplicationSettingsCacheService applicationSettingsCacheService,
                                 INotificationService notificationService,
                                 IUserPreferenceCacheService userPreferenceCacheService,
                                 IProtobufService protobufService,
                                 IButtonBoardService buttonBoardService,
                                 ICloudHubService cloudHubService,
                                 IUserInfoCacheService userInfoCacheService,
                                 IDispatcherProvider dispatcherProvider,
                                 IPaginationLayoutEditService paginationLayoutEditService,
                                 IPaginationFloatManager paginationFloatManager,
                                 IDynamicIntercomService dynamicIntercomService,
                                 IShellVisibilityService shellVisibilityService,
                                 IContainerProvider container,
                                 ISfuService sfuService,
                                 ICdtManager cdtManager)
        {
            _logService = logService;
            ApplicationSizeService = applicationSizeService;
            _buttonStore = buttonStore;
            _groupStore = groupStore;
            _broadcastService = broadcastService;
            _restCallService = restCallService;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _protobufService = protobufService;
            _buttonBoardService = buttonBoardService;
            _dynamicIntercomService = dynamicIntercomService;
            _notificationService = notificationService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _shellVisibilityService = shellVisibilityService;
            _cloudHubService = cloudHubService;
            _userInfoCacheService = userInfoCacheService;
            _dispatcherProvider = dispatcherProvider;
            _paginationLayoutEditService = paginationLayoutEditService;
            // The float manager must be the concrete PaginationFloatManager, since the cast on the
            // next line throws InvalidCastException otherwise; Init hands it the edit service and
            // this service.
            FloatManager = paginationFloatManager;
            ((PaginationFloatManager)FloatManager).Init(paginationLayoutEditService, this);
            _sfuService = sfuService;
            _cdtManager = cdtManager;
            _buttonConnectionManager = new Lazy<IButtonConnectionManager>(() => container.Resolve<IButtonConnectionManager>());   
            _invitationService = new Lazy<IInvitationService>(() => container.Resolve<IInvitationService>());
            _connectionCountController = new Lazy<IConnectionCountController>(() => container.Resolve<IConnectionCountController>());
            _loginDataManager = new Lazy<ILoginDataManager>(() => container.Resolve<ILoginDataManager>());
            // AllItems is created as an observable collection although typed as IList; OnLogOff
            // clears this same instance rather than replacing it.
            AllItems = new ObservableCollection<IPaginationItem>();
            _pages = new ObservableCollection<IPage>();
            DisplayedPages = new ObservableCollection<IPage>();

            // Paging from the UI passes false, while the cloud hub entry points pass their
            // caller's flag through to the cloud hub update.
            PageNextCommand = new DelegateCommand(() => PageNext(false));
            PagePreviousCommand = new DelegateCommand(() => PagePrevious(false));
        }

        /// <summary>
        /// Moves PageOne one step back, wrapping from the first page to the last. Example with five
        /// pages: index 0 becomes 4, index 3 becomes 2.
        /// </summary>
        private void PagePrevious(bool disableCloudHubModeCancel)
        {
            var indexOfPageOne = _pages.IndexOf(PageOne);

            if (indexOfPageOne == 0)
            {
                indexOfPageOne = _pages.Count - 1;
            }
            else
            {
                indexOfPageOne--;
            }

            UpdatePageOne(_pages[indexOfPageOne], disableCloudHubModeCancel);
        }

        /// <summary>
        /// Moves PageOne one step forward, wrapping from the last page to the first. Example with
        /// five pages: index 4 becomes 0, index 1 becomes 2.
        /// </summary>
        private void PageNext(bool disableCloudHubModeCancel)
        {
            var indexOfPageOne = _pages.IndexOf(PageOne);

            if (indexOfPageOne == _pages.Count - 1)
            {
                indexOfPageOne = 0;
            }
            else
            {
                indexOfPageOne++;
            }

            UpdatePageOne(_pages[indexOfPageOne], disableCloudHubModeCancel);
        }

        public IApplicationSizeService ApplicationSizeService { get; }

        public DelegateCommand PageNextCommand { get; }
        public DelegateCommand PagePreviousCommand { get; }

        /// <summary>
        /// Stops invitations and empties the session's items, pages, window, favorite page and
        /// floats so the next InitialiseAsync starts from empty; the stored version and timestamp
        /// stay until the next load or InitData.
        /// </summary>
        public void OnLogOff()
        {
            _invitationService.Value.Stop();
            _numberOfPagesDisplayed = 0;
            _pageLayoutAtLogin = null;
            AllItems.Clear();
            _pages.Clear();
            DisplayedPages.Clear();
            FavoritePage = null;
            FloatManager.Clear();
        }

        /// <summary>
        /// Moves the IsFirst flag from the old page to the new one, then rebuilds DisplayedPages as
        /// the window that starts at this page.
        /// </summary>
        public IPage PageOne
        {
            get { return _pageOne; }
            set
            {
                if (_pageOne != null)
                    _pageOne.IsFirst = false;

                SetProperty(ref _pageOne, value);

                if (_pageOne != null)
                    _pageOne.IsFirst = true;

                // The condition is tested before the count is recomputed: a window already at its
                // full, non-zero size is edited in place so bound views see single moves and
                // inserts; otherwise the collection is replaced.
                if (DisplayedPages.Count == NumberOfPagesDisplayed && DisplayedPages.Count > 0)
                {
                    // The count depends on how many regular pages exist, so it is recomputed on
                    // every change of PageOne.
                    _numberOfPagesDisplayed = ApplicationSizeService.Calculator.CalculateNumberOfPagesShouldBeDisplayed(_pages.Count);
                    RaisePropertyChanged(nameof(NumberOfPagesDisplayed));

                    var indexOfPageOne = _pages.IndexOf(PageOne);
                    // Rotation example: pages A,B,C,D,E with PageOne C and three displayed; Skip
                    // gives C,D,E, Take gives A,B, the union gives C,D,E,A,B and the final Take
                    // gives C,D,E. Union also drops a page reference that appears twice.
                    var futurePages = _pages.Skip(indexOfPageOne).Union(_pages.Take(indexOfPageOne)).Take(NumberOfPagesDisplayed).ToList();

                    // Walks backwards so removals do not shift the indexes still to be visited.
                    for (var i = DisplayedPages.Count - 1; i >= 0; i--)
                        if (!futurePages.Contains(DisplayedPages[i]))
                            DisplayedPages.RemoveAt(i);

                    // Each wanted page is moved or inserted into slot i, so after the loop the
                    // window holds the wanted pages in rotated order.
                    for (var i = 0; i < futurePages.Count; i++)
                    {
                        var index = DisplayedPages.IndexOf(futurePages[i]);
                        if (index != -1)
                            DisplayedPages.Move(index, i);
                        else
                            DisplayedPages.Insert(i, futurePages[i]);
                    }
                }
                else
                {
                    var indexOfPageOne = _pages.IndexOf(PageOne);
                    // Same rotation as above, without the limit, so every page is ordered starting
                    // from PageOne.
                    var previews = _pages.Skip(indexOfPageOne).Union(_pages.Take(indexOfPageOne)).ToList();
                    _numberOfPagesDisplayed = ApplicationSizeService.Calculator.CalculateNumberOfPagesShouldBeDisplayed(_pages.Count);
                    RaisePropertyChanged(nameof(NumberOfPagesDisplayed));
                    // Replacing the collection raises a change notification for DisplayedPages
                    // through SetProperty.
                    DisplayedPages = new ObservableCollection<IPage>(previews.Take(NumberOfPagesDisplayed));
                }

                // The last visible page carries IsLast; an empty window sets PageTwo to null.
                PageTwo = DisplayedPages.LastOrDefault();
            }
        }

        /// <summary>
        /// Moves the IsLast flag from the old page to the new one.
        /// </summary>
        public IPage PageTwo
        {
            get { return _pageTwo; }
            set
            {
                if (_pageTwo != null)
                    _pageTwo.IsLast = false;

                SetProperty(ref _pageTwo, value);

                if (_pageTwo != null)
                    _pageTwo.IsLast = true;
            }
        }

        public IPage FavoritePage
        {
            get { return _favoritePage; }
            set
            {
                SetProperty(ref _favoritePage, value);
            }
        }

        public IPage SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                SetProperty(ref _selectedPage, value);
            }
        }

        /// <summary>
        /// Notifies on every assignment, even of the same item, unlike the SetProperty-based
        /// properties that notify only on change.
        /// </summary>
        public IPaginationItem LocateItem
        {
            get { return _locateItem; }
            set
            {
                _locateItem = value;
                RaisePropertyChanged(nameof(LocateItem));
            }
        }

        public IPaginationFloatManager FloatManager { get; }

        public ObservableCollection<IPaginationItem> Items
        {
            get { return _items; }
            set {SetProperty(ref _items,value); }
        }

        /// <summary>
        /// The setter copies the sequence into a new observable collection; it does not touch the
        /// displayed window, which UpdatePages refreshes through PageOne.
        /// </summary>
        [DataMember]
        public IEnumerable<IPage> Pages
        {
            get { return _pages; }
            private set
            {
                _pages = new ObservableCollection<IPage>(value);
                RaisePropertyChanged(nameof(Pages));
            }
        }

        /// <summary>
        /// Favorite page first, then the regular pages in order; a null favorite page is yielded as
        /// null.
        /// </summary>
        public IEnumerable<IPage> AllPages
        {
            get
            {
                yield return FavoritePage;
                foreach (var page in Pages)
                {
                    yield return page;
                }
            }
        }

        /// <summary>
        /// When the count changes and the window size differs, the window grows or shrinks at its
        /// end to match. Example: window C,D, rotated list C,D,E,A,B, new count 3: E is appended.
        /// </summary>
        public int NumberOfPagesDisplayed
        {
            get { return _numberOfPagesDisplayed; }
            set
            {
                if (SetProperty(ref _numberOfPagesDisplayed, value) && DisplayedPages.Count != NumberOfPagesDisplayed)
                {
                    var indexOfPageOne = _pages.IndexOf(PageOne);
                    var previews = _pages.Skip(indexOfPageOne).Union(_pages.Take(indexOfPageOne)).ToList();

                    // Growing indexes the rotated list by the current window size, so the window
                    // must already be the leading part of that list and the count must not exceed
                    // the number of pages.
                    while (DisplayedPages.Count < NumberOfPagesDisplayed)
                        DisplayedPages.Add(previews[DisplayedPages.Count]);

                    while (DisplayedPages.Count > NumberOfPagesDisplayed)
                        DisplayedPages.RemoveAt(DisplayedPages.Count - 1);

                    PageTwo = DisplayedPages.LastOrDefault();

                    // The float manager is told which items are now visible after the window
                    // changed.
                    FloatManager.SetVisibleItems(GetVisibleItems().ToList());
                }

                // Written on every assignment, changed or not; it reports the count plus one
                // together with user and firm names from the user cache.
                _logService.Kpi($"Current number of displayed pages = {NumberOfPagesDisplayed+1} Username = {_userInfoCacheService.Value.UserName} Firm Name = {_userInfoCacheService.Value.LoginInfo.FirmName}");
            }
        }

        public IList<IPaginationItem> AllItems
        {
            get { return _allItems; }
            set { SetProperty(ref _allItems, value); }
        }

        /// <summary>
        /// Paging is possible only when some regular pages are outside the displayed window.
        /// </summary>
        public bool CanMove()
        {
            return DisplayedPages.Count < Pages.Count();
        }

        /// <summary>
        /// Moves SelectedPage one step forward when upDown is true and back when false, wrapping at
        /// both ends. The first call with nothing selected only selects PageOne. Example with four
        /// pages: selected index 3 forward gives 4, wrapped to 0.
        /// </summary>
        public void PageNavigation(bool upDown)
        {
            if (SelectedPage == null)
            {
                SelectedPage = PageOne;
                return;
            }

            var next = upDown;
            var start = _pages.IndexOf(SelectedPage);
            var target = next ? start + 1 : start - 1;

            while (true)
            {
                if (target == _pages.Count)
                {
                    target = 0;
                }
                else if (target < 0)
                {
                    target = _pages.Count - 1;
                }

                // Reaching the start index again means the whole ring was searched, and the
                // selection stays as it was.
                if (start == target)
                    break;

                var page = _pages[target];
                // Null entries in the page list are stepped over.
                if (page != null)
                {
                    SelectedPage = page;
                    break;
                }
                target = next ? target + 1 : target - 1;
            }
        }

        /// <summary>
        /// Order matters: the edit service and broadcast service are initialised first, then
        /// AllItems is filled, then the layout is built from those items, and only then are
        /// connections, invitations and the cloud hub started.
        /// </summary>
        public async Task InitialiseAsync()
        {
            _paginationLayoutEditService.Init(this);

            await _broadcastService.InitializeAsync();

            // The remote-flashing preference is pushed to both the button store and the cloud hub
            // before any items are created.
            _buttonStore.EnableRemoteActiveButtonFlashing = _userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing;
            _cloudHubService.UpdateEnableRemoteActiveButtonFlashing(_userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing);
            if (_broadcastService.Clients != null)
            {
                foreach (var client in _broadcastService.Clients)
                {
                    AllItems.Add(new PaginationItem(client, _paginationLayoutEditService));
                }
            }

            // Union removes a duplicate reference if one object is both a button and a group.
            foreach (var item in _buttonStore.Buttons.OfType<IDialPadItem>().Union(_groupStore.Groups))
            {
                AllItems.Add(new PaginationItem(item, _paginationLayoutEditService));
            }


            // Speed dials and extension appearances are collected only when an extension mode is
            // active.
            if (_speedDialExtensionManagerFactory.ExtensionMode != ExtensionMode.None)
            {
                foreach (var item in _speedDialExtensionManagerFactory.SpeedDials)
                {
                    AllItems.Add(new PaginationItem(item, _paginationLayoutEditService));
                }
                foreach (var item in _speedDialExtensionManagerFactory.Extensions.SelectMany(x => x.Appearances))
                {
                    AllItems.Add(new PaginationItem(item, _paginationLayoutEditService));
                }
            }
            
            foreach (var item in _dynamicIntercomService.SipSpeedDials)
            {
                AllItems.Add(new PaginationItem(item, _paginationLayoutEditService));
            }
            
            // True after a migration, or when SetupSavedLayout placed at least one item that the
            // saved layout did not list.
            bool savePageNeeded = default;
            if (_userInfoCacheService.Value.V3MigrationRequired)
            {
                await MigrateLayout();
                savePageNeeded = true;
            }
            else
            {
                savePageNeeded = SetupSavedLayout();
            }

            // A login from cached data never writes the layout back.
            if (savePageNeeded && !_loginDataManager.Value.LoggedInWithCachedData)
            {
                await SaveAsync(_pages);
            }

            // Union with the favorite page in front keeps favorites first; AddItemIntoFlexMode
            // relies on the placeholder inserted at index 0 below.
            var allpages = new List<IPage> { FavoritePage }.Union(_pages);
            Items = new ObservableCollection<IPaginationItem>(allpages.SelectMany(p =>
                    p.Items.Where(i => !i.IsBlank && !i.IsFloat).Select(i => i)));
            Items.Insert(0, new FloatPaginationItem(_paginationLayoutEditService));
            
            _shellVisibilityService.OnLoginCompleted();

            // Runs after the pages exist, so connections are attached to the final layout and
            // counts reflect it.
            _buttonConnectionManager.Value.SetConnectionToPage();
            _connectionCountController.Value.RefreshStatus();

            if (!_loginDataManager.Value.LoggedInWithCachedData)
            {
                _invitationService.Value.InvitationInvoke();
            }

            // Queued on the dispatcher and not awaited, so the cloud hub logon runs after the
            // current dispatcher work finishes.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => _cloudHubService.OnLogOn()));
        }
        /// <summary>
        /// A null DTO gives a blank favorite page. Otherwise at most 14 saved entries are resolved
        /// against the pool, which loses each match, and unresolved entries become float items.
        /// Example: 10 saved entries with 2 unresolved give 8 real items, 2 float items and 4
        /// padding floats.
        /// </summary>
        private IPage CreateFavoritePage(DrariRia.Dto.Page page, ICollection<IPaginationItem> unmappedPaginationItems)
        {
            IPage favPage;
            if (page == null)
            {
                favPage = QuabeVia.Components.Pagination.FavoritePage.CreateBlankFavoritePage(FavoritePageSpaces, _paginationLayoutEditService);
            }
            else
            {
                favPage = new FavoritePage(_paginationLayoutEditService)
                {
                    Items = new ObservableCollection<IPaginationItem>(page.Items.Take(FavoritePageSpaces).Select(
                        x => GetPaginationItem(
                                 x.ItemId,
                                 x.Type,
                                 unmappedPaginationItems
                             )
                             ?? new FloatPaginationItem(_paginationLayoutEditService)))
                };
            }

            // Favorite pages are padded with float items, whereas regular pages are padded with
            // blank items.
            if (favPage.Items.Count < FavoritePageSpaces)
                favPage.Items.AddRange(Enumerable.Range(0, FavoritePageSpaces - favPage.Items.Count).Select(x => new FloatPaginationItem(_paginationLayoutEditService)));

            return favPage;
        }

        /// <summary>
        /// Adds blank 16-slot pages until the list reaches MinimumPages. Example: minimum 3 with
        /// one page adds two; at or above the minimum nothing is added. Page numbers are assigned
        /// later by UpdatePages.
        /// </summary>
        public void MakeBlankPages(ICollection<IPage> pages)
        {
            int minimumBlankPages = ApplicationSizeService.MinimumPages - pages.Count;

            if (pages.Count < ApplicationSizeService.MinimumPages)
            {
                for (int pageIndex = 0; pageIndex < minimumBlankPages; pageIndex++)
                {
                    pages.Add(Page.CreateBlankPage(SpacesPerPage, _paginationLayoutEditService));
                }
            }
        }

        /// <summary>
        /// Requests the user's page layout with the command and action pair shared with SaveAsync,
        /// passing the caller's cancellation source through.
        /// </summary>
        public async Task<StatusResponse<UserPages>> LoadPageLayoutAsync(System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            var request = new Dictionary<string, string>
            {
                {"cmd","pages"},
                {"action","user"}
            };

            var result =  await _protobufService.GetAsync<UserPages>(request,
                                                         "Error on Deserializing result from UserPages Rest Call",
                                                          cancellationTokenSource: cancellationTokenSource);
            // On success the first returned layout becomes the login layout, and its version and
            // timestamp are kept for the next save; on failure nothing is stored. The result is
            // returned either way.
            if (result.IsSuccessStatusCode)
            {
                var serverUserPage = result.Data.First();
                _pageLayoutAtLogin = serverUserPage;
                _version = serverUserPage.Version;
                _lastUpdated = serverUserPage.LastUpdated;
            }

            return result;
        }

        /// <summary>
        /// Runs on the dispatcher; a target that is not one of the regular pages, including the
        /// favorite page, is ignored.
        /// </summary>
        public void SetPageFromCloudHub(IPage targetPage, bool disableModeChange = false)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Pages.Contains(targetPage))
                {
                    UpdatePageOne(targetPage, disableModeChange);
                }
            }));
        }

        /// <summary>
        /// Queued onto the dispatcher so paging requested by the cloud hub runs on the UI thread.
        /// </summary>
        public void GoPreviousPageFromCloudHub(bool disableModeChange)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => PagePrevious(disableModeChange)));
        }

        public void GoNextPageFromCloudHub(bool disableModeChange)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => PageNext(disableModeChange)));
        }

        /// <summary>
        /// Capacity is the free slots on the target page, or a whole page's 16 when there is no
        /// target, plus 16 for each page still allowed. Example: 5 free slots and 10 of 12 allowed
        /// pages gives 5 + 2 × 16 = 37.
        /// </summary>
        public bool CanFitAppearancesInLayout(IAppearanceExtension<IAppearance> extension, IPage targetPage)
        {
            var availablePage = targetPage?.AvailableSpace ?? SpacesPerPage;
            var freePagespaces = (ApplicationSizeService.MaximumPages - Pages.Count()) * SpacesPerPage;
            return extension.Appearances.Count() <= availablePage + freePagespaces;
        }

        /// <summary>
        /// Only CDT and PBX extensions are accepted; any other extension type throws
        /// ArgumentOutOfRangeException before the layout changes.
        /// </summary>
        public void AddExtensionToLayout(IAppearanceExtension<IAppearance> extension, IPage targetPage)
        {
            switch (extension)
            {
                case ICdtExtensionViewModel cdtExtension:
                    AssignCdtItemsToLayout(targetPage, cdtExtension);
                    break;
                case IPbxExtensionViewModel pbxExtension:
                    AssignPbxItemToPage(targetPage, pbxExtension);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(extension), extension, null);
            }

            
            // Renumbers the pages and republishes the layout; no save is made here.
            UpdatePages(Pages.ToList(), null, FavoritePage);
        }
        /// <summary>
        /// Fills the target page's blank slots with the extension's next appearances, then keeps
        /// adding blank pages while appearances remain. Each new page is inserted right after the
        /// page just filled, or at the front when that page is the favorite page; with no page, or
        /// one numbered zero or below, the new page is appended with a provisional number.
        /// </summary>
        private void AssignCdtItemsToLayout(IPage firstPage, ICdtExtensionViewModel cdtExtension)
        {
            var pages = Pages.ToList();
            var allPagesList = new List<IPage>() { FavoritePage }.Concat(pages).ToList();
            var page = firstPage;

            // The first call returns true when the page was null or ran out of room; the second
            // check ends the loop when no appearance remains for another page.
            while (AssignCdtItemsToPage(page, allPagesList, cdtExtension) && cdtExtension?.GetNextAppearance(allPagesList) != null)
            {
                var blankPage = Page.CreateBlankPage(SpacesPerPage, _paginationLayoutEditService);

                if (page != null && page.Number > 0)
                {
                    var indexToAdd = page.IsFavorite ? 0 : pages.IndexOf(page) + 1;
                    pages.Insert(indexToAdd, blankPage);
                }
                else
                {
                    blankPage.Number = pages.Count + 1;
                    pages.Add(blankPage);
                }

                page = blankPage;

                // Rebuilt so the next GetNextAppearance call receives a list that includes the
                // page just added.
                allPagesList = new List<IPage>() { FavoritePage }.Concat(pages).ToList();
            }

            // Assigning Pages replaces the collection; the appearances are then reordered across
            // all pages, favorite included.
            Pages = pages;
            RefreshCdtLineAppearances(AllPages.ToList());

        }

        /// <summary>
        /// Returns true when the page is null or has no space left, meaning another page is wanted,
        /// and false once the extension has no further appearance.
        /// </summary>
        private bool AssignCdtItemsToPage(IPage page, IList<IPage> allPages, ICdtExtensionViewModel extension)
        {
            if (page == null)
                return true;

            // ToList takes a snapshot, so Replace can change page.Items while the loop walks the
            // blank slots.
            var emptySpots = page.Items.ToList().Where(i => i.IsBlank);

            foreach (var spots in emptySpots)
            {
                if (page.AvailableSpace == 0)
                    return true;

                var appearanceForLayout = extension?.GetNextAppearance(allPages);

                if (appearanceForLayout == null)
                    return false;

                page.Replace(spots, new PaginationItem(appearanceForLayout, _paginationLayoutEditService));
            }

            return true;
        }
        /// <summary>
        /// Places the PBX extension's next appearance in the first blank slot of the target page.
        /// With no target a new blank page is appended; a target page without a blank slot gets
        /// nothing.
        /// </summary>
        private void AssignPbxItemToPage(IPage targetPage, IPbxExtensionViewModel pbxExtension)
        {
            var appearanceForLayout = pbxExtension.GetNextAppearance(AllPages);

            if (appearanceForLayout == null)
                return;

            var page = targetPage;

            if (page == null)
            {
                var pages = Pages.ToList();
                page = Page.CreateBlankPage(SpacesPerPage, _paginationLayoutEditService);
                page.Number = pages.Count + 1;
                pages.Add(page);
                Pages = pages;
            }

            var paginationItemBlank = page.Items.FirstOrDefault(x => x.IsBlank);

            if (paginationItemBlank == null)
                return;

            var paginationItem = new PaginationItem(appearanceForLayout, _paginationLayoutEditService);
            page.Replace(paginationItemBlank, paginationItem);
        }

        /// <summary>
        /// Works only for the CDT product. For each extension, slots holding its appearances are
        /// overwritten in page and slot order with that extension's items in AllItems order.
        /// Example: slots showing appearances 3,1,2 with AllItems holding 1,2,3 become 1,2,3. Slots
        /// beyond the number of items in AllItems are left unchanged.
        /// </summary>
        public void RefreshCdtLineAppearances(IList<IPage> allPages)
        {
            if (_userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.CDT)
                return;

            foreach (var extension in _cdtManager.Extensions)
            {
                // The counter runs across all pages for one extension, so numbering continues from
                // one page to the next.
                var i = 0;
                var replacement = AllItems.Where(p => p.Item is ICdtExtensionAppearanceModel a &&
                                                a.ExtensionViewModel == extension).ToList();

                if (!replacement.Any())
                    continue;

                foreach (var page in allPages.Where(p => p.Items.Any(x => !x.IsFloat && x.Item is ICdtExtensionAppearanceModel a && a.ExtensionViewModel == extension)))
                {
                    for (var y = 0; y < page.Items.Count; y++)
                    {
                        if (!page.Items[y].IsFloat && 
                            page.Items[y].Item is ICdtExtensionAppearanceModel paginationExtension && 
                            paginationExtension.ExtensionViewModel == extension && 
                            replacement.Count > i)
                        {
                            var newButton = replacement[i];
                            page.Items[y] = newButton;
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The item enters AllItems even when no page can take it. Placement tries the favorite
        /// page when it is targeted and has room, then the target regular page, then a new page if
        /// the maximum is not reached.
        /// </summary>
        public async Task AddItem(IDialPadItem item, IPage targetPage)
        {
            var newPaginationItem = new PaginationItem(item, _paginationLayoutEditService);
            AllItems.Add(newPaginationItem);

            //Add to favorite.
            if (targetPage != null && targetPage.IsFavorite && FavoritePage.FavoriteHasSpace())
            {
                FavoritePage.AddItem(newPaginationItem);
                UpdatePages(_pages, null, FavoritePage);
                _notificationService.Publish("Button added on Favorite Page.");
            }
            //Can add to current page
            else
            {
                // The target is looked up among regular pages by Equals, so a favorite target
                // without room ends up here and finds no match.
                var pageToAdd = Pages.FirstOrDefault(x => x.Equals(targetPage));
                if (pageToAdd != null && pageToAdd.HasSpace)
                {
                    pageToAdd.AddItem(newPaginationItem);
                    UpdatePages(_pages, null, FavoritePage);
                    _notificationService.Publish($"Button added on page {pageToAdd.Number}.");
                }
                //Can add to new Page
                else if (_pages.Count < ApplicationSizeService.MaximumPages)
                {
                    var newItem = new List<IPaginationItem> { newPaginationItem };
                    // ItemsToPages makes one page holding the item and 15 blanks; UpdatePages then
                    // renumbers and republishes.
                    _pages.AddRange(ItemsToPages(newItem));
                    UpdatePages(_pages, null, FavoritePage);
                    _notificationService.Publish("Button added on a new page.");
                }
            }

            // The warning comes from the connection count controller for the item's call type,
            // whether or not it was placed.
            var warningMessage = _connectionCountController.Value.GetWarningMessage(item.CallType);
            if(!string.IsNullOrEmpty(warningMessage))
            {
                _notificationService.Publish(warningMessage, NotificationLevel.Warning, timeout: TimeSpan.FromSeconds(8));
            }

            AddItemIntoFlexMode(newPaginationItem);
            _buttonConnectionManager.Value.SetConnectionToPage();

            // The save is awaited before the cloud hub is told about the new button.
            await SaveAsync(_pages);
            _cloudHubService.AddButton(item);
        }

        /// <summary>
        /// Finds the item's position among the non-blank, non-float items of the favorite and
        /// regular pages and inserts it one further into Items to allow for the placeholder.
        /// Example: the third placed item, index 2, goes to Items index 3. Items not on any page,
        /// or already listed, are skipped.
        /// </summary>
        private void AddItemIntoFlexMode(PaginationItem itemToAdd)
        {
            var pages = new List<IPage> { FavoritePage }.Union(_pages);
            var allItems = new List<IPaginationItem>(pages.SelectMany(p =>
                p.Items.Where(i => !i.IsBlank && !i.IsFloat).Select(i => i)));

            var buttonIndex = allItems.IndexOf(itemToAdd);
            if (buttonIndex != -1 && Items.IndexOf(itemToAdd) == -1)
            {
                buttonIndex = buttonIndex + 1;
                Items.Insert(buttonIndex, itemToAdd);
            }
        }

        /// <summary>
        /// The speed dial is removed from the extension manager, and the layout saved, only when a
        /// page slot held it.
        /// </summary>
        public async Task RemoveSpeedDial(string c9Ref)
        {
            if (RemoveItem(c9Ref, ItemType.Speeddial))
            {
                _speedDialExtensionManagerFactory.RemoveSpeedDial(c9Ref);
                UpdatePages(_pages, null, FavoritePage);
                await SaveAsync(_pages);
            }
        }

        /// <summary>
        /// Used when deleting a button.  It removes it from the button store.  It also removes all instances of the button from the pages.
        /// </summary>
        /// <param name="c9RefNum"></param>
        public async Task RemoveButton(string c9RefNum)
        {
            var button = _buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum == c9RefNum);
            if (button == null)
                return;

            // The layout is updated and saved only when the button occupied a page slot; the
            // button is torn down either way.
            if (RemoveItem(button.C9RefNum, ItemType.Button))
            {
                UpdatePages(_pages, null, FavoritePage);
                await SaveAsync(_pages);
            }
            
            // Teardown order: channel unsubscription, compliance termination, remote deletion
            // notice, removal from the store, board notification, then Dispose after every other
            // call that receives the button.
            button.UnsubscribeFromChannel();
            button.TerminateComplianceOnButtonDeletion();
            
            if (button is IRemoteStatusTracker remoteButton)
                remoteButton.RemoteButtonDeleted();

            _buttonStore.RemoveButton(button);
            _buttonBoardService.ButtonDeleted(button);
            button.Dispose();
        }

        /// <summary>
        /// Saves only when a page slot held the pending button.
        /// </summary>
        public async Task RemovePendingButton(string c9Ref)
        {
            if (RemoveItem(c9Ref, ItemType.PendingButton))
            {
                UpdatePages(_pages, null, FavoritePage);
                await SaveAsync(_pages);
            }
        }

        /// <summary>
        /// Only a CDT box-on wrapper with an underlying item is handled; any other input is
        /// ignored. The wrapper is registered with the cloud hub before it is placed.
        /// </summary>
        public void AddBoxOnWrapper(IDialPadItem boxOnItem, IDialPadItem speedDial, IPage targetPage)
        {
            //Depending on if the speed dial is given, will decide if in Reg mode or Expand mode
            
            if (boxOnItem is ICdtBoxOnDialPadItem wrapper && wrapper.Underlying != null)
            {
                _cloudHubService.AddButton(wrapper);

                //Expand Mode. Add to Speed dial instead
                if(speedDial != null)
                {
                    _buttonBoardService.AddBoxOn(wrapper, speedDial);
                    //To update the speed dials box-on boxes
                    var targetSpeedDialPaginationItem = AllItems.FirstOrDefault(i => i.Item == speedDial);
                    // The speed dial's existing slot is re-pointed at the box-on item, so it keeps
                    // its position instead of getting a new slot.
                    if(targetSpeedDialPaginationItem != null)
                    {
                        targetSpeedDialPaginationItem.Item = boxOnItem;
                    }

                    // Null when the slot is on the favorite page or missing, in which case
                    // UpdatePages keeps the current PageOne.
                    targetPage = Pages.FirstOrDefault(p => p.Items.Contains(targetSpeedDialPaginationItem));
                }
                else
                {
                    //Regular Mode
                    var newPaginationItem = new PaginationItem(wrapper, _paginationLayoutEditService);
                    //Add to favorite.

                    if (targetPage != null && targetPage.IsFavorite && FavoritePage.FavoriteHasSpace())
                    {
                        FavoritePage.AddItem(newPaginationItem);
                    }
                    //Can add to current page
                    else 
                    {
                        // Regular mode uses the page named in the wrapper's box-on info, not the
                        // caller's targetPage, unless that target is the favorite page.
                        var pageToAdd = Pages.FirstOrDefault(x => x.Equals(wrapper.Underlying.BoxOnInfo?.TargetPage));
                        if (pageToAdd != null && pageToAdd.HasSpace)
                        {
                            pageToAdd.AddItem(newPaginationItem);
                        }
                        else //Can add to new page
                        {
                            var newItem = new List<IPaginationItem> { newPaginationItem };
                            _pages.AddRange(ItemsToPages(newItem));
                            // The new page becomes PageOne once UpdatePages runs.
                            targetPage = _pages.LastOrDefault();
                        }
                    }

                    AllItems.Add(newPaginationItem);
                    AddItemIntoFlexMode(newPaginationItem);
                }
                _notificationService.Publish("Box-On added to button layout.");
                // Passing targetPage makes UpdatePages show that page first when it is set; no
                // save is made here.
                UpdatePages(_pages, targetPage, FavoritePage);
            }
        }

        /// <summary>
        /// Reverses AddBoxOnWrapper: with a speed dial, the wrapper's slot points back to the speed
        /// dial; without one, the wrapper leaves its page, AllItems and the flex list. The cloud
        /// hub is told in both cases.
        /// </summary>
        public void RemoveBoxOnWrapper(IDialPadItem boxOnItem, IDialPadItem speedDial)
        {
            if (boxOnItem is ICdtBoxOnDialPadItem wrapper && wrapper.Underlying != null)
            {
                var wrapperButton = AllItems.FirstOrDefault(x => x.Item == wrapper);

                if (wrapperButton != null)
                {
                    if (speedDial != null)
                    {
                        wrapperButton.Item = speedDial;
                        _buttonBoardService.RemoveBoxOn(wrapper, speedDial);
                    }
                        
                    else
                    {
                        // Regular pages are searched first and the favorite page last.
                        var foundPage = Pages.Union(new List<IPage> {FavoritePage})
                            .FirstOrDefault(p => p.Items.FirstOrDefault(i => i == wrapperButton) != null);
                        
                        if (foundPage != null)
                        {
                            AllItems.Remove(wrapperButton);
                            foundPage.DeleteItem(wrapperButton);
                        }

                        RemoveItemFromFlexMode(wrapperButton);
                    }
                }
                
                UpdatePages(_pages, null, FavoritePage);
                _cloudHubService.RemoveButton(wrapper);
            }
        }

        /// <summary>
        /// Matches the first AllItems entry with the same id and derived type, then removes it from
        /// AllItems and the flex list. Returns true only when a regular page, or else the favorite
        /// page (matched on id alone), held it, so callers save only then.
        /// </summary>
        private bool RemoveItem(string c9Ref, ItemType itemType)
        {
            var removed = false;
            var removeItem = AllItems.FirstOrDefault(
                x => x.Id == c9Ref && ConvertItemToType(x) == itemType);

            if (removeItem != null)
            {
                AllItems.Remove(removeItem);
                var foundPage = Pages.FirstOrDefault(p => p.Items.FirstOrDefault(i => i.Id == c9Ref && ConvertItemToType(i) == itemType) != null);
                if (foundPage != null)
                {
                    foundPage.DeleteItem(removeItem);
                    removed = true;
                }
                //Can be deleted from _favoritePage
                else if (FavoritePage.Items.FirstOrDefault(item => item.Id == c9Ref) != null)
                {
                    FavoritePage.DeleteItem(removeItem);
                    removed = true;
                }

                RemoveItemFromFlexMode(removeItem);
            }

            return removed;
        }

        private void RemoveItemFromFlexMode(IPaginationItem buttonToRemove)
        {
            Items.Remove(buttonToRemove);
        }

        /// <summary>
        /// True when any regular page has room, another page may be created, or the favorite page
        /// has room.
        /// </summary>
        public bool CanAddButton()
        {
            return Pages.Where(p => p.HasSpace).Any() ||
                   _pages.Count() < ApplicationSizeService.MaximumPages ||
                   FavoritePage.HasSpace;
        }

        /// <summary>
        /// Given a current page, only pages after it are searched. Example: current at index 2 of 5
        /// searches indexes 3 and 4. Without a free slot, a one-item page is appended to the passed
        /// list if the service's own page count is below the maximum.
        /// </summary>
        private bool TryAddItemToFirstAvailableSpot(IList<IPage> pages, IPaginationItem item, IPage curentPage = null)
        {
            var availablePage = curentPage == null
                ? pages.FirstOrDefault(p => p.HasSpace)
                : pages.Skip(pages.IndexOf(curentPage) + 1).FirstOrDefault(p => p.HasSpace);
            if (availablePage != null)
            {
                availablePage.AddItem(item);
                return true;
            }

            if (_pages.Count < ApplicationSizeService.MaximumPages)
            {
                var list = new List<IPaginationItem> { item };
                pages.AddRange(ItemsToPages(list));
                return true;
            }



            return false;
        }

        /// <summary>
        /// Keeps one extension's appearances together: the item goes into the first blank after the
        /// last same-extension appearance on the last page that has one. Otherwise later pages, or
        /// with no such page every page, are tried. Non-CDT items return false.
        /// </summary>
        private bool TryAddCdtAppearanceToNextAvailableSpot(IList<IPage> pages, IPaginationItem item)
        {
            var appearanceForLayout = item.Item as ICdtExtensionAppearanceModel;
            if (appearanceForLayout == null)
                return false;

            var lastPageWithSpace = pages.LastOrDefault(p => p.Items.Any(i => i.Item is ICdtExtensionAppearanceModel a && a.ExtensionViewModel.Id == appearanceForLayout.ExtensionViewModel.Id));

            if (lastPageWithSpace != null)
            {
                if (lastPageWithSpace.HasSpace)
                {
                    var lastExtensionAppearanceIndex = lastPageWithSpace.Items
                        .LastOrDefault(i => i.Item is ICdtExtensionAppearanceModel a && a.ExtensionViewModel.Id == appearanceForLayout.ExtensionViewModel.Id);
                    // Example: the extension's last appearance in slot 15 with blanks earlier
                    // gives Skip(16), no blank found, IndexOf(null) is -1, and the search moves to
                    // pages after this one.
                    var emptyIndex = lastPageWithSpace.Items.IndexOf(
                            lastPageWithSpace.Items
                            .Skip(lastPageWithSpace.Items.IndexOf(lastExtensionAppearanceIndex) + 1)
                            .FirstOrDefault(i => i.IsBlank));

                    if (emptyIndex == -1)
                        return TryAddItemToFirstAvailableSpot(pages, item, lastPageWithSpace);
                    
                    // The blank slot is overwritten in place rather than added through AddItem.
                    lastPageWithSpace.Items[emptyIndex] = item;
                    return true;
                }
                return TryAddItemToFirstAvailableSpot(pages, item, lastPageWithSpace);
            }

            return TryAddItemToFirstAvailableSpot(pages, item);
        }

        /// <summary>
        /// The favorite page is checked first. A slot matches on item id, or on a box-on wrapper
        /// whose speed dial has that reference number; null when no page matches.
        /// </summary>
        public IPage GetPage(string c9RefNum)
        {
            if (FavoritePage.Items.Any(i => i.Id == c9RefNum || (!i.IsFloat && i.Item is ICdtBoxOnDialPadItem wrapper && wrapper?.Underlying?.BoxOnInfo?.SpeedDial?.C9RefNum == c9RefNum)))
                return FavoritePage;

            return Pages.FirstOrDefault(x => x.Items.Any(i => i.Id == c9RefNum
                                                              || (!i.IsFloat && i.Item is ICdtBoxOnDialPadItem wrapper
                                                                             && wrapper?.Underlying?.BoxOnInfo?.SpeedDial?.C9RefNum ==
                                                                             c9RefNum)));
        }

        /// <summary>
        /// Sets up Layout using saved local file
        /// </summary>
        /// <returns>Returns true if a new page and/or button was added</returns>
        private bool SetupSavedLayout()
        {
            // The saved layout is logged as JSON before mapping.
            _logService.Info($"Setting up Layout. Saved Layout: {_pageLayoutAtLogin.Pages.ToJson()}");

            //Creates a placeholder invitation and use it to create and pending button.
            CreatePendingButtons();

            //Contains Buttons, Speed dials, Sip speed dials
            var unmappedPaginationItems = AllItems.Where(x => !(x.Item is ICdtExtensionAppearanceModel)).ToList();
            // CDT appearances enter the pool only for extensions the saved layout references, so
            // appearances of other extensions are not placed here.
            unmappedPaginationItems.AddRange(GetUnmappedCdtAppearances());

            // The favorite page is built first, so its entries take items from the pool before the
            // regular pages do.
            var favPage = CreateFavoritePage(_pageLayoutAtLogin.FavoritesPage, unmappedPaginationItems);

            var result = new List<IPage>();

            foreach (var page in _pageLayoutAtLogin.Pages)
            {
                // Each saved page keeps at most 16 entries. A resolved item leaves the pool, so an
                // item listed twice is placed once and the later reference becomes a blank.
                var p = new Page(_paginationLayoutEditService)
                {
                    Name = page.Name,
                    Items = new ObservableCollection<IPaginationItem>(page.Items.Take(SpacesPerPage).Select(
                        x => GetPaginationItem(
                                 x.ItemId,
                                 x.Type,
                                 unmappedPaginationItems
                             )
                             ?? new BlankPaginationItem(_paginationLayoutEditService)))
                };

                // Each saved entry yields exactly one slot, so the saved count equals the page's
                // count when computing the padding.
                if (p.Items.Count < SpacesPerPage)
                    p.Items.AddRange(Enumerable.Range(0, SpacesPerPage - page.Items.Count).Select(x => new BlankPaginationItem(_paginationLayoutEditService)));

                result.Add(p);

                _logService.Info($"Setting up Layout. {p.Name} created, Index {result.Count - 1}.");
            }

            var savePageNeeded = false;

            // Pages are topped up to the minimum before leftovers are placed, so leftovers can use
            // the new blank pages.
            MakeBlankPages(result);

            //If extension exists, unmappedPaginationItems will hold for unmapped Appearances.
            foreach (var item in unmappedPaginationItems)
            {
                // Items matching none of these cases stay off the pages.
                switch (item.Item)
                {
                    //IDialPadItem: Button
                    case IButtonDialPadItem button:
                        if (TryAddItemToFirstAvailableSpot(result, item))
                        {
                            _logService.Info($"Setting up Layout. Unmapped Button {button.C9RefNum} added to page.");
                            savePageNeeded = true;
                        }
                        else
                        {
                            // The button is toggled only when AllowFloat is false, so a button
                            // that already allows floating is left as it is.
                            if(!button.AllowFloat)
                            { 
                                button.ToggleFloat();
                            }

                            _logService.Error($"No space to add button to Layout. ID: {button.C9RefNum}. Button subscribed and set to float.");
                        }
                        break;

                    case ISipDynamicIntercomSpeedDialModel sipDynamicIntercomSpeedDialModel:
                        if (TryAddItemToFirstAvailableSpot(result, item))
                        {
                            _logService.Info($"Setting up Layout. Unmapped Button {sipDynamicIntercomSpeedDialModel.User.UserName} added to page.");
                            savePageNeeded = true;
                        }
                        else
                        {
                            _logService.Error($"No space to add button to Layout. ID: {sipDynamicIntercomSpeedDialModel.User.UserName}. Button subscribed and set to float.");
                        }
                        break;
                    // Speed dials the saved layout did not place are deleted, not relocated.
                    case ISpeedDialViewModel speedDial:
                        AllItems.Remove(item);
                        _speedDialExtensionManagerFactory.RemoveSpeedDial(speedDial.C9RefNum);
                        break;

                    //ICdtExtensionAppearanceModel: CDT Appearance
                    case ICdtExtensionAppearanceModel appearanceModel:
                        if (TryAddCdtAppearanceToNextAvailableSpot(result, item))
                        {
                            _logService.Info($"Setting up Layout. Unmapped Appearance {appearanceModel.C9RefNum} added to page.");
                            savePageNeeded = true;
                        }
                        else
                        {
                            _logService.Error($"No space to add cdt appearance to Layout. ID: {appearanceModel.C9RefNum}. Appearance set to float.");
                        }
                        break;
                }
            }

            // With no explicit first page, UpdatePages keeps the current PageOne if it is still
            // present, otherwise the first page.
            UpdatePages(result, null, favPage);

            return savePageNeeded;
        }

        /// <summary>
        /// Creates a pending button for each startup pending connection that the saved layout does
        /// not already list as a pending item and whose manner is neither private nor invite. Each
        /// is added to AllItems and registered with the cloud hub.
        /// </summary>
        private void CreatePendingButtons()
        {                                          
            // Both queries are deferred, so they are evaluated again for each connection checked
            // below.
            var pendingItems = _pageLayoutAtLogin
                .Pages
                .SelectMany(x => x.Items)
                .Where(item => item.Type == ItemType.PendingButton);
            var favoritePendingItems = _pageLayoutAtLogin
                .FavoritesPage
                ?.Items
                .Select(x => x)
                .Where(item => item.Type == ItemType.PendingButton);
            // Regular pages are compared case-insensitively and the favorite page with ordinal
            // comparison; manners are compared in lower case.
            var unappendedConnections = _buttonConnectionManager.Value.StartupPendingConnections
                .Where(x =>
                        !pendingItems.Any(item => string.Equals(item.ItemId, x.C9RefNum, StringComparison.InvariantCultureIgnoreCase))
                        && 
                        favoritePendingItems?.Any(item => string.Equals(item.ItemId, x.C9RefNum)) != true
                        && x.Manner?.ToLower() != HootManner.Private.ToString().ToLower()
                        && x.Manner?.ToLower() != HootManner.invite.ToString().ToLower()
                        );
            var pendingButtons = new List<IPendingButton>();
            foreach (var connectionViewModel in unappendedConnections)
            {
                pendingButtons.Add(new PendingButton(connectionViewModel.ToInvitationConnection(), _invitationService.Value));
            }

            AllItems.AddRange(pendingButtons.Select(btn => new PaginationItem(btn, _paginationLayoutEditService)));
            _cloudHubService.SetupButtons(pendingButtons);
        }

        //Finds a mapped Appearance purley for cdt extensions. This is due to if the cdt license goes off while app on
        private IEnumerable<IPaginationItem> GetUnmappedCdtAppearances()
        {
            // Appearances are returned only in NonPbxOnly mode when the extensions are CDT
            // extensions. An extension counts as mapped when any favorite or regular entry has the
            // Extensionappearance type and its id string.
            if (_speedDialExtensionManagerFactory.ExtensionMode != ExtensionMode.NonPbxOnly ||
                !(_speedDialExtensionManagerFactory.Extensions is IEnumerable<ICdtExtensionViewModel> extensions))
                return new List<IPaginationItem>();

            var mappedExtension = new List<ICdtExtensionViewModel>();

            foreach (var extension in extensions)
            {
                if (_pageLayoutAtLogin.FavoritesPage != null &&
                    _pageLayoutAtLogin.FavoritesPage.Items.Any(i => i.ItemId == extension.Id.ToString() && i.Type == ItemType.Extensionappearance))
                    mappedExtension.Add(extension);
                else if (_pageLayoutAtLogin.Pages.FirstOrDefault(x => x.Items.Any(i => i.ItemId == extension.Id.ToString() && i.Type == ItemType.Extensionappearance)) != null)
                    mappedExtension.Add(extension);
            }

            // The result is the appearances in AllItems whose extension is mapped; the query is
            // deferred until enumerated.
            return AllItems.Where(x => x.Item is ICdtExtensionAppearanceModel a && mappedExtension.Contains(a.ExtensionViewModel));
        }

        /// <summary>
        /// Empty ids return null, and callers put a blank or float item in that slot.
        /// </summary>
        private IPaginationItem GetPaginationItem(string paginationItemId, ItemType paginationItemType, ICollection<IPaginationItem> unMappedPaginationItems)
        {
            if (string.IsNullOrEmpty(paginationItemId))
                return null;

            // Appearance entries match on the extension id, because ConvertItemToId saves
            // appearances under their extension's id; other entries match on item id and derived
            // type.
            var mapppedPaginationItem = paginationItemType == ItemType.Extensionappearance
                ? unMappedPaginationItems.FirstOrDefault(i => i.Item is ICdtExtensionAppearanceModel a && a.ExtensionViewModel.Id.ToString() == paginationItemId)
                : unMappedPaginationItems.FirstOrDefault(i => i.Id == paginationItemId && ConvertItemToType(i) == paginationItemType);

            //Found in unmapped warehouse
            if (mapppedPaginationItem != null)
            {
                // Removal from the pool stops an item from filling two slots, and lets successive
                // entries with the same extension id take that extension's appearances one after
                // another.
                unMappedPaginationItems.Remove(mapppedPaginationItem);

                //Manual cefrefsh of licenses so on license changes unassigned appearances can flash
                if (mapppedPaginationItem.Item is ICdtExtensionAppearanceModel paginationItemAppearance)
                {
                    paginationItemAppearance.ExtensionViewModel.UpdateProvisionedStatus(true);
                }

                return mapppedPaginationItem;
            }

            _logService.Info($"Pagination item {paginationItemId} not found.");
            return null;
        }
        
        /// <summary>
        /// Builds the first layout from the older category layout: categories from REST if any hold
        /// items, else locally cached categories, else every button packed 16 to a page. Broadcast
        /// and speed dial pages follow; the caller saves the result.
        /// </summary>
        private async Task MigrateLayout()
        {
            _logService.Info("Pagination Migration Starting");
            var pages = new List<IPage>();
            var categories = await GetCategories();

            // REST categories are used only when the default or some named category has cached
            // items.
            if (categories != null && (categories.DefaultCategory.CachedItems.Any() || categories.Categories.Any(x => x.CachedItems.Any())))
            {
                _logService.Info($"Migrating from categories retireved from REST: {categories.ToJson()}");

                MigrateCategories(pages, categories.Categories, categories.DefaultCategory);
            }
            else if (_applicationSettingsCacheService.Categories.Any())
            {
                _logService.Info($"Migrating from categories retireved from local file: {_applicationSettingsCacheService.Categories.ToJson()}");

                MigrateCategories(pages,
                    _applicationSettingsCacheService.Categories,
                    _applicationSettingsCacheService.DefaultCategory);
            }
            else
            {
                var buttons = AllItems.Where(x => x.Item is IButtonDialPadItem).ToList();
                _logService.Info($"No categories to migrate. Migrating {buttons.Count} buttons.");
                pages.AddRange(ItemsToPages(buttons));
            }

            //Migrates Audio Broadcast to its own "Page"
            var channels = AllItems.Where(x => x.Item.CallType == CallType.GroupBroadcastClient).ToList();
            _logService.Info($"Migrating Audio Broadcast. {channels.Count} channels.");
            pages.AddRange(ItemsToPages(channels, "Broadcast"));

            // Speed dial pages go after the category and broadcast pages; leftovers are placed
            // into the pages built so far.
            pages.AddRange(MigrateSpeedDialsToPages(pages));

            //Blank Favorite Page
            var favPage = QuabeVia.Components.Pagination.FavoritePage.CreateBlankFavoritePage(FavoritePageSpaces, _paginationLayoutEditService);

            //makes up the minimum amount of pages, if required
            MakeBlankPages(pages);

            // No first page is passed, so the first page is shown unless the current PageOne is
            // still present.
            UpdatePages(pages, null, favPage);
        }

        /// <summary>
        /// Packs speed dials into pages named C2C, C2C 2 and so on. Each page takes the front of
        /// the pool, and GetPaginationItem removes every placed item, so the next page sees only
        /// the remainder.
        /// </summary>
        private IEnumerable<IPage> MigrateSpeedDialsToPages(List<IPage> pages)
        {
            var result = new List<IPage>();
            var unmappedSpeedDials = AllItems.Where(x => x.Item is ISpeedDialViewModel).ToList();
            _logService.Info($"Migrating Speed dials. {unmappedSpeedDials.Count} speed dials to be migrated.");
            // Example: 20 speed dials give ceiling of 1.25, two pages: 16 on the first, then 4
            // plus 12 blanks.
            var requiredPages = (int)Math.Ceiling(unmappedSpeedDials.Count / 16.0);
            _logService.Info($"Migrating Speed dials. {requiredPages} pages required.");

            for (int i = 0; i < requiredPages; i++)
            {
                // Page creation stops at the maximum, counting both new pages and the pages
                // already built for the migrated layout.
                if (result.Count + pages.Count >= ApplicationSizeService.MaximumPages)
                {
                    _logService.Info($"Migrating Speed dials. Pages reached maximum alowed");
                    break;
                }

                var itemsForpage = unmappedSpeedDials.Take(SpacesPerPage).ToList();
                var newPage = new Page(_paginationLayoutEditService)
                {
                    Name = i == 0 ? "C2C" : $"C2C {i + 1}",
                    Items = new ObservableCollection<IPaginationItem>(itemsForpage.Select(
                                sd => GetPaginationItem(
                                          sd.Id,
                                          ItemType.Speeddial,
                                          unmappedSpeedDials
                                      )
                                      ?? new BlankPaginationItem(_paginationLayoutEditService)))
                };

                // Pads the page to 16 slots with blanks.
                newPage.Items.AddRange(Enumerable.Range(0, SpacesPerPage - newPage.Items.Count)
                    .Select(x => new BlankPaginationItem(_paginationLayoutEditService)));
                result.Add(newPage);
                _logService.Info($"Migrating Speed dials. {newPage.Name} created.");
            }

            //If not enough space is available, they are added the first available spot
            if (unmappedSpeedDials.Any())
            {
                _logService.Info($"Migrating Speed dials. Unmapped speed dials. {unmappedSpeedDials.Count} speed dials to be added to first available page.");
                foreach (var unmappedSpeedDial in unmappedSpeedDials)
                {
                    // Leftovers go to the pages being built; any that still do not fit are deleted
                    // as speed dials.
                    if (!TryAddItemToFirstAvailableSpot(pages, unmappedSpeedDial))
                    {
                        _logService.Info($"Migrating Speed dials. Unmapped speed dial {unmappedSpeedDial.Item.C9RefNum}.");
                        AllItems.Remove(unmappedSpeedDial);
                        _speedDialExtensionManagerFactory.RemoveSpeedDial(unmappedSpeedDial.Item.C9RefNum);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each named category becomes one or more pages named after it, in category order,
        /// followed by the default category's pages. ToDictionary throws on two buttons with the
        /// same id.
        /// </summary>
        private void MigrateCategories(List<IPage> pages, IEnumerable<CategoryDTO> categories, CategoryDTO defaultCategory)
        {
            var unmappedButtons = AllItems.Where(x => x.Item is IButtonDialPadItem).ToDictionary(item => item.Id, item => item);
            _logService.Info($"Migrating from categories. Total of {unmappedButtons.Count} buttons to migrate");
            if(categories != null)
            { 
            foreach (var category in categories)
            {
                    pages.AddRange(ItemsToPages(
                        MapCategoryToPaginationItem(category.CachedItems, unmappedButtons),
                        category.Name));

                    _logService.Info($"Migrating from categories. {category.Name} migrated");
                }
            }
            // The default category also collects every button that no category listed.
            pages.AddRange(ItemsToPages(MapCategoryToPaginationItem(defaultCategory.CachedItems, unmappedButtons, true)));
            _logService.Info("Migrating from categories. Default category migrated");
        }

        /// <summary>
        /// Each entry is looked up by id among all items, not only buttons, and the first match is
        /// used. Matched ids leave the unmapped set, and missing ids are logged and skipped.
        /// </summary>
        private ICollection<IPaginationItem> MapCategoryToPaginationItem(IEnumerable<CategoryItemDTO> categoryCachedItems, IDictionary<string, IPaginationItem> unmappedButtons, bool isDefault = false)
        {
            var result = new List<IPaginationItem>();

            foreach (var categoryCachedItem in categoryCachedItems)
            {
                if (AllItems.Any(x => x.Id == categoryCachedItem.Id))
                {
                    var mapppedPaginationItem = AllItems.First(
                        x => x.Id == categoryCachedItem.Id);
                    result.Add(mapppedPaginationItem);
                    unmappedButtons.Remove(mapppedPaginationItem.Id);
                }
                else
                {
                    _logService.Info($"Migrating from categories. Item {categoryCachedItem.Id} not found. Will not be migrated to page.");
                }
            }

            // Only the default category appends the remaining unmapped buttons, after its own
            // listed items.
            if (isDefault && unmappedButtons.Any())
            {
                _logService.Info($"Migrating from categories. Adding {unmappedButtons.Count} unmapped buttons to default page.");
                result.AddRange(unmappedButtons.Values);
            }

            return result;
        }

        /// <summary>
        /// Splits items into consecutive 16-slot pages and pads the last one with blanks. Example:
        /// 35 items named Broadcast give ceiling of 2.19, three pages named Broadcast, Broadcast 2
        /// and Broadcast 3, the last with 3 items and 13 blanks. Empty input gives no pages.
        /// </summary>
        private IEnumerable<IPage> ItemsToPages(ICollection<IPaginationItem> items, string name = null)
        {
            var result = new List<IPage>();

            _logService.Info($"Migration. {items.Count} items to be migrated to pages. Name {name}");
            var required = (int)Math.Ceiling(items.Count / 16.0);

            _logService.Info($"Migration. {required} pages required.");
            for (int i = 0; i < required; i++)
            {
                var itemsForpage = items.Skip(SpacesPerPage * i).Take(SpacesPerPage);
                var newPage = new Page(_paginationLayoutEditService)
                {
                    Items = new ObservableCollection<IPaginationItem>(itemsForpage),
                    Name = string.IsNullOrEmpty(name) ? null : i == 0 ? name : $"{name} {i + 1}"
                };

                newPage.Items.AddRange(Enumerable.Range(0, SpacesPerPage - newPage.Items.Count).Select(x => new BlankPaginationItem(_paginationLayoutEditService)));
                result.Add(newPage);
                _logService.Info($"Migration. {newPage.Name} page created");
            }

            return result;
        }

        /// <summary>
        /// Saves a snapshot of the current regular pages.
        /// </summary>
        public Task<bool> SaveAsync()
        {
            return SaveAsync(Pages.ToList());
        }

        /// <summary>
        /// Sends the given pages plus the current favorite page, tagged with the last known version
        /// and timestamp. Connection status is refreshed before the request.
        /// </summary>
        public async Task<bool> SaveAsync(IList<IPage> pages)
        {
            _connectionCountController.Value.RefreshStatus();
            var json = new UserPages()
            {
                LastUpdated = _lastUpdated,
                Version = _version
            };
            json.Pages.AddRange(
                ConvertPagesToDto(pages
                ));

            json.FavoritesPage = PageToDto(FavoritePage);

            var request = new Dictionary<string, string>
            {
                {"cmd","pages"},
                {"action","user"}
            };

            var result = await _protobufService.PutAsync<UserPages>(request,
                                                         json,
                                                         "Error on saving pagination layout",
                                                         true);

            // The returned version and timestamp are kept only when the response is a success and
            // carries data; the result is success by status code alone.
            if (result.IsSuccessStatusCode && result.Data!= null)
            {
                var userPages = result.Data.First();
                _version = userPages.Version;
                _lastUpdated = userPages.LastUpdated;
            }
            return result.IsSuccessStatusCode;
        }

        public ObservableCollection<IPage> DisplayedPages
        {
            get
            {
                return _displayedPages;
            }
            set
            {
                SetProperty(ref _displayedPages, value);
            }
        }

        private IEnumerable<DrariRia.Dto.Page> ConvertPagesToDto(IEnumerable<IPage> pages)
        {
            var result = new Google.Protobuf.Collections.RepeatedField<DrariRia.Dto.Page>();
            foreach (var page in pages)
            {
                result.Add(PageToDto(page));                
            }

            return result;
        }

        /// <summary>
        /// Null names become empty strings, since C# protobuf string fields do not accept null.
        /// </summary>
        private DrariRia.Dto.Page PageToDto(IPage page)
        {
            var result = new DrariRia.Dto.Page
            {
                Name = page.Name ?? string.Empty
            };

            result.Items.AddRange(
                ConvertItemsToDto(page.Items)
                );
            return result;
        }
        /// <summary>
        /// Float items are saved as the Float type with an empty id; every other slot uses the
        /// derived id and type.
        /// </summary>
        private IEnumerable<Item> ConvertItemsToDto(ObservableCollection<IPaginationItem> pageItems)
        {
            var result = new Google.Protobuf.Collections.RepeatedField<Item>();
            foreach (var item in pageItems)
            {
                var itemResult = new Item
                {
                    ItemId = item.IsFloat ? string.Empty : ConvertItemToId(item),
                    Type = item.IsFloat ? ItemType.Float : ConvertItemToType(item)
                };

                result.Add(itemResult);
            }
            return result;
        }
        /// <summary>
        /// Appearances are saved under their extension's id, so all appearances of one extension
        /// share it. Box-on wrappers use their speed dial's reference number: empty without speed
        /// dial info, null without an underlying item.
        /// </summary>
        private static string ConvertItemToId(IPaginationItem item)
        {
            switch (item.Item)
            {
                case ICdtExtensionAppearanceModel extension:
                    return extension.ExtensionViewModel.Id.ToString();
                case ICdtBoxOnDialPadItem boxOn:
                    return boxOn.Underlying != null ? boxOn.Underlying.BoxOnInfo?.SpeedDial != null ? boxOn.Underlying.BoxOnInfo.SpeedDial.C9RefNum : string.Empty : null;
                default:
                    return item.Id;
            }
        }

        /// <summary>
        /// A pending item is saved as a pending button whatever its call type. Otherwise the call
        /// type decides, refined by the item's interface. Example: a PBX item that is an extension
        /// appearance view model maps to Extension, any other PBX item to Speeddial. Unlisted call
        /// types map to Float.
        /// </summary>
        private static ItemType ConvertItemToType(IPaginationItem item)
        {
            if (item.Item.IsPending)
                return ItemType.PendingButton;

            switch (item.Item.CallType)
            {
                case CallType.Undefined:
                    return ItemType.Float;
                case CallType.Intercom:
                case CallType.DynamicIntercom:
                case CallType.GroupConnect:
                case CallType.GroupMultiChannel:
                    return ItemType.Button;
                case CallType.Extension:
                    return item.Item is ISipDynamicIntercomSpeedDialModel ? ItemType.SipIntercomSpeeddial : ItemType.Button;
                case CallType.Pbx:
                    return item.Item is IPbxExtensionAppearanceViewModel ? ItemType.Extension : ItemType.Speeddial;
                case CallType.CloudDialTone:
                    // A box-on wrapper counts as a speed dial only when its info names a speed
                    // dial, otherwise as Float.
                    if (item.Item is ICdtBoxOnDialPadItem boxOn)
                        return boxOn.Underlying.BoxOnInfo != null && boxOn.Underlying.BoxOnInfo.SpeedDial != null ? ItemType.Speeddial : ItemType.Float;

                    return item.Item is ICdtExtensionAppearanceModel ? ItemType.Extensionappearance : ItemType.Speeddial;
                case CallType.GroupBroadcastClient:
                    return ItemType.AudioBroadcast;
                case CallType.GroupHootClient:
                    return ItemType.Hoot;
            }

            return ItemType.Float;
        }

        /// <summary>
        /// Returns the first layout only when the call succeeded, returned data and the layout has
        /// a default category. Otherwise null, so MigrateLayout falls back to the local categories.
        /// </summary>
        private async Task<CategoryLayoutDTO> GetCategories()
        {
            var request = new Dictionary<string, string>
            {
                {"cmd","buttonLayout"},
                {"action","user"}
            };

            var result = await _restCallService.GetAsync<CategoryLayoutDTO>(request, "failed to retrieve category layout");
            if (result.IsSuccessStatusCode && result.Data != null && result.Data.Any())
            {
                if (result.Data.First()?.DefaultCategory != null)
                {
                    return result.Data.First();
                }
            }

            return null;
        }

        /// <summary>
        /// Yields items on the displayed pages, except broadcast clients, then the favorite page's
        /// non-float items. The sequence is deferred, and callers take a list.
        /// </summary>
        public IEnumerable<IDialPadItem> GetVisibleItems()
        {
            foreach (var button in DisplayedPages.SelectMany(p => p.Items).Where(i => i.Item.CallType != CallType.GroupBroadcastClient))
            {
                yield return button.Item;
            }

            if (FavoritePage != null)
            {
                foreach (var item in FavoritePage.Items)
                {
                    if(!item.IsFloat)
                        yield return item.Item;
                }
            }
        }

        /// <summary>
        /// The favorite page is searched last. Headers are lowercased and the search text is not,
        /// so a match needs lowercase search text.
        /// </summary>
        public IEnumerable<ISearchResult> Search(string searchText)
        {
            return new List<IPage>(Pages) { FavoritePage }
                .SelectMany(p => p.Items.Where(i => !i.IsFloat && !string.IsNullOrEmpty(i.Item.ResultHeader) && i.Item.ResultHeader.ToLowerInvariant().Contains(searchText)));
        }


        /// <summary>
        /// Regular pages, then the favorite page, then a blank choice while another page may still
        /// be created.
        /// </summary>
        public IEnumerable<IConnectionPage> GetSelectablePages()
        {
            foreach (var page in Pages.Select(page => new ConnectionPage(page)))
            {
                yield return page;
            }

            yield return new FavoriteConnectionPage(FavoritePage);

            if (Pages.Count() < ApplicationSizeService.MaximumPages)
            {
                yield return new BlankConnectionPage();
            }
        }

        /// <summary>
        /// Only regular pages with room are offered; the favorite page is not.
        /// </summary>
        public IEnumerable<IConnectionPage> GetCurrentSelectablePages()
        {
            return Pages.Where(p => p.HasSpace).Select(page => new ConnectionPage(page));
        }

        public IEnumerable<IDialPadItem> GetPendingButtons()
        {
            return AllItems.Where(i => i.Item.IsPending).Select(i => i.Item);
        }

        /// <summary>
        /// Pages become a copy of the list, numbered from 1. PageOne is the given page, else the
        /// current one if still present, else the first, and setting it rebuilds the displayed
        /// window. With an empty list PageOne is left unchanged.
        /// </summary>
        public void UpdatePages(IList<IPage> pages, IPage pageOne, IPage favPage)
        {
            Pages = pages;

            if (Pages.Any())
            {
                for (var i = 0; i < _pages.Count; i++)
                {
                    _pages[i].Number = i + 1;
                }

                if (pageOne == null)
                {
                    PageOne = _pages.IndexOf(PageOne) == -1 ? _pages[0] : PageOne;
                }
                else
                {
                    PageOne = pageOne;
                }
            }

            // The favorite page is set after PageOne, so the float manager below sees both.
            FavoritePage = favPage;

            RefreshInPageStatuses();
            FloatManager.SetFavoritePage(GetVisibleItems().ToList(), FavoritePage);

            // The cloud hub receives the full layout after every update.
            _cloudHubService.UpdatePages(_pages, PageOne, FavoritePage);
        }

        /// <summary>
        /// Sets PageOne, updates the float manager's visible items, and tells the cloud hub about
        /// the new first page with the cancel flag.
        /// </summary>
        public void UpdatePageOne(IPage pageOne, bool disableCloudHubModeCancel = false)
        {
            PageOne = pageOne;
            FloatManager.SetVisibleItems(GetVisibleItems().ToList());
            _cloudHubService.UpdatePages(pageOne, disableCloudHubModeCancel);
        }
        
        /// <summary>
        /// Converts pending buttons whose connection became connected and drops the rest. With
        /// doUpdateNewOnly, only pending items whose reference is a key in connectionStates are
        /// checked.
        /// </summary>
        public async Task UpdatePendingButtons(IDictionary<string, ConnectionState> connectionStates, bool doUpdateNewOnly = false)
        {
            // Throws when called off the dispatcher thread, since it changes bound collections.
            if (!_dispatcherProvider.Dispatcher.CheckAccess())
                throw new Exception("must be invoked from dispatcher");

            bool saveNeeded = false;
            var enabledSfuButtons = new List<string>();

            var pendingButtons = AllItems.Where(i => i.Item.IsPending);
            if (doUpdateNewOnly)
            {
                pendingButtons = pendingButtons.Where(x => connectionStates.Keys.Contains(x.Item.C9RefNum, StringComparer.InvariantCultureIgnoreCase));
            }

            foreach (var pendingButton in pendingButtons.ToList())
            {
                var item = pendingButton.Item;
                // Converts only a pending button whose id no other item shares and whose
                // connection is reported as connected, with case-insensitive matching.
                if (item is IPendingButton pendingButtonItem &&
                    !AllItems.Any(i => string.Equals(i.Id, pendingButton.Id, StringComparison.InvariantCultureIgnoreCase) && i != pendingButton) &&
                    connectionStates.Any(i => string.Equals(i.Key,pendingButtonItem.C9RefNum, StringComparison.InvariantCultureIgnoreCase)
                    && i.Value == ConnectionState.StateConnected))
                {
                    var page = GetPage(pendingButton.Id);
                    var button = await pendingButtonItem.MakeButton(_userInfoCacheService.Value, page);
                    if (button != null)
                    {
                        // The slot gets the button that MakeButton put in the store, looked up by
                        // the pending id, rather than the returned object.
                        var newButton = new PaginationItem(_buttonStore.Buttons.FirstOrDefault(btn => btn.C9RefNum.Equals(pendingButton.Id)), _paginationLayoutEditService);

                        AllItems.Add(newButton);
                        page?.Replace(pendingButton, newButton);
                        AllItems.Remove(pendingButton);
                        // In the flex list the new button takes the pending button's index, so its
                        // position is kept.
                        var index = Items.IndexOf(pendingButton);
                        //This is for the Flex Mode. Other button types are inserted when user drags them
                        if (index != -1)
                        {
                            Items.RemoveAt(index);
                            Items.Insert(index, newButton);
                        }

                        saveNeeded = true;

                        _cloudHubService.AddButton(newButton.Item);
                        _cloudHubService.RemoveButton(pendingButton.Item);

                        // SFU candidates are buttons flagged for SFU when the preference is on,
                        // plus the hoot and TV audio cases chosen by ButtonArrHelper; they are
                        // sent in one call after the loop.
                        if (   (_userPreferenceCacheService.General.SfuEnabled.GetValueOrDefault() && button.Sfu == 1)
                            || ButtonArrHelper.IsNonMultiCastHootButton(button)
                            || ButtonArrHelper.IsNonMultiCastTvAudio(button))
                        {
                            enabledSfuButtons.Add(button.C9RefNum);
                        }
                    }
                    else
                    {
                        // The or-assignment keeps the flag set once any iteration changed the
                        // layout.
                        saveNeeded |= RemoveItem(pendingButton.Item.C9RefNum, ItemType.PendingButton);
                        if (saveNeeded)
                            _cloudHubService.RemoveButton(pendingButton.Item);
                    }
                }
                else if (!connectionStates.Any(i => string.Equals(i.Key, pendingButton.Item.C9RefNum, StringComparison.InvariantCultureIgnoreCase) && i.Value == ConnectionState.StateEnded))
                {
                    saveNeeded |= RemoveItem(pendingButton.Item.C9RefNum, ItemType.PendingButton);
                    if (saveNeeded)
                        _cloudHubService.RemoveButton(pendingButton.Item);
                }
            }

            if (enabledSfuButtons.Count > 0)
            {
                _sfuService.SetEnabledSfuButtons(enabledSfuButtons.ToArray());
            }

            if (saveNeeded)
            {
                UpdatePages(Pages.ToList(), null, FavoritePage);
                // The save is started without awaiting, so its result is not observed here.
                _ = SaveAsync(Pages.ToList());
            }
        }

        /// <summary>
        /// AddItem is started without awaiting; its placement, notifications and save finish later.
        /// </summary>
        public void AddPendingButtonToPage(IInvitationConnection connectionViewModel, IPage page)
        {
            var pendingButton = new PendingButton(connectionViewModel, _invitationService.Value);
            _ = AddItem(pendingButton, page);
        }

        /// <summary>
        /// Sets InPages on every pagination-aware item in AllItems: true when it is in a regular
        /// page slot (compared by reference); favorite slots are not counted.
        /// </summary>
        private void RefreshInPageStatuses()
        {
            var pageItems = Pages.SelectMany(p => p.Items.Select(x => x.Item)).OfType<IPaginationAware>().ToList();

            foreach (var item in AllItems.Select(i => i.Item).OfType<IPaginationAware>())
            {
                item.InPages = pageItems.Any(p => p == item);
            }
        }

        /// <summary>
        /// Counts pending entries in the login layout whose call type, derived from the item id,
        /// matches, across regular pages and the favorite page when it exists; needs the login
        /// layout to be set.
        /// </summary>
        public int PendingButtonCount(CallType callType)
        {
            //Ensures the types are the same and that the IDs are not null
            var buttonCount =
                _pageLayoutAtLogin.Pages
                .SelectMany(x => x.Items)
                .Where(item => item.Type == ItemType.PendingButton)
                .Where(
                    item => DrameNix.Common.CallButtonTypes.GetCallType(item.ItemId) == callType)
                .ToList()
                .Count;

            var favoritePageButtonCount = 0;

            if (_pageLayoutAtLogin.FavoritesPage != null)
                favoritePageButtonCount =
                    _pageLayoutAtLogin.FavoritesPage
                        .Items
                        .Select(x => x)
                        .Where(item => item.Type == ItemType.PendingButton)
                        .Where(
                            item => DrameNix.Common.CallButtonTypes.GetCallType(item.ItemId) == callType)
                        .ToList()
                        .Count;

            return buttonCount + favoritePageButtonCount;
        }

        /// <summary>
        /// Stores the same three values LoadPageLayoutAsync keeps on success, without making a
        /// request.
        /// </summary>
        public void InitData(UserPages data)
        {
            _pageLayoutAtLogin = data;
            _version = data.Version;
            _lastUpdated = data.LastUpdated;
        }
    }
}
