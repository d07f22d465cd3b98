/*
 * Drives a global search dialog: loading starts background fetches of connections and the user's
 * groups and lists recent searches, and each changed filter text runs a sectioned search whose
 * rows are bound to the view. Search normalises the text, and for 2 to 200 characters starts
 * OnSearch without awaiting it. OnSearch cancels any earlier search, then adds rows section by
 * section (buttons, extensions, intercom, contacts, directory), each section under a header row
 * and each capped at five rows. It checks the per-search token between steps, so an outdated
 * search stops adding rows. OnSearch does nothing unless OnLoad has created the load token source
 * and OnUnload has not since cleared it. Keyboard commands move a single selection with
 * wrap-around and run the selected row's default action by its runtime type, and recent searches
 * are saved to the application settings cache after each change.
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Services.UserService;
using C9CallTypes.Intercom.Wpf.GlobalSearchView;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.GlobalSearch;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Community;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.EnhancedDirectory;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Directory;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.ProductType;
using DrameNix.Common.Wpf.Services;
using IOutlookService = DrameNix.Common.Wpf.Services.IOutlookService;
using DrameNix.Contracts.Contacts;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Community;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.GlobalSearch.SearchResults;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.Controls.Dialog;
using CloseSource = DrameNix.Common.Controls.Dialog.CloseSource;
using Loggers = C9Logging.Contracts.Loggers;

namespace QuabeVia.Components.GlobalSearch
{
    /// <summary>
    /// View model behind the global search dialog, exposing results, recent searches, selection and
    /// commands to the view and raising OnClosed when the dialog should close.
    /// </summary>
    public class GlobalSearchViewModel : BindableBase, IGlobalSearchViewModel
    {
        private readonly ILogService _logService;
        private readonly IButtonConnectionManager _buttonConnectionManager;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IApplicationSizeService _applicationSizeService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IPaginationService _paginationService;
        private readonly SearchResults.IGlobalSearchItemFactory _globalSearchItemFactory;
        private readonly IButtonStore _buttonsStore;
        /// <summary>
        /// True while OnSearch is running. It is set back to false in OnSearch's finally block.
        /// </summary>
        private bool _isSearchOngoing;
        /// <summary>
        /// The button cap is shared by page buttons and connections: connections only fill the
        /// slots page buttons leave free.
        /// </summary>
        private const byte NMaxButtonsSearchResultsToDisplay = 5;
        private const byte NMaxContactsSearchResultsToDisplay = 5;
        private const byte NMaxDirectorySearchResultsToDisplay = 5;
        private const byte NMaxExtensionsSearchResultsToDisplay = 5;
        private const byte NMaxConnectionsSearchResultsToDisplay = 5;
        /// <summary>
        /// UpdateRecentSearches drops index 4 when the list is full, which matches this cap of
        /// five.
        /// </summary>
        private const byte NMaxRecentSearchItemsSearchResultsToDisplay = 5;
        private const byte NMaxDynamicIntercomItemsSearchResultsToDisplay = 5;
        private int _searchCount;
        /// <summary>
        /// Created by GetSelfGroups and cleared by OnUnload. It cancels the background loads, and
        /// OnSearch returns at once while it is null or cancelled.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Replaced by each OnSearch call. Cancelling it tells an earlier search, still running, to
        /// stop adding rows.
        /// </summary>
        private CancellationTokenSource _searchCancellationTokenSource;
        /// <summary>
        /// Stays null until the connection load succeeds. FilterConnections returns nothing while
        /// it is null.
        /// </summary>
        private List<ConnectionViewModel> _allConnections;
        private List<Group> _allSelfGroups;
        private string _filterText;
        /// <summary>
        /// Baseline text for Search, which does nothing unless FilterText differs from it. OnUnload
        /// resets it so the same text can be searched again on the next open.
        /// </summary>
        private string _prevFilterText;
        /// <summary>
        /// Non-null while the connection load is pending. SearchConnectionItems awaits it before
        /// reading _allConnections.
        /// </summary>
        private Task _allConnectionTask;
        /// <summary>
        /// Non-null while the groups load is pending. SearchDirectory awaits it before building
        /// community rows.
        /// </summary>
        private Task _allSelfGroupTask;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        /// <summary>
        /// Flipped, not set, by a recent-search click, so every click changes the value and raises
        /// a property change.
        /// </summary>
        private bool _notified;
        private IGlobalSearchItem _selectedItem;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IContactsRepository _contactsRepository;
        private readonly IOutlookService _outlookService;
        private readonly IRestCallService _restCallService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly ITraderProductTypeService _traderProductTypeService;
        /// <summary>
        /// Captured in GetSelfGroups and passed to every community row built in SearchDirectory.
        /// </summary>
        private LoginInfo _userInfo;
        private readonly IDirectoryService _directoryService;
        private readonly ISpeedDialExtensionManagerFactory _extensionManagerFactory;

        /// <summary>
        /// Raised by CloseDialog with the close source, such as NavigateAway or AppLogOut.
        /// </summary>
        public event Action<object> OnClosed;

        public bool IsSearchOngoing
        {
            get => _isSearchOngoing;
            set => SetProperty(ref _isSearchOngoing, value);
        }

        public int SearchCount
        {
            get => _searchCount;
            set => SetProperty(ref _searchCount, value);
        }

        /// <summary>
        /// Stores the services and builds the commands. RecentSearches starts from the settings
        /// cache, and SearchResults starts empty until OnLoad fills it.
        /// </summary>
        public GlobalSearchViewModel(ILogService logService,
            IButtonConnectionManager buttonConnectionManager,
            IDispatcherProvider dispatcherProvider,
            IPaginationService paginationService,
            SearchResults.IGlobalSearchItemFactory globalSearchItemFactory,
            IButtonStore buttonsStore,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IDynamicIntercomUserService dynamicIntercomUserService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IContactsRepository contactsRepository,
            IOutlookService outlookService,
            IRestCallService restCallService,
            IUserInfoCacheService userInfoCacheService,
            IApplicationParameters applicationParameters,
            IDirectoryService directoryService,
            ISpeedDialExtensionManagerFactory extensionManagerFactory,
            ITraderProductTypeService traderProductTypeService,
            IApplicationSizeService applicationSizeService)
        {
            _directoryService = directoryService;
            _extensionManagerFactory = extensionManagerFactory;

            _logService = logService;
            _buttonConnectionManager = buttonConnectionManager;
            _dispatcherProvider = dispatcherProvider;
            _paginationService = paginationService;
            _globalSearchItemFactory = globalSearchItemFactory;
            _buttonsStore = buttonsStore;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _contactsRepository = contactsRepository;
            _outlookService = outlookService;
            _restCallService = restCallService;
            _userInfoCacheService = userInfoCacheService;
            _applicationParameters = applicationParameters;
            _traderProductTypeService = traderProductTypeService;
            _applicationSizeService = applicationSizeService;
            CloseCommand = new DelegateCommand<object>(CloseDialog);
            LocateButtonCommand = new DelegateCommand<IGlobalSearchButtonItem>(LocateButton);
            // Puts the clicked term into the filter and searches. Search still skips the term when
            // it equals the text last searched.
            RecentSearchClickCommand = new DelegateCommand<string>(s =>
            {
                FilterText = s;
                Notified = !Notified;
                Search();
            });
            // Header rows and non-item arguments are ignored, so only rows marked Selectable can
            // become SelectedItem.
            SelectItemCommand = new DelegateCommand<object>(o =>
            {
                var selectedItem = o as IGlobalSearchItem;
                if (selectedItem?.Selectable == true)
                {
                    SelectedItem = selectedItem;
                }
            });
            SearchCommand = new DelegateCommand<string>(s =>
            {
                Search();
            });
            RemoveRecentSearchCommand = new DelegateCommand<string>(RemoveRecentSearch);
            SearchResults = new ObservableCollection<IGlobalSearchItem>();
            RecentSearches = new ObservableCollection<string>(_applicationSettingsCacheService.RecentSearches);
            ChangeSelectionCommand = new DelegateCommand<object>(o =>
            {
                SelectItemUsingKeyboard(o);
            });
            InvokeSelectedItemActionCommand = new DelegateCommand(InvokeDefaultAction);
        }

        /// <summary>
        /// Runs only in automation mode and only outside compact mode. It finds the first
        /// non-floating page item that matches the result, passes its page to UpdatePageOne, flags
        /// the item as notified and closes the dialog with NavigateAway.
        /// </summary>
        private void LocateButton(IGlobalSearchButtonItem item)
        {
            if (!_applicationParameters.AutomationMode)
            {
                return;
            }

            if (_applicationSizeService.IsCompactMode)
            {
                return;
            }

            (IPage Page, IPaginationItem PaginationItem) paginationSearchResult;

            // Extension results are matched by their extension view model, and all other results
            // by DORBEDEX reference number. Floating items are skipped, so only items laid out on a
            // page can be located.
            if(item is GlobalSearchExtensionItem<IAppearance> appearanceSearchResult)
            {
                paginationSearchResult = _paginationService.AllPages.SelectMany(x => x.Items
                    .Where(y => !y.IsFloat && (y.Item as IAppearance<IAppearanceExtension<IAppearance>>)?.ExtensionViewModel == appearanceSearchResult.Underlying)
                    .Select(y => (Page: x, PaginationItem: y)))
                    .FirstOrDefault();
            }
            else
            {
                paginationSearchResult = _paginationService.AllPages.SelectMany(x => x.Items
                   .Where(y => !y.IsFloat && ((IIdSpecific)y.Item).C9RefNum == item.C9Ref)
                   .Select(y => (Page: x, PaginationItem: y)))
                   .FirstOrDefault();
            }

            // FirstOrDefault on a tuple yields a tuple of nulls when nothing matched, so this
            // check is what handles a missing button.
            if(paginationSearchResult.PaginationItem?.Item != null)
            {
                _paginationService.UpdatePageOne(paginationSearchResult.Page, false);
                paginationSearchResult.PaginationItem.Item.Notified = true;
                CloseDialog(CloseSource.NavigateAway);
            }
        }

        /// <summary>
        /// Removes the term's row and the term itself, removes the "RECENT SEARCHES" header once no
        /// term is left, and saves the shortened list.
        /// </summary>
        private void RemoveRecentSearch(string searchTerm)
        {
            var itemToRemove = SearchResults.FirstOrDefault(r => r is GlobalSearchRecentItem item && item.SearchTerm == searchTerm);
            SearchResults.Remove(itemToRemove);
            if (RecentSearches.Contains(searchTerm))
            {
                RecentSearches.Remove(searchTerm);
            }

            if (RecentSearches.Count == 0)
            {
                SearchResults.Remove(SearchResults
                    .FirstOrDefault(r => r is GlobalSearchStaticHeaderItem header && header.Header == "RECENT SEARCHES"));
            }
            // The cache receives a new array of the current terms, and Save persists it.
            _applicationSettingsCacheService.RecentSearches = [.. RecentSearches];
            _applicationSettingsCacheService.Save();
        }

        /// <summary>
        /// Keyboard navigation with wrap-around. The argument is a boxed bool, true to move down.
        /// With nothing selected, or a row no longer listed, the first selectable row is chosen
        /// whatever the direction.
        /// </summary>
        private void SelectItemUsingKeyboard(object isMovingDown)
        {
            if (SelectedItem == null || !SearchResults.Contains(SelectedItem))
            {
                SelectedItem = SearchResults.FirstOrDefault(s => s.Selectable);
            }
            else
            {
                // The argument is only unboxed on this branch. When nothing is selected the
                // direction is never read.
                var isDown = (bool)isMovingDown;
                // SelectedItem is known to be in the list here, so IndexOf returns a valid row.
                var selectedItemIndex = SearchResults.IndexOf(SelectedItem);
                var movingIndex = isDown
                    ? selectedItemIndex + 1
                    : selectedItemIndex - 1;

                // Steps one row at a time, wrapping at both ends, until it reaches a selectable
                // row or comes back to the start. For example, with rows [header, A, header, B]
                // and A at index 1 selected, moving down skips index 2 and selects B at 3. Moving
                // down again wraps from 4 to 0, skips the header and selects A. If the start row
                // is the only selectable one, the loop ends without changing the selection.
                while (true)
                {
                    if (movingIndex == SearchResults.Count)
                    {
                        movingIndex = 0;
                    }
                    else
                    {
                        if (movingIndex < 0)
                        {
                            movingIndex = SearchResults.Count - 1;
                        }
                    }
                    if (selectedItemIndex == movingIndex)
                    {
                        break;
                    }
                    var nextItem = SearchResults[movingIndex];
                    if (nextItem.Selectable)
                    {
                        SelectedItem = nextItem;
                        break;
                    }
                    movingIndex = isDown
                        ? movingIndex + 1
                        : movingIndex - 1;
                }
            }
        }

        /// <summary>
        /// Runs the selected row's default action by its runtime type, and the first matching case
        /// wins. Button and community rows run only when their flags allow it. A recent term
        /// searches again, an intercom row calls only when CanMakeCall, and a contact is called on
        /// its preferred number.
        /// </summary>
        private void InvokeDefaultAction()
        {
            if (SelectedItem == null)
            {
                return;
            }

            switch (SelectedItem)
            {
                case IGlobalSearchButtonItem actionItem:
                    if (actionItem.CanExecuteAction && actionItem.ShouldDisplayActionButton) actionItem.ExecuteActionCommand.Execute(null);
                    break;
                case GlobalSearchRecentItem recentSearch:
                    _logService.Kpi($"Global search recent search term {recentSearch} clicked.");
                    RecentSearchClickCommand.Execute(recentSearch.SearchTerm);
                    break;
                case GlobalSearchDynamicIntercomItem globalSearchDynamicIntercomItem:
                    if (globalSearchDynamicIntercomItem.CanMakeCall)
                        globalSearchDynamicIntercomItem.CallIntercomCommand.Execute(globalSearchDynamicIntercomItem.Underlying);
                    break;
                case GlobalSearchContactItem contactSearchResult:
                    contactSearchResult.CallContactCommand.Execute(contactSearchResult.Underlying.PreferredNumber);
                    break;
                case SearchResults.IGlobalSearchCommunityItem group:
                    if (group.CanExecuteAction) group.ExecuteActionCommand.Execute(null);
                    break;
                case GlobalSearchRedirectItemBase globalSearchRedirectItemBase:
                    // The dialog is closed with ClickOnRedirectOption before the redirect action
                    // runs.
                    CloseCommand.Execute(CloseSource.ClickOnRedirectOption);
                    globalSearchRedirectItemBase.ExecuteActionCommand.Execute(null);
                    break;
            }
        }

        public ICommand CloseCommand { get; }

        public ICommand LocateButtonCommand { get; }

        public ICommand RecentSearchClickCommand { get; }

        public ICommand RemoveRecentSearchCommand { get; }

        public ObservableCollection<IGlobalSearchItem> SearchResults { get; }

        public ObservableCollection<string> RecentSearches { get; }

        public string FilterText
        {
            get => _filterText;
            set => SetProperty(ref _filterText, value);
        }

        /// <summary>
        /// Clears IsSelected on the previous row before assigning and sets it on the new one, so
        /// the flag follows this property. Setting null only clears the previous row.
        /// </summary>
        public IGlobalSearchItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                }

                SetProperty(ref _selectedItem, value);
                
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = true;
                }
            }
        }

        public ICommand SearchCommand { get; }

        /// <summary>
        /// Must run before any search, because GetSelfGroups creates the token source that OnSearch
        /// checks.
        /// </summary>
        public void OnLoad()
        {
            GetSelfGroups();

            DisplayRecentSearches();
        }

        /// <summary>
        /// Cancels and disposes any earlier load source, then starts the connection and group loads
        /// under a new one. Both continuations capture the local source, so they use this call's
        /// token even if the field is later replaced.
        /// </summary>
        private void GetSelfGroups()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();

            var localCancellationTokenSource = _cancellationTokenSource;
            _userInfo = _userInfoCacheService.Value.LoginInfo;
            // The continuation is registered with the load token, so after cancellation it does
            // not run. Results are written on the dispatcher thread, and the task field is cleared
            // there as well.
            _allConnectionTask = _buttonConnectionManager.LoadSlimAsync(localCancellationTokenSource)
                .ContinueWith(t =>
                {
                    // Only a load that ran to completion has a result to read, so a failed load
                    // leaves the cached list unset.
                    if (t.Status == TaskStatus.RanToCompletion)
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(() =>
                            {
                                _allConnections = t.Result
                                    .Cast<ConnectionViewModel>()
                                    .ToList();
                                _allConnectionTask = null;
                            });
                    }
                }, localCancellationTokenSource.Token);

            // Query parameters for the group request. The result's Data becomes _allSelfGroups.
            var parameters = new Dictionary<string, string> { { "cmd", "group" }, { "action", "user" } };
            _allSelfGroupTask = _restCallService.GetAsync<Group>(parameters, "Error getting the user's groups")
                .ContinueWith(t =>
            {
                // A ContinueWith with no options runs once the request has finished in any state,
                // so the status check inside decides whether there is data. The task field is
                // cleared even on failure, which leaves _allSelfGroups null for SearchDirectory.
                if (t.IsCompleted)
                {
                    _dispatcherProvider.Dispatcher.BeginInvoke(() =>
                        {
                            if (t.Status == TaskStatus.RanToCompletion)
                            {
                                var result = t.Result
                                    .Data
                                    .ToList();
                                _allSelfGroups = result;
                            }
                            _allSelfGroupTask = null;
                        });
                }
            }, localCancellationTokenSource.Token);
        }

        /// <summary>
        /// Acts only when the text has changed since the last call. Environment.NewLine and tab
        /// characters become spaces, empty text shows recent searches, and text of 2 to 200
        /// characters starts a search. For example, "ab\tc" becomes "ab c" (length 4) and is
        /// searched. A single character leaves the current rows as they are.
        /// </summary>
        private void Search()
        {
            if (_prevFilterText != FilterText)
            {
                // Writing through the property raises the change for the normalised text, and
                // storing it in _prevFilterText makes that text the new baseline.
                _prevFilterText = FilterText =
                    FilterText.Replace(Environment.NewLine, " ").Replace("\t", " ");

                if (string.IsNullOrEmpty(FilterText))
                {
                    DisplayRecentSearches();
                }
                else
                {
                    if (FilterText.Length >= 2 && FilterText.Length <= 200)
                    {
#pragma warning disable 4014 //Accept a new search word immediately while current search is still ongoing
                        // Not awaited, so typing stays responsive. A newer search cancels this one
                        // through _searchCancellationTokenSource.
                        OnSearch(FilterText);
#pragma warning restore 4014

                    }
                }
            }
        }

        /// <summary>
        /// Replaces all rows with the recent terms in stored order, most recent first. The header
        /// appears only when there is at least one term, and the first term is selected.
        /// </summary>
        private void DisplayRecentSearches()
        {
            SearchResults.Clear();

            if (RecentSearches.Any())
            {
                SearchResults.Add(new GlobalSearchStaticHeaderItem("RECENT SEARCHES"));
            }

            foreach (var recentSearch in RecentSearches)
            {
                SearchResults.Add(new GlobalSearchRecentItem(recentSearch));
            }

            var topResult = SearchResults.FirstOrDefault(s => s is GlobalSearchRecentItem);
            if (topResult != null)
            {
                SelectedItem = topResult;
            }
        }

        public bool CanUnload()
        {
            return true;
        }

        /// <summary>
        /// Logs how the dialog was closed; the argument must be a boxed CloseSource. It then
        /// cancels both loads and any running search, and clears the text and rows. With
        /// _cancellationTokenSource null, OnSearch returns at once until OnLoad runs again.
        /// </summary>
        public void OnUnload(object closeSource)
        {
            switch ((CloseSource)closeSource)
            {
                case CloseSource.KeyboardShortcut:
                    _logService.Kpi("Global search closed via Esc key");
                    break;

                case CloseSource.OutsideMouseClick:
                    _logService.Kpi("Global search closed via outside mouse click");
                    break;

                case CloseSource.NavigateAway:
                    _logService.Kpi("Global search closed by navigating away");
                    break;

                case CloseSource.AppLogOut:
                    _logService.Kpi("App logged out, global search closed.");
                    break;
            }

            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
            _searchCancellationTokenSource?.Cancel();
            _searchCancellationTokenSource?.Dispose();
            _searchCancellationTokenSource = null;
            // Resetting the baseline together with FilterText keeps Search from skipping the same
            // text on the next open.
            _prevFilterText = string.Empty;
            FilterText = string.Empty;
            SearchResults.Clear();
        }

        public string Title => "Search";

        public bool Notified
        {
            get => _notified;
            set => SetProperty(ref _notified, value);
        }
        public ICommand ChangeSelectionCommand { get; }
        public ICommand SelectItemCommand { get; }
        public ICommand InvokeSelectedItemActionCommand { get; }

        /// <summary>
        /// Queues the close on the dispatcher with AppLogOut, which OnUnload logs.
        /// </summary>
        public void OnLogOff()
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(() => CloseDialog(CloseSource.AppLogOut));
        }

        private void CloseDialog(object source)
        {
            OnClosed?.Invoke(source);
        }

        /// <summary>
        /// Waits for a pending connection load, then fills the button slots still free. For
        /// example, 3 page buttons leave 5 - 3 = 2 slots for connections.
        /// </summary>
        private async Task<IList<IGlobalSearchItem>> SearchConnectionItems(string filterText, int currentSearchedNumberOfItems, CancellationTokenSource cancellationTokenSource)
        {
            if (_allConnectionTask != null)
            {
                await _allConnectionTask;
            }

            var result = new List<IGlobalSearchItem>();

            var numberOfItemsRequired = NMaxConnectionsSearchResultsToDisplay - currentSearchedNumberOfItems;

            FilterConnections(filterText, cancellationTokenSource, result, numberOfItemsRequired);

            return result;
        }

        /// <summary>
        /// Case-insensitive label match, which relies on filterText already being lowercase. Rows
        /// are ordered by label, and connections that already have a button with the same C9RefNum
        /// in the store are skipped. The loop stops once numberOfItemsRequired reaches 0; callers
        /// only pass values of 1 or more. Items are appended to the caller's list.
        /// </summary>
        private void FilterConnections(string filterText, CancellationTokenSource cancellationTokenSource, List<IGlobalSearchItem> items, int numberOfItemsRequired)
        {
            if (_allConnections == null)
            {
                return;
            }

            var existedButtons = _buttonsStore.Buttons.ToList();
            var filteredConnections = _allConnections.Where(x => x.ButtonLabel?.ToLowerInvariant().Contains(filterText) == true);
            var orderedFilteredConnections = filteredConnections.OrderBy(x => x.ButtonLabel);
            foreach (var connectionViewModel in orderedFilteredConnections)
            {
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                var existedButton = existedButtons.Any(b => b.C9RefNum == connectionViewModel.C9RefNum);
                if (!existedButton)
                {
                    items.Add(_globalSearchItemFactory.CreateGlobalSearchButtonItem(connectionViewModel, null, this, cancellationTokenSource));
                    numberOfItemsRequired--;

                    if (numberOfItemsRequired == 0)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Walks every page, skipping appearances, blank items and floating items, and collects
        /// items whose label contains the lowercase filter. It stops as soon as maxNumberOfItem is
        /// reached, and a cancellation returns an empty list. The set keeps the same item on the
        /// same page from being added twice.
        /// </summary>
        private IList<IGlobalSearchItem> SearchButtonItems(string filterText, int maxNumberOfItem, CancellationTokenSource cancellationTokenSource)
        {
            var itemSearchResults = new HashSet<(IDialPadItem Item, IPage Page)>();

            foreach (var page in _paginationService.AllPages)
            {
                foreach (var item in page.Items.Where(x => x.Item is not IAppearance))
                {
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        return new List<IGlobalSearchItem>();
                    }

                    if (!item.IsBlank && !item.IsFloat)
                    {
                        if (!string.IsNullOrEmpty(item.Item.ButtonLabel) && item.Item.ButtonLabel.ToLowerInvariant().Contains(filterText))
                        {
                            itemSearchResults.Add((item.Item, page));
                        }

                        // This break only leaves the inner loop; the check after the loop stops
                        // the walk over pages.
                        if (itemSearchResults.Count == maxNumberOfItem)
                            break;
                    }
                }

                if (itemSearchResults.Count == maxNumberOfItem)
                    break;
            }

            // OfType also drops any null the factory returns, so the list can be shorter than the
            // matches.
            return itemSearchResults.Select(item => _globalSearchItemFactory.CreateGlobalSearchButtonItem(item.Item, item.Page, this, cancellationTokenSource)).OfType<IGlobalSearchItem>().ToList();
        }

        /// <summary>
        /// Matches the extension number, or the first appearance's label or content string, without
        /// regard to case. Provisioned cloud dial tone extensions come first. IsRegistered then
        /// sorts false before true, and the number, label and content break ties. At most five are
        /// kept. The token is only handed to the factory, not checked here.
        /// </summary>
        private IList<IGlobalSearchItem> SearchExtensionsItems(string filterText, CancellationTokenSource cancellationTokenSource)
        {
            var orderedResult = _extensionManagerFactory.Extensions
                .Where(x => (x.ExtensionNumber?.ToLowerInvariant().Contains(filterText) ?? false) || 
                            (x.Appearances.FirstOrDefault()?.ButtonLabel?.ToLowerInvariant().Contains(filterText) ?? false) || 
                            (x.Appearances.FirstOrDefault()?.ButtonContentString?.ToLowerInvariant().Contains(filterText) ?? false))
                .OrderByDescending(x => x is ICdtExtensionViewModel cdtSpeedDialExtensionViewModel && cdtSpeedDialExtensionViewModel.IsProvisioned)
                .ThenBy(x => x.IsRegistered)
                .ThenBy(x => x.ExtensionNumber?.ToLowerInvariant() ?? string.Empty)
                .ThenBy(x => x.Appearances.FirstOrDefault()?.ButtonLabel?.ToLowerInvariant() ?? string.Empty)
                .ThenBy(x => x.Appearances.FirstOrDefault()?.ButtonContentString?.ToLowerInvariant() ?? string.Empty)
                .Take(NMaxExtensionsSearchResultsToDisplay);

            return orderedResult.Select(x => _globalSearchItemFactory.CreateGlobalSearchExtensionItem<IAppearance>(x, this, cancellationTokenSource)).OfType<IGlobalSearchItem>().ToList();
        }

        /// <summary>
        /// Takes up to five C9 contacts by name and fills the remaining slots from Outlook, passing
        /// the C9 contacts along to the Outlook filter. For example, 3 C9 matches leave room for at
        /// most 2 Outlook contacts. Union drops any contact equal to one already listed.
        /// </summary>
        private IList<IGlobalSearchItem> SearchContacts(string filterText, CancellationTokenSource localCancellationTokenSource)
        {
            if (localCancellationTokenSource.IsCancellationRequested)
            {
                return Enumerable.Empty<IGlobalSearchItem>().ToList();
            }

            var c9Contacts = _contactsRepository
                .SearchC9ContactsByName(filterText).Take(NMaxContactsSearchResultsToDisplay).ToList();

            var numberOfOutlookContactsRequired =
                NMaxContactsSearchResultsToDisplay - c9Contacts.Count;

            if (numberOfOutlookContactsRequired > 0)
            {
                var outlookContacts = _outlookService
                    .FilterOutlookByTraderContacts(filterText, c9Contacts)
                    .Take(numberOfOutlookContactsRequired)
                    .ToList();
                c9Contacts = c9Contacts.Union(outlookContacts).ToList();
            }

            return c9Contacts
                .Select(contact => _globalSearchItemFactory.CreateGlobalSearchContactItem(contact as ContactInfo, this))
                .ToList();
        }

        /// <summary>
        /// SIP users from the service come first, up to five. Remaining slots are filled from the
        /// local search after statuses are assigned, with available users ahead of others and their
        /// order otherwise kept. For example, 2 SIP users leave room for 3 more.
        /// </summary>
        private async Task<IList<IGlobalSearchItem>> SearchIntercomItems(string filterText, CancellationTokenSource localCancellationTokenSource)
        {
            var items = new List<IGlobalSearchItem>();
            
            if (localCancellationTokenSource.IsCancellationRequested)
            {
                return Enumerable.Empty<IGlobalSearchItem>().ToList();
            }

            var sipUsers = await _dynamicIntercomUserService.GetSipUsers(filterText, localCancellationTokenSource);
            var sipResults = sipUsers.OfType<DynamicIntercomUser>().Take(NMaxDynamicIntercomItemsSearchResultsToDisplay).ToList();

            if (sipResults.Any())
            {
                items.AddRange(sipResults.Select(sipUser => _globalSearchItemFactory.CreateGlobalSearchDynamicIntercomItem(sipUser, this, localCancellationTokenSource)));
            }

            var numberOfDicmIntercomItemsRequired = NMaxDynamicIntercomItemsSearchResultsToDisplay - sipResults.Count;

            if (numberOfDicmIntercomItemsRequired > 0)
            {
                var dicmIntercomUsers = _dynamicIntercomUserService.Search(filterText).OfType<IDynamicIntercomUser>().ToList();
                if (dicmIntercomUsers.Any())
                {
                    await _dynamicIntercomUserService.AssignUserStatuses(dicmIntercomUsers, localCancellationTokenSource);
                    items.AddRange(dicmIntercomUsers
                                .OrderByDescending(u => u.Status == DynamicIntercomUserStatus.Available)
                                .Take(numberOfDicmIntercomItemsRequired)
                                .Select(dicmUser => _globalSearchItemFactory.CreateGlobalSearchDynamicIntercomItem(dicmUser, this, localCancellationTokenSource)));
                }
            }

            return items;
        }

        /// <summary>
        /// A term already present, matched without regard to case, is removed first, so it moves to
        /// the front in its new casing. If five terms remain, the oldest at index 4 is dropped. For
        /// example, [a,b,c,d,e] with "C" becomes [C,a,b,d,e], and with "f" becomes [f,a,b,c,d]. The
        /// list is saved after each change.
        /// </summary>
        private void UpdateRecentSearches(string lastSearchedText)
        {
            var existingSearchInCache = RecentSearches.FirstOrDefault(r => string.Equals(r, lastSearchedText, StringComparison.OrdinalIgnoreCase));
            if (existingSearchInCache != null)
            {
                RecentSearches.Remove(existingSearchInCache);
            }

            if (RecentSearches.Count >= NMaxRecentSearchItemsSearchResultsToDisplay)
            {
                RecentSearches.RemoveAt(4);
            }

            RecentSearches.Insert(0, lastSearchedText);
            _applicationSettingsCacheService.RecentSearches = [.. RecentSearches];
            _applicationSettingsCacheService.Save();
        }

        /// <summary>
        /// Asks the directory for person and group concepts matching the text, up to five per type.
        /// It returns up to five rows, users first, and a flag telling whether more results came
        /// back than are shown.
        /// </summary>
        private async Task<(IList<IGlobalSearchItem> Items, bool errorFetchingDirectoryItem)> SearchDirectory(string filterText, CancellationTokenSource localCancellationTokenSource)
        {
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again. For example, a"b becomes a\"b inside the quoted search
            // term.
            var escapedFilterText = filterText.Replace("\\", "\\\\").Replace("\"", "\\\"");
            var queryPath = "concepts:suggest?filter=" + Uri.EscapeDataString(
"(and\n  (contains? [\"concept.type/person\" \"concept.type/group\"] concept/type)\n  (search \"" + escapedFilterText + "\")\n)") +
                    $"&max-results-per-type={NMaxDirectorySearchResultsToDisplay}" +
                    "&pull=" + Uri.EscapeDataString(
"[concept/type concept/id dalmemex/id scim/addresses {org/id [concept/id name/default dalmemex/id dalmemex/name]} name/first name/last group/ids name/default people/ids]");

            var response = await _restCallService.GetFromDirectory<DirectoryGetResponse<DirectoryConceptsGetDto>>(queryPath, localCancellationTokenSource.Token);

            // No response or no results gives an empty list with no more-results flag.
            if (response?.Results == null)
            {
                return (new List<IGlobalSearchItem>(), false);
            }
            // Users sort before groups. Any other item type throws when the sequence is enumerated
            // at ToList below, and OnSearch's catch block logs it.
            var results = response.Results
                .Select(DirectoryConceptsGetDto.AsDirectoryItem)
                .OrderBy(x =>
                {
                    return x switch
                    {
                        DirectoryUser _ => 0,
                        DirectoryGroup _ => 1,
                        { } other => throw new ArgumentOutOfRangeException(nameof(x), other.GetType(), null)
                    };
                })
                .Take(NMaxDirectorySearchResultsToDisplay);

            // Waits for a pending groups load so community rows receive _allSelfGroups when it is
            // available.
            if (_allSelfGroupTask != null)
            {
                await _allSelfGroupTask;
            }

            var items = results.Select(x => _globalSearchItemFactory.CreateCommunityItem(x, this, _allSelfGroups, _userInfo));

            // Up to five results per type can return, ten in all. For example, 4 users and 3
            // groups give 7 > 5, so 4 users and 1 group are shown and the flag is true.
            return (items.ToList(), response.Results.Count > NMaxDirectorySearchResultsToDisplay);
        }

        /// <summary>
        /// Fills the results in a fixed section order, each section under its header and only when
        /// it has rows. After each await it checks this search's token and returns if a newer
        /// search has taken over. The finally block also runs on those early returns.
        /// </summary>
        private async Task OnSearch(string filterText)
        {
            if (_cancellationTokenSource?.IsCancellationRequested ?? true)
            {
                return;
            }

            // Local matching uses the lowercase text, while the directory query and recent
            // searches keep the text as typed.
            var filterTextLowercase = filterText.ToLowerInvariant();

            _searchCancellationTokenSource?.Cancel();
            _searchCancellationTokenSource?.Dispose();
            _searchCancellationTokenSource = new CancellationTokenSource();

            var localCancellationTokenSource = _searchCancellationTokenSource;
            SearchResults.Clear();

            IsSearchOngoing = true;
            try
            {
                var buttons = SearchButtonItems(filterTextLowercase, NMaxButtonsSearchResultsToDisplay, localCancellationTokenSource).ToList();

                // Connections only top up the button section when page buttons number fewer than
                // five.
                if (buttons.Count < NMaxButtonsSearchResultsToDisplay)
                {
                    buttons.AddRange(await SearchConnectionItems(filterTextLowercase, buttons.Count, localCancellationTokenSource));
                }

                if (localCancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                if (buttons.Any())
                {
                    SearchResults.Add(new GlobalSearchStaticHeaderItem("BUTTONS"));
                    SearchResults.AddRange(buttons);
                }

                // Extensions and, later, contacts are searched only for CloudDialTone or Pbx
                // products.
                if (_userPreferenceCacheService.General.DialToneProduct is DialPlanProduct.CloudDialTone or DialPlanProduct.Pbx)
                {
                    var extensions = SearchExtensionsItems(filterTextLowercase, localCancellationTokenSource);
                    if (extensions.Count > 0)
                    {
                        SearchResults.Add(new GlobalSearchStaticHeaderItem("EXTENSIONS"));
                        SearchResults.AddRange(extensions);
                    }
                }

                if (localCancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                var intercomItems = await SearchIntercomItems(filterTextLowercase, localCancellationTokenSource);

                if (localCancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                if (intercomItems.Count > 0)
                {
                    SearchResults.Add(new GlobalSearchStaticHeaderItem("INTERCOM"));
                    SearchResults.AddRange(intercomItems);
                }

                if (_userPreferenceCacheService.General.DialToneProduct is DialPlanProduct.CloudDialTone or DialPlanProduct.Pbx)
                {
                    var contacts = SearchContacts(filterTextLowercase, localCancellationTokenSource);
                    if (contacts.Count > 0)
                    {
                        SearchResults.Add(new GlobalSearchStaticHeaderItem("CONTACTS"));
                        SearchResults.AddRange(contacts);
                    }
                }

                if (localCancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                // The directory section appears only when the directory service is available and
                // the current product type allows community search.
                if (_directoryService.IsAvailable && _traderProductTypeService.CurrentProductType.AllowGlobalSearchCommunity)
                {
                    var (directoryItems, showMoreResults) = await SearchDirectory(filterText, localCancellationTokenSource);

                    if (localCancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    if (directoryItems.Count > 0)
                    {
                        SearchResults.Add(new GlobalSearchStaticHeaderItem("DIRECTORY"));
                        SearchResults.AddRange(directoryItems);
                        if (showMoreResults)
                        {
                            // When the directory reported more results than shown, a row that
                            // opens the enhanced directory with the same text follows the
                            // directory rows.
                            SearchResults.Add(new GlobalSearchOpenEnhancedDirectorySearchItem(_directoryService, _logService, "Explore the Directory for more results", filterText));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged as a warning, and rows already added stay in the list.
                _logService.Warn(ex);
            }
            finally
            {
                // Selects the first non-header row, or null if there is none, records the text as
                // a recent search and clears the busy flag.
                SelectedItem = SearchResults.FirstOrDefault(r => !(r is GlobalSearchStaticHeaderItem));
                UpdateRecentSearches(filterText);
                IsSearchOngoing = false;
            }
        }
    }
}
