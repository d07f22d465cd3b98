/*
 * Builds and maintains the user's paged button layout: a favorite page plus a list of numbered
 * pages of fixed-size slots, each slot holding a pagination item that wraps a dial-pad item or is
 * a blank or float filler. InitialiseAsync gathers every known item into AllItems, then either
 * rebuilds the saved layout stored by LoadPageLayoutAsync or InitData, or migrates an older
 * category layout, and saves when unplaced items were added. The add, remove, box-on and
 * pending-button methods edit pages in place. They then call UpdatePages to renumber the pages,
 * pick page one and push the layout to the float manager and cloud hub, and usually call SaveAsync
 * to persist it. Page one and the displayed-page count together decide which pages are on screen,
 * by rotating the page list so page one comes first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.PartialSave;
using Prism.Ioc;
using DrameNix.Common.Services;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using MineTra.Contracts;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Community;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.Pbx;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Pagination;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using DrameNix.Common.Extensions;
using DrameNix.Common.Components.ApplicationConfiguration;
using Prism.Commands;
using Prism.Mvvm;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.CloudSFU;
using System.Runtime.Serialization;
using C9Logging.Contracts;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CloudHub.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Group.Contracts;
using IPendingButton = DrameNix.Common.DialPadState.IPendingButton;
using IPbxExtensionAppearanceViewModel = C9CallTypes.Pbx.Contracts.IPbxExtensionAppearanceViewModel;
using IPbxExtensionViewModel = C9CallTypes.Pbx.Contracts.IPbxExtensionViewModel;

namespace QuabeVia.Components.Pagination
{
    /// <summary>
    /// Only Pages is marked as a data member, so data-contract serialization of this service
    /// carries the page list alone.
    /// </summary>
    [DataContract]
    public class PaginationService : BindableBase, IPaginationService
    {
        private readonly ILogService _logService;
        private readonly IButtonStore _buttonStore;
        private readonly IGroupStore _groupStore;
        private readonly IBroadcastService _broadcastService;
        private readonly IRestCallService _restCallService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IProtobufService _protobufService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IPaginationLayoutEditService _paginationLayoutEditService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly INotificationService _notificationService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IShellVisibilityService _shellVisibilityService;
        /// <summary>
        /// These Lazy fields are filled in the constructor with container lookups that run on first
        /// use of Value.
        /// </summary>
        private readonly Lazy<IButtonConnectionManager> _buttonConnectionManager;
        private readonly Lazy<IInvitationService> _invitationService;
        private Lazy<IConnectionCountController> _connectionCountController;
        private Lazy<ILoginDataManager> _loginDataManager;
        private readonly Lazy<ICdtManager> _cdtManager;
        private readonly ISfuService _sfuService;
        /// <summary>
        /// Backing list for Pages. The Pages setter replaces it with a new collection, so a
        /// reference taken before an UpdatePages call no longer follows later changes.
        /// </summary>
        private ObservableCollection<IPage> _pages;

        /// <summary>
        /// Slot count of every normal page: pages are padded with blank items up to this size, and
        /// saved pages are cut to it. It is static, so every instance shares it.
        /// </summary>
        public static int SpacesPerPage = 16;
        /// <summary>
        /// Slot count of the favorite page, which is padded with float items rather than blanks.
        /// </summary>
        public static int FavoritePageSpaces = 14;

        /// <summary>
        /// Every item the service knows about, whether placed on a page or not. RemoveItem, id
        /// lookups, migration and RefreshCdtLineAppearances all search this list.
        /// </summary>
        private IList<IPaginationItem> _allItems;
        private IPage _pageOne;
        private IPage _pageTwo;
        /// <summary>
        /// Layout read at login. SetupSavedLayout, CreatePendingButtons, GetUnmappedCdtAppearances
        /// and PendingButtonCount read it, and OnLogOff clears it.
        /// </summary>
        private UserPages _pageLayoutAtLogin;
        /// <summary>
        /// Version and timestamp from the last load or save. They are sent back unchanged with the
        /// next SaveAsync and replaced by the server's reply when that save succeeds.
        /// </summary>
        private int _version;
        private Google.Protobuf.WellKnownTypes.Timestamp _lastUpdated;
        private IPage _selectedPage;
        private IPage _favoritePage;
        /// <summary>
        /// How many pages are shown at once. The PageOne setter and OnLogOff write this field
        /// directly, which skips the resizing and logging in the NumberOfPagesDisplayed setter.
        /// </summary>
        private int _numberOfPagesDisplayed;
        /// <summary>
        /// The pages on screen, taken in order from the page list rotated to start at PageOne.
        /// </summary>
        private ObservableCollection<IPage> _displayedPages;
        /// <summary>
        /// Flat list for the flex view: the non-blank, non-float items of the favorite page and
        /// then the normal pages, with a float item at index 0.
        /// </summary>
        private ObservableCollection<IPaginationItem> _items;
        private IPaginationItem _locateItem;


        public PaginationService(
            ILogService logService,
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
            ISfuService sfuService
            )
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
            FloatManager = paginationFloatManager;
            // Init receives this instance before the page and item collections below are created.
            FloatManager.Init(paginationLayoutEditService, this);
            _sfuService = sfuService;

            // Each service is resolved from the container only when its Value is first read, so
            // none is built until a method here needs it.
            _buttonConnectionManager = new Lazy<IButtonConnectionManager>(() => container.Resolve<IButtonConnectionManager>());
            _invitationService = new Lazy<IInvitationService>(() => container.Resolve<IInvitationService>());
            _connectionCountController = new Lazy<IConnectionCountController>(() => container.Resolve<IConnectionCountController>());
            _loginDataManager = new Lazy<ILoginDataManager>(() => container.Resolve<ILoginDataManager>());
            _cdtManager = new Lazy<ICdtManager>(() => container.Resolve<ICdtManager>());

            // These collections start empty. InitialiseAsync fills AllItems, and UpdatePages later
            // replaces the page list.
            AllItems = new ObservableCollection<IPaginationItem>();
            _pages = new ObservableCollection<IPage>();
            DisplayedPages = new ObservableCollection<IPage>();
            // UI commands pass false for disableCloudHubModeCancel, which UpdatePageOne forwards
            // to the cloud hub. Only the CloudHub entry points choose the value themselves.
            PageNextCommand = new DelegateCommand(() => PageNext(false));
            PagePreviousCommand = new DelegateCommand(() => PagePrevious(false));
        }

        /// <summary>
        /// Steps page one back by one and wraps at the start. With four pages and page one at index
        /// 0, index 3 becomes page one.
        /// </summary>
        private void PagePrevious(bool disableCloudHubModeCancel)
        {
            var index = _pages.IndexOf(PageOne);
            if (index == 0)
                index = _pages.Count - 1;
            else
                index--;
            UpdatePageOne(_pages[index], disableCloudHubModeCancel);
        }

        /// <summary>
        /// Steps page one forward and wraps at the end. With four pages and page one at index 3,
        /// index 0 becomes page one. At least one page must exist for the index lookup.
        /// </summary>
        private void PageNext(bool disableCloudHubModeCancel)
        {
            var index = _pages.IndexOf(PageOne);
            if (index == _pages.Count - 1)
                index = 0;
            else
                index++;
            UpdatePageOne(_pages[index], disableCloudHubModeCancel);
        }

        public IApplicationSizeService ApplicationSizeService { get; }
        public DelegateCommand PageNextCommand { get; }
        public DelegateCommand PagePreviousCommand { get; }

        /// <summary>
        /// Stops invitations and resets the layout state, so the next InitialiseAsync rebuilds
        /// everything. The displayed count is zeroed through the field, so no KPI log or display
        /// resize runs.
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

        public IPage PageOne
        {
            get => _pageOne;
            // Moves the IsFirst flag from the old page to the new one. If DisplayedPages is
            // already at its target size, it recomputes that size from the page count and rebuilds
            // DisplayedPages from the list rotated to the new page one; otherwise it only
            // refreshes PageTwo.
            set
            {
                if (_pageOne != null)
                    _pageOne.IsFirst = false;
                SetProperty(ref _pageOne, value);

                if (_pageOne != null)
                    _pageOne.IsFirst = true;

                if (DisplayedPages.Count == NumberOfPagesDisplayed)
                {
                    var index = _pages.IndexOf(PageOne);
                    // Rotates the list. With pages A, B, C, D and page one C at index 2, Skip
                    // gives C, D and Take gives A, B, so the result is C, D, A, B. Union also
                    // drops repeated entries. If page one is not in the list, the index is -1 and
                    // the original order is kept.
                    var displayPageAll = _pages.Skip(index).Union(_pages.Take(index)).ToList();
                    // The new count is written to the field and the change is raised by hand, so
                    // the NumberOfPagesDisplayed setter's incremental resize does not run on top
                    // of this rebuild.
                    _numberOfPagesDisplayed = ApplicationSizeService.Calculator.CalculateNumberOfPagesShouldBeDisplayed(_pages.Count);
                    RaisePropertyChanged(nameof(NumberOfPagesDisplayed));
                    DisplayedPages = new ObservableCollection<IPage>(displayPageAll.Take(NumberOfPagesDisplayed));
                }
                // PageTwo is always the last displayed page, or null when no page is displayed.
                PageTwo = DisplayedPages.LastOrDefault();
            }
        }

        public IPage PageTwo
        {
            get => _pageTwo;
            set
            {
                // Moves the IsLast flag the same way the PageOne setter moves IsFirst.
                if (_pageTwo != null)
                    _pageTwo.IsLast = false;
                SetProperty(ref _pageTwo, value);
                if (_pageTwo != null)
                    _pageTwo.IsLast = true;
            }
        }

        public IPage FavoritePage
        {
            get => _favoritePage;
            set => SetProperty(ref _favoritePage, value);
        }
        public IPage SelectedPage
        {
            get => _selectedPage;
            set => SetProperty(ref _selectedPage, value);
        }

        /// <summary>
        /// Unlike SetProperty, this raises the change even when the same item is assigned again, so
        /// a repeated assignment still notifies listeners.
        /// </summary>
        public IPaginationItem LocateItem
        {
            get => _locateItem;
            set
            {
                _locateItem = value;
                RaisePropertyChanged(nameof(LocateItem));
            }
        }

        public IPaginationFloatManager FloatManager { get; }

        public ObservableCollection<IPaginationItem> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// Exposed as IEnumerable. The private setter copies the given sequence into a new
        /// ObservableCollection, so later edits to the caller's list do not reach Pages.
        /// </summary>
        [DataMember]
        public IEnumerable<IPage> Pages
        {
            get => _pages;
            private set
            {
                _pages = new ObservableCollection<IPage>(value);
                RaisePropertyChanged(nameof(Pages));
            }
        }

        /// <summary>
        /// The favorite page first, then the normal pages.
        /// </summary>
        public IEnumerable<IPage> AllPages
        {
            get
            {
                // The favorite page is yielded even when it is null, so callers get a null first
                // element before the favorite page is set.
                yield return FavoritePage;
                foreach (var page in Pages)
                {
                    yield return page;
                }
            }
        }

        /// <summary>
        /// When the value changes and DisplayedPages has a different count, pages are appended from
        /// the rotated list or trimmed from the end until the counts match. PageTwo and the float
        /// manager's visible items are then updated. The value must not exceed the page count,
        /// because appended pages are read by index from the rotated list.
        /// </summary>
        public int NumberOfPagesDisplayed
        {
            get => _numberOfPagesDisplayed;
            set
            {
                if (SetProperty(ref _numberOfPagesDisplayed, value))
                {
                    if (DisplayedPages.Count != NumberOfPagesDisplayed)
                    {
                        var index = _pages.IndexOf(PageOne);
                        var displayPageAll = _pages.Skip(index).Union(_pages.Take(index)).ToList();
                        // Example: with the rotated list C, D, A, B, two pages displayed and a new
                        // value of 3, A is appended. A new value of 1 would remove D instead.
                        while (DisplayedPages.Count < NumberOfPagesDisplayed)
                            DisplayedPages.Add(displayPageAll[DisplayedPages.Count]);
                        while (DisplayedPages.Count > NumberOfPagesDisplayed)
                            DisplayedPages.RemoveAt(DisplayedPages.Count - 1);
                        PageTwo = DisplayedPages.LastOrDefault();
                        FloatManager.SetVisibleItems(GetVisibleItems().ToList());
                    }
                }
                // This is logged on every assignment, whether or not the value changed.
                _logService.Kpi($"Current number of displayed pages = {NumberOfPagesDisplayed + 1} "+ 
                    $"Username = {_userInfoCacheService.Value.UserName} Firm Name = {_userInfoCacheService.Value.LoginInfo.FirmName}");
            }
        }

        public IList<IPaginationItem> AllItems
        {
            get => _allItems;
            set => SetProperty(ref _allItems, value);
        }

        /// <summary>
        /// True while some pages are not on screen, so paging would show a different set.
        /// </summary>
        public bool CanMove()
        {
            return DisplayedPages.Count < Pages.Count();
        }

        /// <summary>
        /// Moves SelectedPage one page forward when upDown is true and back otherwise, wrapping at
        /// both ends. When nothing is selected yet, the call only selects page one. The loop skips
        /// null entries and stops when it comes back round to the starting index.
        /// </summary>
        public void PageNavigation(bool upDown)
        {
            if (SelectedPage == null)
            {
                SelectedPage = PageOne;
                return;
            }

            var rotation = upDown;
            var oldPageIndex = _pages.IndexOf(SelectedPage);
            // Example: with three pages and the selection at index 2, a forward step gives index
            // 3, which equals the count and wraps to 0.
            var pageIndex = rotation ? oldPageIndex + 1 : oldPageIndex - 1;

            while (true)
            {
                if (pageIndex == _pages.Count)
                {
                    pageIndex = 0;
                }
                else if (pageIndex < 0)
                {
                    pageIndex = _pages.Count - 1;
                }

                // This is reached only after a full circle, for example with a single page, and
                // leaves the selection unchanged.
                if (oldPageIndex == pageIndex)
                {
                    break;
                }

                var targetPage = _pages[pageIndex];
                if (targetPage != null)
                {
                    SelectedPage = targetPage;
                    return;
                }

                pageIndex = rotation ? pageIndex + 1 : pageIndex - 1;
            }
        }

        /// <summary>
        /// Unless migration is required, this must run after LoadPageLayoutAsync or InitData,
        /// because SetupSavedLayout reads the stored login layout.
        /// </summary>
        public async Task InitialiseAsync()
        {
            _paginationLayoutEditService.Init(this);
            await _broadcastService.InitializeAsync();

            //Get and Service preferences
            _buttonStore.EnableRemoteActiveButtonFlashing =
            _userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing;

            _cloudHubService.UpdateEnableRemoteActiveButtonFlashing(_userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing);

            //Get Available Audio
            if (_broadcastService.Clients != null)
            {
                // AllItems is filled in a fixed order: broadcast clients, then buttons and groups,
                // then speed dials and extension appearances, then SIP intercom speed dials. Later
                // lookups by id take the first match in this order.
                foreach (var client in _broadcastService.Clients)
                {
                    AllItems.Add(new PaginationItem(client, _paginationLayoutEditService));
                }
            }

            //Get Available Buttons
            foreach (var item in _buttonStore.Buttons.OfType<IDialPadItem>().Union(_groupStore.Groups))
            {
                AllItems.Add(new PaginationItem(item, _paginationLayoutEditService));
            }

            //Get Available Extensions
            if (_speedDialExtensionManagerFactory.ExtensionMode != ExtensionMode.None)
            {
                // Speed dials and extension appearances are collected only when an extension mode
                // is active.
                foreach (var sd in _speedDialExtensionManagerFactory.SpeedDials)
                {
                    AllItems.Add(new PaginationItem(sd, _paginationLayoutEditService));
                }

                // Each extension adds every one of its appearances as a separate item.
                foreach (var extension in _speedDialExtensionManagerFactory.Extensions.SelectMany(x => x.Appearances))
                {
                    AllItems.Add(new PaginationItem(extension, _paginationLayoutEditService));
                }
            }

            //Get available SIP Dynamic Intercom
            foreach (var sd in _dynamicIntercomService.SipSpeedDials)
                AllItems.Add(new PaginationItem(sd, _paginationLayoutEditService));
            // True when the layout was migrated, or when SetupSavedLayout placed items the saved
            // layout did not hold. Only then is the layout saved back.
            bool addReceived;
            if (_userInfoCacheService.Value.V3MigrationRequired)
            {
                await MigrateLayout();
                addReceived = true;
            }
            else
            {
                addReceived = SetupSavedLayout();
            }

            // A login that used cached data neither saves here nor sends invitations below.
            if(addReceived && !_loginDataManager.Value.LoggedInWithCachedData)
            {
                await SaveAsync(_pages);
            }

            // Flatten pagination items for bindings.
            var allPages = new List<IPage> { FavoritePage }.Union(_pages);
            // The flex list takes the favorite page first and then the normal pages, keeping only
            // real items. Union also drops any repeated page.
            Items = new ObservableCollection<IPaginationItem>(
                allPages.SelectMany(p => p.Items
                .Where(i => !i.IsBlank && !i.IsFloat)
                .Select(i => i)));

            // Add the floating pagination item at the beginning of the list.
            Items.Insert(0, new FloatPaginationItem(_paginationLayoutEditService));

            // Shell visibility, the connection-to-page wiring and the connection counts are
            // updated only after the pages and Items exist.
            _shellVisibilityService.OnLoginCompleted();

            _buttonConnectionManager.Value.SetConnectionToPage();
            _connectionCountController.Value.RefreshStatus();


            if (!_loginDataManager.Value.LoggedInWithCachedData)
            {
                _invitationService.Value.InvitationInvoke();
            }
            // CloudHub log-on is queued through the dispatcher instead of being called inline.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _cloudHubService.OnLogOn();
            }));
        }

        /// <summary>
        /// Builds the favorite page from the saved page. Each saved entry is resolved against the
        /// unmapped items, which takes the match out of that list, and an unmatched entry becomes a
        /// float item. A null page gives a blank favorite page. At most FavoritePageSpaces entries
        /// are read, and a shorter page is padded with floats, so a saved page of 10 entries gets 4
        /// floats to reach 14.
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
                    Items = new ObservableCollection<IPaginationItem>(
                        page.Items.Take(FavoritePageSpaces)
                            .Select(x => GetPaginationItem(x.ItemId, x.Type, unmappedPaginationItems) ??
                                         new FloatPaginationItem(_paginationLayoutEditService)).ToList())
                };
            }


            if (favPage.Items.Count < FavoritePageSpaces)
            {
                // Fill the remaining spaces on the page using float pagination items.
                favPage.Items.AddRange(Enumerable.Range(0, FavoritePageSpaces - favPage.Items.Count)
                    .Select(x => new FloatPaginationItem(_paginationLayoutEditService)));
            }

            return favPage;
        }

        /// <summary>
        /// Pads the list in place up to the minimum page count. With a minimum of 4 and one page,
        /// three blank 16-slot pages are added. A list already at or above the minimum is left
        /// alone, so a negative difference never reaches the loop.
        /// </summary>
        public void MakeBlankPages(ICollection<IPage> pages)
        {
            var newPageNeeded = ApplicationSizeService.MinimumPages - pages.Count;
            if (pages.Count < ApplicationSizeService.MinimumPages)
            {
                for (int i = 0; i < newPageNeeded; i++)
                {
                    pages.Add(Page.CreateBlankPage(SpacesPerPage, _paginationLayoutEditService));
                }
            }
        }

        /// <summary>
        /// Fetches the saved layout. On success it keeps the first entry, with its version and
        /// timestamp, for InitialiseAsync and SaveAsync. The response is returned either way, so
        /// the caller can see a failure.
        /// </summary>
        public async Task<StatusResponse<UserPages>> LoadPageLayoutAsync(CancellationTokenSource cancellationTokenSource)
        {
            var parameters = new Dictionary<string, string> { { "cmd", "pages" }, { "action", "user" } };
            var response = await _protobufService.GetAsync<UserPages>(parameters, "Error on Deserializing result from UserPages Rest Call", null, cancellationTokenSource);
            if (response.IsSuccessStatusCode)
            {
                // A successful response must carry at least one layout, because First throws on an
                // empty list.
                var data = response.Data.First();
                _pageLayoutAtLogin = data;
                _version = data.Version;
                _lastUpdated = data.LastUpdated;
            }
            
            return response;
        }

        /// <summary>
        /// Queued on the dispatcher. The change is ignored if the page is no longer in Pages when
        /// the queued action runs.
        /// </summary>
        public void SetPageFromCloudHub(IPage targetPage, bool disableModeChange = false)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Pages.Contains(targetPage))
                    UpdatePageOne(targetPage, disableModeChange);
            }));
        }

        /// <summary>
        /// Both cloud hub paging calls queue the step on the dispatcher and pass the mode flag
        /// through to UpdatePageOne.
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
        /// Counts the free slots on the target page, or a full page when there is no target, plus
        /// a full page for every page still allowed.
        /// </summary>
        public bool CanFitAppearancesInLayout(IAppearanceExtension<IAppearance> extension, IPage targetPage)
        {
            var availablePage = targetPage?.AvailableSpace ?? SpacesPerPage;
            var freePagespaces = (ApplicationSizeService.MaximumPages - Pages.Count()) * SpacesPerPage;
            // Example: five free slots on the target page, a maximum of 10 pages and 7 existing
            // pages give 5 + 3 × 16 = 53, so 53 appearances fit and 54 do not.
            return extension.Appearances.Count() <= availablePage + freePagespaces;
        }

        /// <summary>
        /// Handles only CDT and PBX extensions; any other kind throws before the layout changes.
        /// UpdatePages then renumbers and republishes the pages and keeps the current page one if
        /// it still exists.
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

            UpdatePages(Pages.ToList(), null, FavoritePage);
        }

        /// <summary>
        /// Fills the blank slots of the starting page, then adds blank pages, after the current
        /// page or at the end, while appearances remain.
        /// </summary>
        private void AssignCdtItemsToLayout(IPage firstPage, ICdtExtensionViewModel cdtExtension)
        {
            // Works on a copy of Pages, which is published through the Pages setter only after the
            // loop. allPagesList, with the favorite page first, is what GetNextAppearance
            // receives, and it is rebuilt whenever a page is added.
            var pages = Pages.ToList();
            var allPagesList = new List<IPage>() { FavoritePage }.Concat(pages).ToList();
            var page = firstPage;

            // Continues while the current page filled up (or was null) and another appearance
            // remains. Each round adds one blank page, which is filled in the next round.
            while (AssignCdtItemsToPage(page, allPagesList, cdtExtension) && cdtExtension?.GetNextAppearance(allPagesList) != null)
            {
                var blankPage = Page.CreateBlankPage(SpacesPerPage, _paginationLayoutEditService);

                if (page != null && page.Number > 0)
                {
                    // A new page goes right after the current normal page, or at the front when
                    // the current page is the favorite page. With no page, or a page numbered 0 or
                    // less, it is appended and numbered count + 1.
                    var indexToAdd = page.IsFavorite ? 0 : pages.IndexOf(page) + 1;
                    pages.Insert(indexToAdd, blankPage);
                }
                else
                {
                    blankPage.Number = pages.Count + 1;
                    pages.Add(blankPage);
                }

                page = blankPage;
                allPagesList = new List<IPage>() { FavoritePage }.Concat(pages).ToList();
            }

            Pages = pages;
            // The refresh runs over every page, the favorite page included.
            RefreshCdtLineAppearances(AllPages.ToList());
        }

        /// <summary>
        /// Returns false only when the extension has no more appearances to place.
        /// </summary>
        private bool AssignCdtItemsToPage(IPage page, IList<IPage> allPages, ICdtExtensionViewModel extension)
        {
            // A null page places nothing but returns true, so the caller moves on to a new blank
            // page.
            if (page == null)
                return true;

            // Iterates over a snapshot, because Replace changes page.Items during the loop.
            foreach (var spot in page.Items.ToList().Where(i => i.IsBlank))
            {
                // A full page returns true so the caller adds another page.
                if (page.AvailableSpace == 0)
                    return true;

                var appearanceForLayout = extension?.GetNextAppearance(allPages);

                if (appearanceForLayout == null)
                    return false;

                page.Replace(spot, new PaginationItem(appearanceForLayout, _paginationLayoutEditService));
            }

            return true;
        }

        /// <summary>
        /// Places only the next unplaced PBX appearance, adding a new page when no target is given.
        /// </summary>
        private void AssignPbxItemToPage(IPage targetPage, IPbxExtensionViewModel pbxExtension)
        {
            // If no appearance is left, or the chosen page has no blank slot, the method returns
            // without placing anything.
            var appearanceForLayout = pbxExtension.GetNextAppearance(AllPages);

            if (appearanceForLayout == null)
                return;

            var page = targetPage;

            // With no target page, a blank page is appended and numbered count + 1, and the
            // appearance goes into its first slot.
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

            page.Replace(paginationItemBlank, new PaginationItem(appearanceForLayout, _paginationLayoutEditService));
        }

        /// <summary>
        /// Refills each CDT extension's slots in order from AllItems so pages show the current
        /// appearance objects.
        /// </summary>
        private void RefreshCdtLineAppearances(IList<IPage> allPages)
        {
            // Does nothing unless the dial tone product preference is CDT.
            if (_userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.CDT)
                return;

            foreach (var extension in _cdtManager.Value.Extensions)
            {
                var i = 0;
                // The replacement items keep their AllItems order, and the i-th matching slot
                // across the pages gets the i-th item. Example: with three items, two slots on the
                // first page and one on the second, the first page gets items 0 and 1 in slot
                // order and the second page gets item 2. Any slots beyond the number of items keep
                // what they hold.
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
                            // Assigns by index rather than calling Replace, overwriting the slot's
                            // pagination item outright.
                            page.Items[y] = replacement[i];
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the item and records it in AllItems. It goes on the favorite page if that page is
        /// the target and has room; otherwise on the target normal page if it has space; otherwise
        /// on a new page while under MaximumPages. When none of these applies, the item stays only
        /// in AllItems. Saving and the cloud hub call follow in every case.
        /// </summary>
        public async Task AddItem(IDialPadItem item, IPage targetPage)
        {
            var newItem = new PaginationItem(item, _paginationLayoutEditService);
            AllItems.Add(newItem);

            // Add item to Favorite Page
            if (targetPage != null && targetPage.IsFavorite && FavoritePage.FavoriteHasSpace())
            {
                FavoritePage.AddItem(newItem);
                UpdatePages(_pages, null, FavoritePage);

                _notificationService.Publish("Button added on Favorite Page.", NotificationLevel.Success);
            }
            else
            {
                //Add item to targetPage otherwise to next available space 
                var page = Pages.FirstOrDefault(x => x.Equals(targetPage));
                if (page != null && page.HasSpace)
                {
                    page.AddItem(newItem);
                    UpdatePages(_pages, null, FavoritePage);

                    _notificationService.Publish($"Button added on page {page.Number}.", NotificationLevel.Success);
                }
                else if (_pages.Count < ApplicationSizeService.MaximumPages)
                {
                    var items = new List<IPaginationItem> { newItem };
                    // ItemsToPages builds one 16-slot page holding this item and 15 blanks.
                    _pages.AddRange(ItemsToPages(items));

                    UpdatePages(_pages, null, FavoritePage);

                    _notificationService.Publish("Button added on a new page.", NotificationLevel.Success);
                }
            }

            AddItemIntoFlexMode(newItem);

            _buttonConnectionManager.Value.SetConnectionToPage();
            await SaveAsync(_pages);
            _cloudHubService.AddButton(item);
        }

        /// <summary>
        /// Finds the item's position among all real items, favorite page first, and inserts it one
        /// place later in Items to step over the float item at index 0. Example: the third real
        /// item, at index 2, goes to index 3. An item that is on no page, or is already in Items,
        /// is skipped.
        /// </summary>
        private void AddItemIntoFlexMode(PaginationItem itemToAdd)
        {
            var allPages = new List<IPage> { FavoritePage }.Union(_pages);
            var allItems = new List<IPaginationItem>(allPages.SelectMany(p => p.Items
                .Where(i => !i.IsBlank && !i.IsFloat)
                .Select(i => i)));

            var index = allItems.IndexOf(itemToAdd);
            if (index != -1 && Items.IndexOf(itemToAdd) == -1)
            {
                index++;
                Items.Insert(index, itemToAdd);
            }
        }

        /// <summary>
        /// The factory entry is removed and the layout saved only when a page actually held the
        /// speed dial.
        /// </summary>
        public async Task RemoveSpeedDial(string c9Ref)
        {
            if (RemoveItem(c9Ref, ItemType.SpeedDial))
            {
                _speedDialExtensionManagerFactory.RemoveSpeedDial(c9Ref);

                UpdatePages(_pages, null, FavoritePage);
                await SaveAsync(_pages);
            }
        }

        /// <summary>
        /// Takes the button off the layout first, saving only if a page held it. It then detaches
        /// the button from its channel, the button store and the button board and disposes it, and
        /// these steps run even when no page held it.
        /// </summary>
        public async Task RemoveButton(string c9RefNum)
        {
            // A missing ref gives null, and the null check after it returns early.
            var button = _buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum == c9RefNum);
            if (button == null)
                return;

            // Remove button from pagination
            if (RemoveItem(button.C9RefNum, ItemType.Button))
            {
                UpdatePages(_pages, null, FavoritePage);
                await SaveAsync(_pages);
            }

            // Remove button from button board and button store.
            button.UnsubscribeFromChannel();
            (button as IRemoteStatusTracker)?.RemoteButtonDeleted();
            _buttonStore.RemoveButton(button);
            _buttonBoardService.ButtonDeleted(button);
            button.Dispose();
        }

        /// <summary>
        /// Same as RemoveSpeedDial for a pending entry, with no other store to update.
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
        /// When the box-on info names a speed dial, the existing slot's pagination item is pointed
        /// at the wrapper, so the slot keeps its page and position. Otherwise a new item goes on
        /// the favorite page, the wrapped item's target page or a new page, and is added to
        /// AllItems and the flex list. UpdatePages then makes targetPage page one when it is set.
        /// </summary>
        public void AddBoxOnWrapper(IDialPadItem boxOnItem, BoxOnInfo boxOnInfo)
        {
            var wrapper = boxOnItem as ICdtBoxOnDialPadItem;
            if (wrapper == null || wrapper.Underlying == null || boxOnInfo == null)
                return;

            _cloudHubService.AddButton(wrapper);

            IPage targetPage = null;

            if (boxOnInfo.SpeedDial != null)
            {
                _buttonBoardService.AddBoxOn(wrapper, boxOnInfo.SpeedDial);

                var targetSpeedDialPaginationItem = AllItems.FirstOrDefault(i => i.Item == boxOnInfo.SpeedDial);
                if (targetSpeedDialPaginationItem != null)
                    targetSpeedDialPaginationItem.Item = boxOnItem;
                targetPage = Pages.FirstOrDefault(p => p.Items.Contains(targetSpeedDialPaginationItem));
            }
            else if (boxOnInfo.SpeedDial == null)
            {
                var item = new PaginationItem(wrapper, _paginationLayoutEditService);

                // Add to Favorite Page
                if (boxOnInfo.TargetPage != null && boxOnInfo.TargetPage.IsFavorite && FavoritePage.FavoriteHasSpace())
                {
                    FavoritePage.AddItem(item);
                }
                else
                {
                    // Add to original personalised page if space is available
                    targetPage = boxOnInfo.TargetPage;
                    // The page is looked up from the wrapped item's own box-on info, while
                    // targetPage takes the page from the boxOnInfo argument.
                    var page = Pages.FirstOrDefault(x => x.Equals(wrapper.Underlying.BoxOnInfo.TargetPage));
                    if (page != null && page.HasSpace)
                    {
                        page.AddItem(item);
                    }
                    else
                    {
                        var items = new List<IPaginationItem> { item };
                        // The new page is appended and becomes the page to show.
                        _pages.AddRange(ItemsToPages(items));
                        targetPage = _pages.LastOrDefault();
                    }
                }

                AllItems.Add(item);
                AddItemIntoFlexMode(item);
            }

            _notificationService.Publish("Box-On added to button layout.", NotificationLevel.Success);

            UpdatePages(_pages, targetPage, favPage: FavoritePage);
        }

        /// <summary>
        /// Reverses AddBoxOnWrapper. With a speed dial, the slot goes back to pointing at it.
        /// Without one, the wrapper's item is deleted from whichever page holds it, favorite
        /// included, and from the flex list. The pages are republished and the cloud hub drops the
        /// wrapper even when no item held it.
        /// </summary>
        public void RemoveBoxOnWrapper(IDialPadItem boxOnItem, BoxOnInfo boxOnInfo)
        {
            var wrapper = boxOnItem as ICdtBoxOnDialPadItem;
            if (wrapper == null || wrapper.Underlying == null || boxOnInfo == null)
                return;

            var wrapperButton = AllItems.FirstOrDefault(x => x.Item == wrapper);
            if (wrapperButton != null)
            {
                if (boxOnInfo.SpeedDial != null)
                {
                    wrapperButton.Item = boxOnInfo.SpeedDial;
                    _buttonBoardService.RemoveBoxOn(wrapper, boxOnInfo.SpeedDial);
                }
                else
                {
                    // Normal pages are searched before the favorite page.
                    var page = Pages.Union(new[] { FavoritePage }).FirstOrDefault(p => p.Items.FirstOrDefault(i => i == wrapperButton) != null);

                    if (page != null)
                    {
                        AllItems.Remove(wrapperButton);
                        page.DeleteItem(wrapperButton);
                    }

                    RemoveItemFromFlexMode(wrapperButton); 
                }
            }

            UpdatePages(_pages, null, FavoritePage);

            _cloudHubService.RemoveButton(wrapper);
        }

        /// <summary>
        /// Matches on both id and derived type, so a pending entry and a real button that share an
        /// id are told apart. Normal pages are searched first, then the favorite page, where only
        /// the id is compared. Returns true only when a page held the item; AllItems and Items lose
        /// it either way.
        /// </summary>
        private bool RemoveItem(string c9Ref, ItemType itemType)
        {
            var itemRemoved = false;

            var item = AllItems.FirstOrDefault(x => x.Id == c9Ref && ConvertItemToType(x) == itemType);
            if (item != null)
            {
                AllItems.Remove(item);

                // Attempt to remove speed-dial from Pages
                var primaryPage = Pages.FirstOrDefault(p => p.Items.FirstOrDefault(i => i.Id == c9Ref && ConvertItemToType(i) == itemType) != null);
                if (primaryPage != null)
                {
                    primaryPage.DeleteItem(item);
                    itemRemoved = true;
                } // Attempt to remove speed-dial from Favorites Page
                else if (FavoritePage.Items.FirstOrDefault(i => i.Id == c9Ref) != null)
                {
                    FavoritePage.DeleteItem(item);
                    itemRemoved = true;
                }

                // Remove the button from Flex mode
                RemoveItemFromFlexMode(item);
            }

            return itemRemoved;
        }

        private void RemoveItemFromFlexMode(IPaginationItem buttonToRemove)
        {
            Items.Remove(buttonToRemove);
        }

        /// <summary>
        /// True when any page has a free slot or the page limit is not yet reached. With no pages
        /// at all it is false, since Any has nothing to test.
        /// </summary>
        public bool CanAddButton()
        {
            return Pages.Any(p => p.HasSpace || _pages.Count < ApplicationSizeService.MaximumPages);
        }

        /// <summary>
        /// Puts the item on the first page with space, or, when a current page is given, on the
        /// first such page after it. Failing that, it appends a new page to the given list. The
        /// page limit is checked against the service's own page list, not the list passed in.
        /// </summary>
        private bool TryAddItemToFirstAvailableSpot(IList<IPage> pages, IPaginationItem item, IPage curentPage = null)
        {
            var page = curentPage == null ? pages.FirstOrDefault(p => p.HasSpace) : pages.Skip(pages.IndexOf(curentPage) + 1).FirstOrDefault(p => p.HasSpace);
            if (page != null)
            {
                page.AddItem(item);
                return true;
            }
            if (_pages.Count < ApplicationSizeService.MaximumPages)
            {
                var items = new List<IPaginationItem> { item };
                pages.AddRange(ItemsToPages(items));

                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps appearances of one extension together. Take the last page holding that extension:
        /// if it has space, the item goes into the first blank after its last slot for the
        /// extension; when there is no such blank, or the page is full, the item goes to the next
        /// page with space or a new page. Items that are not CDT appearances return false without
        /// being placed.
        /// </summary>
        private bool TryAddCdtAppearanceToNextAvailableSpot(IList<IPage> pages, IPaginationItem item)
        {
            var appearanceForLayout = item.Item as ICdtExtensionAppearanceModel;
            if (appearanceForLayout == null)
            {
                return false;
            }

            // Find the last page that contains an item with the appearance's extension ID.
            var lastSimilarAppearancePage = pages.LastOrDefault(p => p.Items.Any(i =>
            {
                var iAppearance = i.Item as ICdtExtensionAppearanceModel;
                return iAppearance != null && iAppearance.ExtensionViewModel.Id == appearanceForLayout.ExtensionViewModel.Id;
            }));

            if (lastSimilarAppearancePage != null)
            {
                if (lastSimilarAppearancePage.HasSpace)
                {
                    // Find the last pagination item on the page that contains an appearance with the same extension ID.
                    var lastSimilarPaginationItem = lastSimilarAppearancePage.Items.LastOrDefault(i =>
                    {
                        var iAppearance = i.Item as ICdtExtensionAppearanceModel;
                        return iAppearance != null && iAppearance.ExtensionViewModel.Id == appearanceForLayout.ExtensionViewModel.Id;
                    });
                    // Example: same-extension items in slots 3 and 5 and a blank in slot 7 put the
                    // item in slot 7. A blank only in slot 1 is not used, and the item moves to a
                    // later page.
                    var lastSimilarPaginationItemIndex = lastSimilarAppearancePage.Items.IndexOf(lastSimilarPaginationItem);

                    // Find the next position with a blank button after the last similar pagination item.
                    var nextBlankButtonPosition =
                        lastSimilarAppearancePage.Items.IndexOf(lastSimilarAppearancePage.Items.Skip(lastSimilarPaginationItemIndex + 1).FirstOrDefault(i => i.IsBlank));

                    if (nextBlankButtonPosition == -1)
                    {
                        // No space in current page add item to next available whether in a new etension page or other page and then move to blank page
                        return TryAddItemToFirstAvailableSpot(pages, item, lastSimilarAppearancePage);
                    }
                    else
                    {
                        // Overwrite the blank button with the appearance.
                        lastSimilarAppearancePage.Items[nextBlankButtonPosition] = item;
                        return true;
                    }
                }
                else
                {
                    return TryAddItemToFirstAvailableSpot(pages, item, lastSimilarAppearancePage);
                }
            }

            // Extension pages do not exist, add to next available page
            return TryAddItemToFirstAvailableSpot(pages, item);
        }

        /// <summary>
        /// Checks the favorite page first, then the normal pages. A slot matches on its item's id
        /// or, for a box-on wrapper, on the reference of the speed dial it wraps. Returns null when
        /// no page matches.
        /// </summary>
        public IPage GetPage(string c9RefNum)
        {
            if (FavoritePage.Items.Any(i =>
            {
                if (i.Id == c9RefNum) return true;
                if (!i.IsFloat)
                {
                    var wrapper = i.Item as ICdtBoxOnDialPadItem;
                    if (wrapper != null)
                    {
                        return wrapper.Underlying?.BoxOnInfo?.SpeedDial?.C9RefNum == c9RefNum;
                    }
                }
                return false;
            })) return FavoritePage;

            return Pages.FirstOrDefault(x => x.Items.Any(i =>
            {
                if (i.Id == c9RefNum) return true;
                if (!i.IsFloat)
                {
                    var wrapper = i.Item as ICdtBoxOnDialPadItem;
                    if (wrapper != null)
                    {
                        return wrapper.Underlying?.BoxOnInfo?.SpeedDial?.C9RefNum == c9RefNum;
                    }
                }
                return false;
            }));
        }

        /// <summary>
        /// Rebuilds the pages from the login layout. Pending buttons are created first so saved
        /// pending entries can resolve. Each saved entry takes its matching item out of the
        /// unmapped list, and whatever remains is then placed by type. Returns true when any
        /// leftover item was added to a page.
        /// </summary>
        private bool SetupSavedLayout()
        {
            _logService.Info("Setting up Layout. Saved Layout: " + _pageLayoutAtLogin.Pages.ToJson());

            //create Pending Buttons and Add to Pages
            CreatePendingButtons();
            // CDT appearances join the unmapped list only when their extension appears in the
            // saved layout. Appearances of other extensions stay off the pages.
            var unmappedPaginationItems = AllItems.Where(x => !(x.Item is ICdtExtensionAppearanceModel)).ToList();
            unmappedPaginationItems.AddRange(GetUnmappedCdtAppearances());
            var favPage = CreateFavoritePage(_pageLayoutAtLogin.FavoritesPage, unmappedPaginationItems);
            var pages = new List<IPage>();

            foreach (var page in _pageLayoutAtLogin.Pages)
            {
                // Saved entries beyond 16 are dropped, and entries with no matching item become
                // blanks, where the favorite page uses floats.
                var headerPage = new Page(_paginationLayoutEditService)
                {
                    Name = page.Name,
                    Items = new ObservableCollection<IPaginationItem>(page.Items.Take(SpacesPerPage)
                        .Select(x => GetPaginationItem(x.ItemId, x.Type, unmappedPaginationItems) ??
                                     new BlankPaginationItem(_paginationLayoutEditService)).ToList())
                };

                if (headerPage.Items.Count < SpacesPerPage)
                {
                    // Fill the remaining spaces on the page using blank pagination items.
                    headerPage.Items.AddRange(Enumerable.Range(0, SpacesPerPage - page.Items.Count)
                        .Select(x => new BlankPaginationItem(_paginationLayoutEditService)));
                }

                pages.Add(headerPage);
                _logService.Info($"Setting up Layout. {page.Name} created, Index {pages.Count - 1}.");
            }

            var addReceived = false;
            // Minimum pages are added before the leftovers are placed, so the leftovers can use
            // their blank slots.
            MakeBlankPages(pages);

            // Add unmapped buttons to available space on pages
            foreach (var item in unmappedPaginationItems)
            {
                // Leftover buttons and SIP intercoms take the first free slot or a new page.
                // Leftover speed dials are removed from AllItems and the factory instead of being
                // placed. Leftover CDT appearances are kept next to their extension's other slots.
                // Any other item type is left unplaced.
                switch (item.Item)
                {
                    case IButtonDialPadItem button:
                        if (TryAddItemToFirstAvailableSpot(pages, item))
                        {
                            _logService.Info($"Setting up Layout. Unmapped Button {button.C9RefNum} added to page.");
                            addReceived = true;
                        }
                        else
                        {
                            // A button that cannot be placed has ToggleFloat called only when its
                            // AllowFloat is false.
                            if (!button.AllowFloat)
                                button.ToggleFloat();
                            _logService.Error($"No space to add button to Layout. ID: {button.C9RefNum}. Button subscribed and set to float.");
                        }
                        break;

                    case ISipDynamicIntercomSpeedDialModel sd:
                        if (TryAddItemToFirstAvailableSpot(pages, item))
                        {
                            _logService.Info($"Setting up Layout. Unmapped Button {sd.User.UserName} added to page.");
                            addReceived = true;
                        }
                        
                        else
                        {
                            _logService.Error($"No space to add button to Layout. ID: {sd.User.UserName}. Button subscribed and set to float.");
                        }
                        break;

                    case ISpeedDialViewModel sd:
                        AllItems.Remove(item);
                        _speedDialExtensionManagerFactory.RemoveSpeedDial(sd.C9RefNum);
                        break;

                    case ICdtExtensionAppearanceModel ap:
                        if (TryAddCdtAppearanceToNextAvailableSpot(pages, item))
                        {
                            _logService.Info($"Setting up Layout. Unmapped Appearance {ap.C9RefNum} added to page.");
                            addReceived = true;
                        }
                        else
                        {
                            _logService.Error($"No space to add cdt appearance to Layout. ID: {ap.C9RefNum}. Appearance set to float.");
                        }
                        break;
                }
            }


            // Update Service
            UpdatePages(pages, null, favPage);

            return addReceived;
        }


        /// <summary>
        /// Turns each startup pending connection whose reference appears as a pending entry in the
        /// login layout into a PendingButton item in AllItems, and hands the buttons to the cloud
        /// hub. Normal-page entries are matched ignoring case; favorite-page entries use an ordinal
        /// comparison.
        /// </summary>
        private void CreatePendingButtons()
        {
            var pendingItems = _pageLayoutAtLogin.Pages.SelectMany(x => x.Items).Where(item => item.Type == ItemType.PendingButton);
            // Null when the login layout has no favorite page; the null-conditional below then
            // counts that as no match.
            var favoritePendingItems = _pageLayoutAtLogin.FavoritesPage?.Items.Select(x => x).Where(item => item.Type == ItemType.PendingButton);

            //Create Pending button each pending item and check existing created button
            var pendingConnections = _buttonConnectionManager.Value.StartupPendingConnections.Where(x =>
                pendingItems.Any(item => string.Equals(item.ItemId, x.C9RefNum, StringComparison.InvariantCultureIgnoreCase)) ||
                (favoritePendingItems?.Any(item => string.Equals(item.ItemId, x.C9RefNum)) ?? false));

            var pendingButtons = new List<IPendingButton>();
            foreach (var connection in pendingConnections)
            {
                pendingButtons.Add(new PendingButton(connection.ToInvitationConnection(), _invitationService.Value));
            }

            AllItems.AddRange(pendingButtons.Select(btn => new PaginationItem(btn, _paginationLayoutEditService)));

            _cloudHubService.SetupButtons(pendingButtons);
        }


        /// <summary>
        /// Returns the AllItems appearances of every CDT extension whose id the login layout holds
        /// in a CDT entry, on the favorite page or a normal page. Outside CloudDialTone mode, or
        /// when the extensions are not CDT, it returns an empty list. The result is evaluated
        /// lazily when the caller adds it to its list.
        /// </summary>
        private IEnumerable<IPaginationItem> GetUnmappedCdtAppearances()
        {
            if (_speedDialExtensionManagerFactory.ExtensionMode != ExtensionMode.CloudDialTone ||
                !(_speedDialExtensionManagerFactory.Extensions is IEnumerable<ICdtExtensionViewModel> extensions))
            {
                return new List<IPaginationItem>();
            }

            var mappedExtension = new List<ICdtExtensionViewModel>();
            foreach (var extension in extensions)
            {
                if (_pageLayoutAtLogin.FavoritesPage != null &&
                    _pageLayoutAtLogin.FavoritesPage.Items
                    .Any(i => i.ItemId == extension.Id.ToString() && i.Type == ItemType.CDT))
                {
                    mappedExtension.Add(extension);
                    continue;
                }

                if (_pageLayoutAtLogin.Pages
                    .FirstOrDefault(x => x.Items.Any(i => i.ItemId == extension.Id.ToString() && i.Type == ItemType.CDT)) != null)
                {
                    mappedExtension.Add(extension);
                }
            }

            return AllItems.Where(x =>
            {
                if (x.Item is ICdtExtensionAppearanceModel appearance)
                {
                    return mappedExtension.Contains(appearance.ExtensionViewModel);
                }
                return false;
            });
        }

        /// <summary>
        /// Resolves one saved entry. CDT entries match any unmapped appearance of the extension
        /// with that id; other entries need both the id and the derived type. A match is removed
        /// from the unmapped list so it cannot fill two slots, and a CDT match marks its extension
        /// as provisioned. Empty ids and misses return null, and the caller fills the slot.
        /// </summary>
        private IPaginationItem GetPaginationItem(string paginationItemId, ItemType paginationItemType, ICollection<IPaginationItem> unMappedPaginationItems)
        {
            if (string.IsNullOrEmpty(paginationItemId))
                return null;

            // Example: three saved CDT entries carrying one extension id take that extension's
            // first three unmapped appearances, in AllItems order.
            var item = paginationItemType == ItemType.CDT ?
                unMappedPaginationItems.FirstOrDefault(i => i.Item is ICdtExtensionAppearanceModel appearance &&
                                                         appearance.ExtensionViewModel.Id.ToString() == paginationItemId) :
                unMappedPaginationItems.FirstOrDefault(i => i.Id == paginationItemId && ConvertItemToType(i) == paginationItemType);
            if (item != null)
            {
                unMappedPaginationItems.Remove(item);
                if (item.Item is ICdtExtensionAppearanceModel ap)
                {
                    ap.ExtensionViewModel.UpdateProvisionedStatus(true);
                }
                return item;
            }
            _logService.Info($"Pagination item {paginationItemId} not found.");
            return null;
        }

        /// <summary>
        /// Builds a first layout when migration is required. REST categories win if they hold any
        /// cached items, then categories from local settings, and otherwise all buttons go on
        /// unnamed pages. Broadcast pages, speed-dial pages, a blank favorite page and minimum-page
        /// padding follow, and UpdatePages publishes the result.
        /// </summary>
        private async Task MigrateLayout()
        {
            _logService.Info("Pagination Migration Starting");
            var pages = new List<IPage>();

            // Attempt to retrieve categories from REST
            var categoryLayout = await GetCategories();
            if (categoryLayout != null &&
                (categoryLayout.DefaultCategory.CachedItems.Any() ||
                 categoryLayout.Categories.Any(x => x.CachedItems.Any())))
            {
                _logService.Info($"Migrating from categories retireved from REST: {categoryLayout.ToJson()}");
                MigrateCategories(pages, categoryLayout.Categories, categoryLayout.DefaultCategory);
            }
            //Attempt to retrieve applicationSettings from local file
            else if (_applicationSettingsCacheService.Categories.Any())
            {
                _logService.Info($"Migrating from categories retireved from local file: {_applicationSettingsCacheService.Categories.ToJson()}");
                MigrateCategories(pages, _applicationSettingsCacheService.Categories, _applicationSettingsCacheService.DefaultCategory);
            }
            else // No categories exist - make the default
            {
                var buttonItems = AllItems.Where(x => x.Item is IButtonDialPadItem).ToList();
                _logService.Info($"No categories to migrate. Migrating {buttonItems.Count} buttons.");
                pages.AddRange(ItemsToPages(buttonItems));
            }

            //Add broadcast
            var broadcastItems = AllItems.Where(x => x.Item.CallType == CallType.AudioBroadcast).ToList();
            _logService.Info($"Migrating Audio Broadcast. {broadcastItems.Count} channels.");
            // Broadcast items become pages named Broadcast, Broadcast 2 and so on.
            pages.AddRange(ItemsToPages(broadcastItems, "Broadcast"));

            //Add Speeddials
            pages.AddRange(MigrateSpeedDialsToPages(pages));

            //Add Favorites Page
            var favPage = QuabeVia.Components.Pagination.FavoritePage.CreateBlankFavoritePage(FavoritePageSpaces, _paginationLayoutEditService);

            // Make blank pages to meet the minimum page requirement if required.
            MakeBlankPages(pages);

            UpdatePages(pages, null, favPage);
        }

        /// <summary>
        /// Puts speed dials 16 to a page on pages named C2C, C2C 2 and so on, which are returned
        /// separately from the given pages. GetPaginationItem removes each placed speed dial from
        /// the unmapped list. Speed dials left over once the page limit is reached go into free
        /// slots of the given pages, or are removed from AllItems and the factory.
        /// </summary>
        private IEnumerable<IPage> MigrateSpeedDialsToPages(List<IPage> pages)
        {
            var resultPages = new List<IPage>();

            var unmappedSpeedDials = AllItems.Where(x => x.Item is ISpeedDialViewModel).ToList();
            _logService.Info($"Migrating Speed dials. {unmappedSpeedDials.Count} speed dials to be migrated.");

            // Example: 35 speed dials need ceiling(35 / 16) = 3 pages, holding 16, 16 and 3 speed
            // dials, the last padded with 13 blanks.
            var requiredMaximumPages = (int)Math.Ceiling((double)unmappedSpeedDials.Count / SpacesPerPage);
            _logService.Info($"Migrating Speed dials. {requiredMaximumPages} pages required.");

            var speedDials = unmappedSpeedDials.ToList();
            for (int i = 0; i < requiredMaximumPages; i++)
            {
                // Counts the speed-dial pages with the pages already built for the migrated layout.
                if (resultPages.Count + pages.Count >= ApplicationSizeService.MaximumPages)
                {
                    // The number of speed dials are too many to fit on the maximum pages
                    // supported break and the remaining speed dials are added to the first
                    // available spot on the pages being built.
                    _logService.Info($"Migrating Speed dials. Pages reached maximum alowed");
                    break;
                }

                // speedDials is a fixed copy, so skipping by page index stays aligned while
                // unmappedSpeedDials shrinks.
                var newSpeedDialItems = speedDials.Skip(SpacesPerPage * i).Take(SpacesPerPage).ToList();

                var page = new Page(_paginationLayoutEditService)
                {
                    Name = i == 0 ? "C2C" : $"C2C {i + 1}",
                    Items = new ObservableCollection<IPaginationItem>(newSpeedDialItems.Select(sd =>
                        GetPaginationItem(sd.Id, ItemType.SpeedDial, unmappedSpeedDials) ??
                        new BlankPaginationItem(_paginationLayoutEditService)).ToList())
                };

                // Fill the remaining spaces on the page using blank pagination items.
                page.Items.AddRange(Enumerable.Range(0, SpacesPerPage - page.Items.Count)
                    .Select(x => new BlankPaginationItem(_paginationLayoutEditService)));

                resultPages.Add(page);
                _logService.Info($"Migrating Speed dials. {page.Name} created.");
            }

            // Note with the introduction of multiple speed-dial categories on Pages, we need to attempt to add
            // remaining speed-dials to the first available space. If no space is available the speed-dials are discarded
            if (unmappedSpeedDials.Any())
            {
                _logService.Info($"Migrating Speed dials. Unmapped speed dials. {unmappedSpeedDials.Count} speed dials to be added to first available page.");
                foreach (var sd in unmappedSpeedDials)
                {
                    // Overflow speed dials go into the pages being built; those that do not fit are
                    // removed from AllItems and the factory.
                    if (!TryAddItemToFirstAvailableSpot(pages, sd))
                    {
                        _logService.Info($"Migrating Speed dials. Unmapped speed dial {sd.Item.C9RefNum}.");
                        AllItems.Remove(sd);
                        _speedDialExtensionManagerFactory.RemoveSpeedDial(sd.Item.C9RefNum);
                    }
                }
            }

            return resultPages;
        }

        /// <summary>
        /// Each named category becomes pages under its own name, in order. The default category
        /// then becomes unnamed pages that also collect every button no category used. Button ids
        /// must be unique, because ToDictionary throws on a duplicate key.
        /// </summary>
        private void MigrateCategories(List<IPage> pages, IEnumerable<CategoryDTO> categories, CategoryDTO defaultCategory)
        {
            var unmappedButtons = AllItems.Where(x => x.Item is IButtonDialPadItem).ToDictionary(item => item.Id, item =>item);
            _logService.Info($"Migrating from categories. Total of {unmappedButtons.Count} buttons to migrate");

            if (categories != null)
            {
                foreach (var category in categories)
                {
                    pages.AddRange(ItemsToPages(MapCategoryToPaginationItem(category.CachedItems, unmappedButtons), category.Name));
                    _logService.Info($"Migrating from categories. {category.Name} migrated");
                }
            }

            pages.AddRange(ItemsToPages(MapCategoryToPaginationItem(defaultCategory.CachedItems, unmappedButtons, true)));
            _logService.Info($"Migrating from categories. Default category migrated");
        }

        /// <summary>
        /// Cached entries resolve by id against all of AllItems, taking the first match, so an id
        /// listed in two categories puts the same item in both. Ids that are not found are only
        /// logged.
        /// </summary>
        private ICollection<IPaginationItem> MapCategoryToPaginationItem(IEnumerable<CategoryItemDTO> categoryCachedItems, IDictionary<string, IPaginationItem> unmappedButtons, bool isDefault = false)
        {
            var items = new List<IPaginationItem>();
            foreach (var categoryCachedItem in categoryCachedItems)
            {
                if (AllItems.Any(x => x.Id == categoryCachedItem.Id))
                {
                    var item = AllItems.First(x => x.Id == categoryCachedItem.Id);
                    items.Add(item);
                    unmappedButtons.Remove(item.Id);
                }
                else
                {
                    _logService.Info($"Migrating from categories. Item {categoryCachedItem.Id} not found. Will not be migrated to page.");
                }
            }
            // Only the default category receives the buttons still unmapped after all the named
            // categories.
            if (isDefault && unmappedButtons.Any())
            {
                _logService.Info($"Migrating from categories. Adding {unmappedButtons.Count} unmapped buttons to default page.");
                items.AddRange(unmappedButtons.Values);
            }
            return items;
        }

        /// <summary>
        /// Splits the items into 16-slot pages, padding the last page with blanks. Example: 20
        /// items named X give page X with 16 items and page X 2 with 4 items and 12 blanks. An
        /// empty name leaves the pages unnamed, and no items give no pages.
        /// </summary>
        private IEnumerable<IPage> ItemsToPages(ICollection<IPaginationItem> items, string name = null)
        {
            var resultPages = new List<IPage>();
            _logService.Info($"Migration. {items.Count} items to be migrated to pages. Name {name}");

            var requiredMaximumPages = (int)Math.Ceiling((double)items.Count / SpacesPerPage);
            _logService.Info($"Migration. {requiredMaximumPages} pages required.");

            for (int i = 0; i < requiredMaximumPages; i++)
            {
                var newSpeedDialItems = items.Skip(SpacesPerPage * i).Take(SpacesPerPage);

                var page = new Page(_paginationLayoutEditService)
                {
                    Items = new ObservableCollection<IPaginationItem>(newSpeedDialItems),
                    Name = string.IsNullOrEmpty(name) ? null : (i == 0 ? $"{name}" : $"{name} {i + 1}")
                };

                page.Items.AddRange(Enumerable.Range(0, SpacesPerPage - page.Items.Count)
                    .Select(x => new BlankPaginationItem(_paginationLayoutEditService)));

                resultPages.Add(page);
                _logService.Info($"Migration. {page.Name} page created");
            }

            return resultPages;
        }

        /// <summary>
        /// Refreshes connection counts, then sends the given pages and the current favorite page
        /// with the last known version and timestamp. On success with data, the stored version and
        /// timestamp take the server's values. Returns whether the request succeeded.
        /// </summary>
        public async Task<bool> SaveAsync(IList<IPage> pages)
        {
            _connectionCountController.Value.RefreshStatus();
            var pageLayout = new UserPages
            {
                LastUpdated = _lastUpdated,
                Version = _version,
            };
            pageLayout.Pages.AddRange(ConvertPagesToDto(pages.ToList()));
            // FavoritePage must be set, because PageToDto reads its name and items.
            pageLayout.FavoritesPage = PageToDto(FavoritePage);
            var parameters = new Dictionary<string, string> { { "cmd", "pages" }, { "action", "user" } };
            var response = await _protobufService.PutAsync<UserPages>(parameters, pageLayout, "Error on saving pagination layout");
            if (response.IsSuccessStatusCode && response.Data != null)
            {
                var data = response.Data.First();
                _version = data.Version;
                _lastUpdated = data.LastUpdated;
            }
            return response.IsSuccessStatusCode;
        }

        public ObservableCollection<IPage> DisplayedPages
        {
            get => _displayedPages;
            set => SetProperty(ref _displayedPages, value);
        }

        private IEnumerable<DrariRia.Dto.Page> ConvertPagesToDto(IEnumerable<IPage> pages)
        {
            var repeatedFields = new Google.Protobuf.Collections.RepeatedField<DrariRia.Dto.Page>();
            foreach (var page in pages)
            {
                repeatedFields.Add(PageToDto(page));
            }
            return repeatedFields;
        }

        private DrariRia.Dto.Page PageToDto(IPage page)
        {
            // A null page name is saved as an empty string.
            var pageDTO = new DrariRia.Dto.Page { Name = page.Name ?? string.Empty };
            pageDTO.Items.AddRange(ConvertItemsToDto(page.Items));
            return pageDTO;
        }

        private IEnumerable<Item> ConvertItemsToDto(ObservableCollection<IPaginationItem> pageItems)
        {
            var repeatedFields = new Google.Protobuf.Collections.RepeatedField<Item>();
            foreach (var paginationItem in pageItems)
            {
                // Float slots are saved as blank entries with an empty id.
                var item = new Item
                {
                    ItemId = paginationItem.IsFloat ? string.Empty : ConvertItemToId(paginationItem),
                    Type = paginationItem.IsFloat ? ItemType.Blank : ConvertItemToType(paginationItem)
                };
                repeatedFields.Add(item);
            }
            return repeatedFields;
        }

        /// <summary>
        /// CDT appearances are saved under their extension id, so all appearances of one extension
        /// share a saved id and differ only by slot. A box-on wrapper is saved under the reference
        /// of the speed dial it wraps.
        /// </summary>
        private static string ConvertItemToId(IPaginationItem item)
        {
            switch (item.Item)
            {
                case ICdtExtensionAppearanceModel extensionModel:
                    return extensionModel.ExtensionViewModel.Id.ToString();

                case ICdtBoxOnDialPadItem boxOnModel:
                    if (boxOnModel.Underlying != null) return boxOnModel.Underlying.BoxOnInfo?.SpeedDial?.C9RefNum ?? string.Empty; // Special case for boxon wrapper speed-dial. Always use underlying.
                    // A box-on wrapper with no underlying item has no id.
                    return null;

                default:
                    return item.Id;
            }
        }

        /// <summary>
        /// Derives the saved type. Pending items are checked first, then the call type, and
        /// intercom, PBX and CloudDialTone are split further by the concrete item kind. A box-on
        /// wrapper counts as a speed dial only when it wraps one, and unlisted call types are saved
        /// as blank.
        /// </summary>
        private static ItemType ConvertItemToType(IPaginationItem item)
        {
            if (item.Item.IsPending) return ItemType.PendingButton;

            switch (item.Item.CallType)
            {
                case CallType.None: return ItemType.Blank;
                case CallType.ShoutDown: case CallType.RingDown: case CallType.NonMulticastHoot: case CallType.TvAudio: case CallType.GroupBroadcast: return ItemType.Button;
                case CallType.Intercom: return item.Item is ISipDynamicIntercomSpeedDialModel ? ItemType.DynamicIntercom : ItemType.Button;
                case CallType.Pbx: return item.Item is IPbxExtensionAppearanceViewModel ? ItemType.PBX : ItemType.SpeedDial;
                case CallType.CloudDialTone:
                    if (item.Item is CdtBoxOnExtensionAppearanceModel boxOn)
                        return boxOn.Underlying.BoxOnInfo?.SpeedDial != null ? ItemType.SpeedDial : ItemType.Blank;
                    return item.Item is ICdtExtensionAppearanceModel ? ItemType.CDT : ItemType.SpeedDial;
                case CallType.AudioBroadcast: return ItemType.BroadcastTo;
                case CallType.HootIntercom: return ItemType.C2C;
                default: return ItemType.Blank;
            }
        }

        /// <summary>
        /// Returns the first category layout only when the call succeeds and that layout has a
        /// default category. Otherwise it returns null, and MigrateLayout falls back to local
        /// settings.
        /// </summary>
        private async Task<CategoryLayoutDTO> GetCategories()
        {
            var parameters = new Dictionary<string, string> { { "cmd", "buttonLayout" }, { "action", "user" } };
            var response = await _restCallService.GetAsync<CategoryLayoutDTO>(parameters, "failed to retrieve category layout");
            if (response.IsSuccessStatusCode && response.Data != null && response.Data.Any() && response.Data.First()?.DefaultCategory != null)
            {
                return response.Data.First();
            }
            return null;
        }

        /// <summary>
        /// Yields the items on the displayed pages except audio broadcasts, then the favorite
        /// page's non-float items.
        /// </summary>
        public IEnumerable<IDialPadItem> GetVisibleItems()
        {
            foreach (var pageItem in DisplayedPages.SelectMany(p => p.Items).Where(i => i.Item.CallType != CallType.AudioBroadcast))
            {
                yield return pageItem.Item;
            }
            if (FavoritePage != null)
            {
                foreach (var item in FavoritePage.Items)
                {
                    if (!item.IsFloat)
                        yield return item.Item;
                }
            }
        }

        /// <summary>
        /// Compares against the lowercased result header of every non-float item on the normal
        /// pages and the favorite page. The search text is not lowercased, so it matches only when
        /// given in lowercase. The result is evaluated lazily.
        /// </summary>
        public IEnumerable<ISearchResult> Search(string searchText)
        {
            var pages = new List<IPage>(Pages) { FavoritePage };

            return pages.SelectMany(p => p.Items.Where(i => !i.IsFloat && !string.IsNullOrEmpty(i.Item.ResultHeader) &&i.Item.ResultHeader.ToLowerInvariant().Contains(searchText)));
        }

        /// <summary>
        /// Lists the normal pages, then the favorite page, then a blank choice while another page
        /// may still be added.
        /// </summary>
        public IEnumerable<IConnectionPage> GetSelectablePages()
        {
            foreach (var page in Pages.Select(p => new ConnectionPage(p)))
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
        /// Offers only normal pages with a free slot; the favorite page is not included.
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
        /// Central publish step. It replaces the page list and renumbers pages from 1. Unless a
        /// page one is passed in, it keeps the current page one if that page survives, or falls
        /// back to the first page. It then sets the favorite page, refreshes InPages flags and
        /// pushes the layout to the float manager and cloud hub. With no pages, page one is left
        /// unchanged.
        /// </summary>
        public void UpdatePages(IList<IPage> pages, IPage pageOne, IPage favPage)
        {
            Pages = pages;
            
            if (Pages.Any())
            {
                for (int i = 0; i < _pages.Count; i++)
                {
                    var pageNumber = i + 1;
                    _pages[i].Number = pageNumber;
                }

                if (pageOne == null)
                {
                    // Example: if the old page one was removed, IndexOf returns -1 and the first
                    // page becomes page one.
                    PageOne = _pages.IndexOf(PageOne) == -1 ? _pages[0] : PageOne;
                }
                else
                {
                    PageOne = pageOne;
                }
            }

            FavoritePage = favPage;
            RefreshInPageStatuses();
            FloatManager.SetFavoritePage(GetVisibleItems().ToList(), FavoritePage);
            _cloudHubService.UpdatePages(_pages, PageOne, FavoritePage);
        }

        /// <summary>
        /// Refreshes the float manager's visible items after the PageOne setter has rotated
        /// DisplayedPages.
        /// </summary>
        public void UpdatePageOne(IPage pageOne, bool disableCloudHubModeCancel = false)
        {
            PageOne = pageOne;
            FloatManager.SetVisibleItems(GetVisibleItems().ToList());
            _cloudHubService.UpdatePages(PageOne, disableCloudHubModeCancel);
        }

        /// <summary>
        /// Must run on the dispatcher thread and throws otherwise. Approved pending items become
        /// real buttons in their slots. Pending items whose state is neither approved nor still
        /// pending are removed. With doUpdateNewOnly, only items whose reference is among the given
        /// states are checked.
        /// </summary>
        public async Task UpdatePendingButtons(IDictionary<string, ConnectionState> connectionStates,
            bool doUpdateNewOnly = false)
        {
            if (!_dispatcherProvider.Dispatcher.CheckAccess())
            {
                throw new Exception("must be invoked from dispatcher");
            }
            var saveNeeded = false;
            var enabledSfuButtons = new List<string>();

            var pendingButtons = AllItems.Where(i => i.Item.IsPending);
            if (doUpdateNewOnly)
            {
                pendingButtons = pendingButtons.Where(x => connectionStates.Keys.Contains(x.Item.C9RefNum, StringComparer.InvariantCultureIgnoreCase));
            }

            foreach (var pendingButton in pendingButtons.ToList())
            {
                var pendingButtonItem = pendingButton.Item as IPendingButton;
                // A pending item becomes a real button only when no other item in AllItems shares
                // its id (case-insensitive) and its connection state is Approved; otherwise, unless
                // the state is still Pending, it is removed.
                if (pendingButtonItem != null && !AllItems.Any(i => string.Equals(i.Id, pendingButton.Id, StringComparison.InvariantCultureIgnoreCase) && i != pendingButton) &&
                    connectionStates.Any(i => string.Equals(i.Key, pendingButtonItem.C9RefNum, StringComparison.InvariantCultureIgnoreCase) && i.Value == ConnectionState.Approved))
                {
                    //Make button
                    var page = GetPage(pendingButton.Id);
                    // page is null when no page holds the pending item; the replace below is then
                    // skipped.
                    var button = await pendingButtonItem.MakeButton(_userInfoCacheService.Value, page);

                    if (button == null)
                    {
                        // Button could not be created, maybe it was deleted from the community... remove it from the pagination
                        saveNeeded |= RemoveItem(pendingButton.Item.C9RefNum, ItemType.PendingButton);
                        if (saveNeeded)
                        {
                            _cloudHubService.RemoveButton(pendingButton.Item);
                        }
                        continue;
                    }

                    // The new item wraps the store button whose reference equals the pending
                    // item's id, compared case-sensitively.
                    var paginationItem = new PaginationItem(_buttonStore.Buttons.FirstOrDefault(btn => btn.C9RefNum.Equals(pendingButton.Id)), _paginationLayoutEditService);
                    AllItems.Add(paginationItem);
                    page?.Replace(pendingButton, paginationItem);
                    AllItems.Remove(pendingButton);

                    // Add it to the Flex mode
                    var buttonIndex = Items.IndexOf(pendingButton);
                    // The real button takes the pending item's exact index in the flex list.
                    if (buttonIndex != -1)
                    {
                        Items.Remove(pendingButton);
                        Items.Insert(buttonIndex, paginationItem);
                    }

                    saveNeeded = true;

                    _cloudHubService.AddButton(paginationItem.Item);
                    _cloudHubService.RemoveButton(pendingButton.Item);
                    // Non-multicast hoot and TV audio buttons, and SFU buttons when SFU is
                    // enabled, are collected and passed to the SFU service in one call after the
                    // loop.
                    if ((ButtonArrHelper.IsNonMultiCastHootButton(button) ||
                         ButtonArrHelper.IsNonMultiCastTvAudio(button)) ||
                        (_userPreferenceCacheService.General.SfuEnabled == true &&
                         button.Sfu == 1))
                    {
                        enabledSfuButtons.Add(button.C9RefNum);
                    }
                }
                else if (!connectionStates.Any(i => string.Equals(i.Key, pendingButton.Item.C9RefNum, StringComparison.InvariantCultureIgnoreCase) && i.Value == ConnectionState.Pending))
                {
                    saveNeeded |= RemoveItem(pendingButton.Item.C9RefNum, ItemType.PendingButton);
                    if (saveNeeded)
                    {
                        _cloudHubService.RemoveButton(pendingButton.Item);
                    }
                }
            }

            if (enabledSfuButtons.Count > 0)
            {
                _sfuService.SetEnabledSfuButtons(enabledSfuButtons.ToArray());
            }

            // One republish and save covers every change made in the loop.
            if (saveNeeded)
            {
                UpdatePages(Pages.ToList(), null, FavoritePage);
                SaveAsync(Pages.ToList());
            }
        }

        /// <summary>
        /// Wraps the connection in a pending button and places it through AddItem, which also saves
        /// and notifies the cloud hub.
        /// </summary>
        public void AddPendingButtonToPage(IInvitationConnection connectionViewModel, IPage page)
        {
            var pendingButton = new PendingButton(connectionViewModel, _invitationService.Value);
            AddItem(pendingButton, page);
        }

        /// <summary>
        /// Sets InPages on every pagination-aware item in AllItems to whether a normal page holds
        /// it; the favorite page is not counted.
        /// </summary>
        private void RefreshInPageStatuses()
        {
            var visibleButtons = Pages.SelectMany(p => p.Items.Select(x => x.Item)).OfType<IPaginationAware>().ToList();
            foreach (var item in AllItems.Select(i => i.Item).OfType<IPaginationAware>())
            {
                item.InPages = visibleButtons.Any(p => p == item);
            }
        }

        /// <summary>
        /// Counts pending entries of the given call type in the login layout, across the normal
        /// pages plus the favorite page when present. It reads the layout stored at login, not the
        /// current pages.
        /// </summary>
        public int PendingButtonCount(CallType callType)
        {
            var inPages = _pageLayoutAtLogin.Pages.SelectMany(x => x.Items).Where(item => item.Type == ItemType.PendingButton &&
                CallButtonTypes.GetCallType(item.ItemId) == callType).ToList().Count;

            //Check Favorite
            var inFav = 0;
            if (_pageLayoutAtLogin.FavoritesPage != null)
            {
                inFav = _pageLayoutAtLogin.FavoritesPage.Items.Select(x => x).Where(item => item.Type == ItemType.PendingButton &&
                    CallButtonTypes.GetCallType(item.ItemId) == callType).ToList().Count;
            }

            return inPages + inFav;
        }

        /// <summary>
        /// Supplies the login layout, version and timestamp directly, instead of
        /// LoadPageLayoutAsync, for InitialiseAsync and SaveAsync to use.
        /// </summary>
        public void InitData(UserPages data)
        {
            _pageLayoutAtLogin = data;
            _version = data.Version;
            _lastUpdated = data.LastUpdated;
        }
    }
}
