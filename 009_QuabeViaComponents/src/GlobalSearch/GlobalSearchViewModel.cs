/*
 * Runs a search dialog that matches typed text against placed buttons, loaded connections,
 * intercom users, contacts, and community people and groups, and shows the matches as headed
 * sections in one observable list. OnLoad starts background loads of connections and groups, which
 * later searches read once the dispatcher has stored them. Search cleans the text and either shows
 * the saved recent searches or runs OnSearch, which fills sections in a fixed order, each capped
 * at five rows. A per-dialog cancellation source lasts from OnLoad to OnUnload, and a per-search
 * source is replaced on every query so that an older query stops adding rows. Keyboard commands
 * move and invoke one selected row, and each finished search goes to the front of a five-entry
 * recent list that is saved to the settings cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.CommunityNavigation;
using QuabeVia.Components.Community;
using QuabeVia.Components.Pbx;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;
using Prism.Mvvm;
using DrameNix.Common.Components.Pagination;

using CommunitySearchModels = DrameNix.Common.Components.EdmService.Models.CommunitySearch;
using DrameNix.Common.Components.Gateway;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    /// <summary>
    /// View model for the search dialog. OnLoad must run before searches do anything, and OnUnload
    /// with a CloseSource ends the session. The dialog asks to close only by raising OnClosed, so
    /// the host must listen to that event and then call OnUnload.
    /// </summary>
    public class GlobalSearchViewModel : BindableBase, IGlobalSearchViewModel, IMessageDialogViewModel, IClosable
    {
        /// <summary>
        /// Five rows per section. Buttons and connections share the five places, as do SIP and
        /// other intercom users, repository and Outlook contacts, and community users and groups.
        /// UpdateRecentSearches uses the same length, written there as the literal 5 and index 4.
        /// </summary>
        private const int DefaultMaxNumberOfItemsPerSection = 5;

        private readonly ILogService _logService;
        private readonly IButtonConnectionManager _buttonConnectionManager;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IPaginationService _paginationService;
        private readonly IGlobalSearchItemFactory _globalSearchItemFactory;
        private readonly IButtonStore _buttonsStore;

        private bool _isSearchOngoing;
        private int _searchCount;
        /// <summary>
        /// Lives from OnLoad to OnUnload. Its token gates the background load continuations, and
        /// OnSearch treats a null or cancelled source as a closed dialog.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Replaced at the start of each OnSearch. Cancelling the old one makes the older query's
        /// sections and its late connection inserts skip SearchResults.
        /// </summary>
        private CancellationTokenSource _searchCancellationTokenSource;
        /// <summary>
        /// Written on the dispatcher only when the slim connection load runs to completion. While
        /// it is null, connection rows can only come from the continuation on _allConnectionTask.
        /// </summary>
        private List<ConnectionViewModel> _allConnections;
        /// <summary>
        /// Passed to every community row the factory builds. It stays null until the group call
        /// succeeds.
        /// </summary>
        private List<Group> _allSelfGroups = null;

        private string _filterText;
        /// <summary>
        /// The last text actually searched. Search does nothing while FilterText still equals it,
        /// and OnUnload resets it so the same text can be searched again after the dialog reopens.
        /// </summary>
        private string _prevFilterText;
        /// <summary>
        /// Set by OnLoad. It is cleared on the dispatcher only after a successful load has stored
        /// _allConnections.
        /// </summary>
        private Task _allConnectionTask;
        /// <summary>
        /// Set by OnLoad and cleared on the dispatcher after the group call completes, whether or
        /// not the call succeeded. SearchCommunity awaits it while it is set.
        /// </summary>
        private Task _allSelfGroupTask;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        /// <summary>
        /// True while OnSearch runs, across its awaits. Its finally block resets it.
        /// </summary>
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
        /// Wires the commands to private handlers and seeds RecentSearches from the list last saved
        /// in the settings cache, so the recent terms carry over between openings of the dialog.
        /// </summary>
        public GlobalSearchViewModel(ILogService logService,
            IButtonConnectionManager buttonConnectionManager,
            IDispatcherProvider dispatcherProvider,
            IPaginationService paginationService,
            IGlobalSearchItemFactory globalSearchItemFactory,
            IButtonStore buttonsStore,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IDynamicIntercomUserService dynamicIntercomUserService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IContactsRepository contactsRepository,
            IOutlookService outlookService,
            IRestCallService restCallService,
            IUserInfoCacheService userInfoCacheService,
            IApplicationParameters applicationParameters)
        {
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

            CloseCommand = new DelegateCommand<object>(CloseDialog);
            LocateButtonCommand = new DelegateCommand<IGlobalSearchButtonItem>(LocateButton);
            // Toggling Notified instead of setting it to true makes SetProperty raise a change on
            // every click. Search still does nothing if the clicked term equals the previous text.
            RecentSearchClickCommand = new DelegateCommand<string>(s =>
            {
                FilterText = s;
                Notified = !Notified;
                Search();
            });
            // Rows whose Selectable is false ignore the click, so selection only lands on
            // selectable rows.
            SelectItemCommand = new DelegateCommand<object>(o =>
            {
                if (o is IGlobalSearchItem item && item.Selectable)
                {
                    SelectedItem = item;
                }
            });
            // The command argument is ignored, and Search reads FilterText instead.
            SearchCommand = new DelegateCommand<string>(s => Search());
            RemoveRecentSearchCommand = new DelegateCommand<string>(RemoveRecentSearch);

            SearchResults = new ObservableCollection<IGlobalSearchItem>();
            RecentSearches = new ObservableCollection<string>(_applicationSettingsCacheService.RecentSearches);
            // The argument is a boxed bool: true moves down and false moves up.
            ChangeSelectionCommand = new DelegateCommand<object>(o => SelectItemUsingKeyboard(o));
            InvokeSelectedItemActionCommand = new DelegateCommand(InvokeDefaultAction);
        }

        /// <summary>
        /// Works only in automation mode and outside compact mode. It looks for a pagination item
        /// whose reference number equals the item's C9Ref, first among the favorite page's
        /// non-floating items and then on each other page, and passes a page match to
        /// UpdatePageOne. On a match it flags the item and closes the dialog, and with no match the
        /// dialog stays open.
        /// </summary>
        private void LocateButton(IGlobalSearchButtonItem item)
        {
            if (!_applicationParameters.AutomationMode) { return; }

            if (!_paginationService.ApplicationSizeService.IsCompactMode)
            {
                var paginationItem = _paginationService.FavoritePage.Items.FirstOrDefault(i => !i.IsFloat && ((IIdSpecific)i.Item).C9RefNum == item.C9Ref);
                if (paginationItem == null)
                {
                    foreach (IPage page in _paginationService.Pages)
                    {
                        paginationItem = page.Items.FirstOrDefault(i => ((IIdSpecific)i.Item).C9RefNum == item.C9Ref);
                        if (paginationItem != null)
                        {
                            // The returned task is discarded, so the dialog closes without waiting
                            // for the page update.
                            _ = _paginationService.UpdatePageOne(page);
                            break;
                        }
                    }
                }

                if (paginationItem != null)
                {
                    if (paginationItem.Item != null)
                    {
                        ((INotifiable)paginationItem.Item).Notified = true; // If the item's position changed due to favorite button change, we need to alert user.
                    }
                    CloseDialog(CloseSource.NavigateToButton);
                }
            }
        }

        /// <summary>
        /// Removes the term's row and list entry, and drops the RECENT SEARCHES header once no
        /// terms remain. It then saves the shorter list. Removing a null row, when the term is not
        /// shown, leaves SearchResults unchanged.
        /// </summary>
        private void RemoveRecentSearch(string searchTerm)
        {
            var resultItem = SearchResults.FirstOrDefault(r => r is GlobalSearchRecentItem && ((GlobalSearchRecentItem)r).SearchTerm == searchTerm);
            SearchResults.Remove(resultItem);
            if (RecentSearches.Contains(searchTerm))
            {
                RecentSearches.Remove(searchTerm);
            }

            if (RecentSearches.Count == 0)
            {
                // The header text must match the literal DisplayRecentSearches adds, or the header
                // would remain.
                SearchResults.Remove(SearchResults.FirstOrDefault(r => r is GlobalSearchStaticHeaderItem && ((GlobalSearchStaticHeaderItem)r).Header == "RECENT SEARCHES"));
            }

            _applicationSettingsCacheService.RecentSearches = RecentSearches.ToList();
            _applicationSettingsCacheService.Save();
        }

        /// <summary>
        /// Moves the selection to the next or previous selectable row and wraps at both ends. With
        /// no current selection in the list, it selects the first selectable row instead of moving.
        /// Example: rows [header, A, B] with B selected, moving down: index 3 wraps to 0, the
        /// header is skipped, and A is selected. With one selectable row, the loop comes back to
        /// its start and the selection stays put.
        /// </summary>
        private void SelectItemUsingKeyboard(object isMovingDown)
        {
            if (SelectedItem == null || !SearchResults.Contains(SelectedItem))
            {
                SelectedItem = SearchResults.FirstOrDefault(s => s.Selectable);
                return;
            }

            bool isGoingDown = (bool)isMovingDown;
            int currentIdx = SearchResults.IndexOf(SelectedItem);
            int nextSelection = isGoingDown ? currentIdx + 1 : currentIdx - 1;

            // The wrap checks run before the return-to-start check, so a full lap is detected even
            // when the start row is at either end.
            while (true)
            {
                if (nextSelection == SearchResults.Count)
                {
                    nextSelection = 0;
                }
                else if (nextSelection < 0)
                {
                    nextSelection = SearchResults.Count - 1;
                }

                if (currentIdx == nextSelection)
                {
                    break;
                }

                IGlobalSearchItem foundItem = SearchResults[nextSelection];
                if (foundItem.Selectable)
                {
                    SelectedItem = foundItem;
                    break;
                }
                nextSelection = isGoingDown ? nextSelection + 1 : nextSelection - 1;
            }
        }

        /// <summary>
        /// Runs the selected row's default action, chosen by its type. Button and community rows
        /// run their action command when allowed, a recent row replays its term, an intercom row
        /// calls its user when it can, and a contact row calls the contact's preferred number. No
        /// selection, or any other row type, does nothing.
        /// </summary>
        private void InvokeDefaultAction()
        {
            if (SelectedItem == null)
            {
                return;
            }

            if (SelectedItem is IGlobalSearchButtonItem buttonItem)
            {
                if (buttonItem.CanExecuteAction && buttonItem.ShouldDisplayActionButton)
                {
                    buttonItem.ExecuteActionCommand.Execute(null);
                }
            }
            else if (SelectedItem is GlobalSearchRecentItem recentItem)
            {
                _logService.Kpi($"Global search recent search term {recentItem} clicked.");
                // Replaying through RecentSearchClickCommand also copies the term into FilterText
                // and flips Notified, as a click would.
                RecentSearchClickCommand.Execute(recentItem.SearchTerm);
            }
            else if (SelectedItem is GlobalSearchDynamicIntercomItem intercomItem)
            {
                if (intercomItem.CanMakeCall)
                {
                    intercomItem.CallIntercomCommand.Execute(intercomItem.Underlying);
                }
            }
            else if (SelectedItem is GlobalSearchContactItem contactItem)
            {
                // Contact rows have no can-execute check here, and the preferred number is passed
                // as the command argument.
                contactItem.CallContactCommand.Execute(contactItem.Underlying.PreferredNumber);
            }
            else if (SelectedItem is IGlobalSearchCommunityItem communityItem)
            {
                if (communityItem.CanExecuteAction)
                {
                    communityItem.ExecuteActionCommand.Execute(null);
                }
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

        private IGlobalSearchItem _selectedItem;
        /// <summary>
        /// Keeps IsSelected in step with this property: the old row is cleared before the new one
        /// is stored and flagged. Setting the same row again clears and then re-sets its flag, so
        /// it stays selected.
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
        /// Starts a fresh dialog session. It cancels any earlier session source, captures the login
        /// info, starts the connection and group loads, and shows the recent searches. Both
        /// continuations take the new token, so if OnUnload cancels before a load finishes, its
        /// continuation does not run and nothing is stored.
        /// </summary>
        public void OnLoad()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            // Captured locally so the continuations keep this session's token even after the field
            // is replaced or nulled.
            CancellationTokenSource localCancellationTokenSource = _cancellationTokenSource;

            _userInfo = _userInfoCacheService.Value.LoginInfo;

            _allConnectionTask = _buttonConnectionManager.LoadSlimAsync(localCancellationTokenSource)
                .ContinueWith(t =>
                {
                    // Only a load that ran to completion has a result to read, so a failed load
                    // leaves the cached list unset.
                    if (t.Status == TaskStatus.RanToCompletion)
                    {
                        // The list is written through the dispatcher, the same route the
                        // pending-connection path in SearchConnectionItems uses to read it.
                        _dispatcherProvider.Dispatcher.BeginInvoke(() =>
                        {
                            _allConnections = t.Result.ToList();
                            _allConnectionTask = null;
                        });
                    }
                }, localCancellationTokenSource.Token);

            // Query arguments cmd=group and action=user for the call whose data fills
            // _allSelfGroups.
            Dictionary<string, string> queryString = new Dictionary<string, string>() { { "cmd", "group" }, { "action", "user" } };
            _allSelfGroupTask = _restCallService.GetAsync<Group>(queryString)
                .ContinueWith(t =>
                {
                    if (t.IsCompleted)
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(() =>
                        {
                            // A faulted call still clears _allSelfGroupTask and leaves
                            // _allSelfGroups null, so later community searches stop waiting on it.
                            if (t.Status == TaskStatus.RanToCompletion)
                            {
                                List<Group> response = t.Result.Data.ToList();
                                _allSelfGroups = response;
                            }
                            _allSelfGroupTask = null;
                        });
                    }
                }, localCancellationTokenSource.Token);

            DisplayRecentSearches();
        }

        /// <summary>
        /// Runs only when the text differs from the previous text. Newlines and tabs become spaces,
        /// and the cleaned text is written back to FilterText. Empty text shows the recent
        /// searches, and 2 to 200 characters are searched in lower case. One character, or more
        /// than 200, does nothing beyond the cleanup but still becomes the previous text. Example:
        /// "AB\tc" is stored as "AB c" and searched as "ab c".
        /// </summary>
        private void Search()
        {
            if (_prevFilterText != FilterText)
            {
                _prevFilterText = FilterText = FilterText.Replace(Environment.NewLine, " ").Replace("\t", " ");
                if (string.IsNullOrEmpty(FilterText))
                {
                    DisplayRecentSearches();
                }
                else if (FilterText.Length >= 2 && FilterText.Length <= 200)
                {
                    OnSearch(FilterText.ToLowerInvariant());
                }
            }
        }

        /// <summary>
        /// Rebuilds SearchResults as a RECENT SEARCHES header followed by one row per saved term,
        /// newest first, and selects the first term row. With no saved terms, the list is left
        /// empty and the selection is unchanged.
        /// </summary>
        private void DisplayRecentSearches()
        {
            SearchResults.Clear();
            if (RecentSearches.Any())
            {
                SearchResults.Add(new GlobalSearchStaticHeaderItem("RECENT SEARCHES"));
            }

            foreach (var search in RecentSearches)
            {
                SearchResults.Add(new GlobalSearchRecentItem(search));
            }
            IGlobalSearchItem selectItem = SearchResults.FirstOrDefault(s => s is GlobalSearchRecentItem);
            if (selectItem != null)
            {
                SelectedItem = selectItem;
            }
        }

        /// <summary>
        /// Logs how the dialog was closed, cancels and disposes both sources, and clears the text
        /// and the results. Nulling _cancellationTokenSource makes any later OnSearch return at
        /// once until OnLoad runs again. Close sources without a case log nothing.
        /// </summary>
        public void OnUnload(object closeSource)
        {
            switch ((CloseSource)closeSource)
            {
                case CloseSource.EscapeKey:
                    _logService.Kpi("Global search closed via Esc key");
                    break;
                case CloseSource.OutsideLostFocus:
                    _logService.Kpi("Global search closed via outside mouse click");
                    break;
                case CloseSource.NavigateToButton:
                    _logService.Kpi("Global search closed by navigating away");
                    break;
                case CloseSource.LoggedOffOrIdentityChanged:
                    _logService.Kpi("App logged out, global search closed.");
                    break;
            }

            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;

            _searchCancellationTokenSource?.Cancel();
            _searchCancellationTokenSource?.Dispose();
            _searchCancellationTokenSource = null;

            // Both text fields are reset, so reopening and typing the same term runs a new search.
            _prevFilterText = string.Empty;
            FilterText = string.Empty;
            SearchResults.Clear();
        }

        public string Title => "Search";

        private bool _notified;
        public bool Notified
        {
            get => _notified;
            set => SetProperty(ref _notified, value);
        }

        public ICommand ChangeSelectionCommand { get; }
        public ICommand SelectItemCommand { get; }
        public ICommand InvokeSelectedItemActionCommand { get; }

        /// <summary>
        /// Posts the close to the dispatcher with LoggedOffOrIdentityChanged, a source OnUnload has
        /// a log case for.
        /// </summary>
        public void OnLogOff()
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                // incase there was remaining items in the queue running
                // prior to unloading.
                CloseDialog(CloseSource.LoggedOffOrIdentityChanged);
            });
        }

        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IContactsRepository _contactsRepository;
        private readonly IOutlookService _outlookService;
        private IRestCallService _restCallService;
        private IUserInfoCacheService _userInfoCacheService;
        private readonly IApplicationParameters _applicationParameters;
        private LoginInfo _userInfo;

        public event Action<object> OnClosed;

        /// <summary>
        /// Only raises OnClosed with the close source. Cancelling and clearing happen in OnUnload.
        /// </summary>
        private void CloseDialog(object source)
        {
            OnClosed?.Invoke(source);
        }

        /// <summary>
        /// Builds the sections in order: BUTTONS, INTERCOM, CONTACTS, then COMMUNITY, each with a
        /// header and only when it has rows. The list is cleared and the per-search source replaced
        /// first, so a newer query cancels this one. Every section checks that source before adding
        /// rows, and a newer query may clear the list between awaits. The finally block still
        /// selects the first non-header row, records the term and clears the busy flag, even if a
        /// section throws.
        /// </summary>
        private async Task OnSearch(string filterText)
        {
            // A null or cancelled session source means OnLoad has not run or OnUnload has, so no
            // search starts.
            if (_cancellationTokenSource == null || _cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            _searchCancellationTokenSource?.Cancel();
            _searchCancellationTokenSource?.Dispose();
            _searchCancellationTokenSource = new CancellationTokenSource();
            CancellationTokenSource localCancellationTokenSource = _searchCancellationTokenSource;

            SearchResults.Clear();
            IsSearchOngoing = true;
            try
            {
                // Placed buttons come first, and connections only fill the places left. Example: 2
                // matching buttons leave room for up to 3 connections.
                List<IGlobalSearchItem> buttonResults = SearchButtonItems(filterText, DefaultMaxNumberOfItemsPerSection, localCancellationTokenSource).ToList();

                if (buttonResults.Count < DefaultMaxNumberOfItemsPerSection)
                {
                    // While connections are still loading, this returns an empty list now and
                    // inserts the matches into SearchResults later.
                    buttonResults.AddRange(SearchConnectionItems(filterText, buttonResults.Count, localCancellationTokenSource));
                }
                if (buttonResults.Any() && !localCancellationTokenSource.IsCancellationRequested)
                {
                    SearchResults.Add(new GlobalSearchStaticHeaderItem("BUTTONS"));
                    SearchResults.AddRange(buttonResults);
                }

                IList<IGlobalSearchItem> intercomResults = await SearchIntercomItems(filterText, localCancellationTokenSource);
                if (intercomResults.Any() && !localCancellationTokenSource.IsCancellationRequested)
                {
                    SearchResults.Add(new GlobalSearchStaticHeaderItem("INTERCOM"));
                    SearchResults.AddRange(intercomResults);
                }

                // Contacts are searched only when the dial tone product is DORBEDEX or Outlook.
                if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.C9 || _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Outlook)
                {
                    IList<IGlobalSearchItem> contactResults = SearchContacts(filterText, localCancellationTokenSource);
                    if (contactResults.Any() && !localCancellationTokenSource.IsCancellationRequested)
                    {
                        SearchResults.Add(new GlobalSearchStaticHeaderItem("CONTACTS"));
                        SearchResults.AddRange(contactResults);
                    }
                }

                // The community calls may append a warning banner straight to SearchResults before
                // the COMMUNITY header is added, so the banner appears above that header.
                IList<IGlobalSearchItem> extensionCommunityResults = await SearchCommunity(filterText, localCancellationTokenSource);
                if (extensionCommunityResults.Any() && !localCancellationTokenSource.IsCancellationRequested)
                {
                    SearchResults.Add(new GlobalSearchStaticHeaderItem("COMMUNITY"));
                    SearchResults.AddRange(extensionCommunityResults);
                }
            }
            finally
            {
                SelectedItem = SearchResults.FirstOrDefault(r => !(r is GlobalSearchStaticHeaderItem)); // If people search was supposed to be the first item selected but produced no result, this will reset the first item selected once other data loaded.
                // The term is recorded even when a newer query has cancelled this search.
                UpdateRecentSearches(filterText);
                IsSearchOngoing = false;
            }
        }

        /// <summary>
        /// Fills the COMMUNITY section with up to five people, then with groups for the places
        /// left. It first awaits the pending group load task, if there is one. Example: 3 people
        /// leave 2 places for groups, and 5 people skip the group call entirely.
        /// </summary>
        private async Task<IList<IGlobalSearchItem>> SearchCommunity(string filterText, CancellationTokenSource localCancellationTokenSource)
        {
            List<IGlobalSearchItem> items = new List<IGlobalSearchItem>();
            if (localCancellationTokenSource.IsCancellationRequested)
            {
                return Enumerable.Empty<IGlobalSearchItem>().ToList();
            }

            if (_allSelfGroupTask != null)
            {
                await _allSelfGroupTask;
            }

            // Only rows the factory returns as GlobalSearchCommunityUserItem are kept, and OfType
            // drops the rest, including nulls.
            List<GlobalSearchCommunityUserItem> usersResults = (await SearchCommunityUsers(filterText, localCancellationTokenSource)).OfType<GlobalSearchCommunityUserItem>().Take(DefaultMaxNumberOfItemsPerSection).ToList();
            if (usersResults.Any())
            {
                items.AddRange(usersResults);
            }

            int numberOfGroupResultsRequired = DefaultMaxNumberOfItemsPerSection - usersResults.Count;
            if (numberOfGroupResultsRequired > 0)
            {
                List<GlobalSearchCommunityGroupItem> groupResults = (await SearchCommunityGroups(filterText, localCancellationTokenSource)).OfType<GlobalSearchCommunityGroupItem>().Take(numberOfGroupResultsRequired).ToList();
                if (groupResults.Any())
                {
                    items.AddRange(groupResults);
                }
            }

            return items;
        }

        /// <summary>
        /// Queries groups-search with the text wrapped as (search "text") and URI-escaped, and
        /// turns each result into a group row. Example: "ab" is sent as %28search%20%22ab%22%29. A
        /// failed status adds the community warning banner, but only if no banner is shown yet, so
        /// failures in both the people and group calls show one banner.
        /// </summary>
        private async Task<IList<IGlobalSearchItem>> SearchCommunityGroups(string filterText, CancellationTokenSource localCancellationTokenSource)
        {
            List<IGlobalSearchItem> items = new List<IGlobalSearchItem>();

            string uriDataString = Uri.EscapeDataString(@$"(search ""{filterText}"")");

            // Search Community Buttons
            var communityButtonsQuery = $@"c9/groups-search?filter={uriDataString}";
            var buttonsSearchResponse = await _restCallService.GetFromD3Async<CommunitySearchModels.CommunityGroupDto>(communityButtonsQuery, localCancellationTokenSource.Token);
            if (buttonsSearchResponse.IsSuccessStatusCode && buttonsSearchResponse.Results.Any())
            {
                foreach (CommunitySearchModels.CommunityGroupDto group in buttonsSearchResponse.Results)
                {
                    items.Add(_globalSearchItemFactory.CreateGlobalSearchCommunityGroupItem(_userInfo, this, _allSelfGroups, group));
                }
            }

            // The banner goes straight into SearchResults, outside the cancellation checks the
            // sections use.
            if (!buttonsSearchResponse.IsSuccessStatusCode)
            {
                if (!SearchResults.Any(r => r is GlobalSearchStaticBannerItem))
                {
                    SearchResults.Add(new GlobalSearchStaticBannerItem("Please note, results for the Community section may be missing due to a temporary technical issue.", GlobalSearchBannerType.Warning));
                }
            }

            return items;
        }

        /// <summary>
        /// Uses the same filter shape as the group search against people-search. Each result
        /// becomes a user row built with the login info and _allSelfGroups, and a failed status
        /// adds the single shared warning banner.
        /// </summary>
        private async Task<IList<IGlobalSearchItem>> SearchCommunityUsers(string filterText, CancellationTokenSource localCancellationTokenSource)
        {
            List<IGlobalSearchItem> items = new List<IGlobalSearchItem>();
            string uriDataString = Uri.EscapeDataString(@$"(search ""{filterText}"")");

            // Search Community People
            var query = $@"c9/people-search?filter={uriDataString}";
            var communityPeopleSearchResponse = await _restCallService.GetFromD3Async<CommunitySearchModels.CommunityUserDto>(query, localCancellationTokenSource.Token);
            if (communityPeopleSearchResponse.IsSuccessStatusCode && communityPeopleSearchResponse.Results.Any())
            {
                foreach (CommunitySearchModels.CommunityUserDto userDto in communityPeopleSearchResponse.Results)
                {
                    items.Add(_globalSearchItemFactory.CreateGlobalSearchCommunityUserItem(userDto, this, _allSelfGroups, _userInfo));
                }
            }

            if (!communityPeopleSearchResponse.IsSuccessStatusCode)
            {
                if (!SearchResults.Any(r => r is GlobalSearchStaticBannerItem))
                {
                    SearchResults.Add(new GlobalSearchStaticBannerItem("Please note, results for the Community section may be missing due to a temporary technical issue.", GlobalSearchBannerType.Warning));
                }
            }

            return items;
        }

        /// <summary>
        /// Takes up to five repository contacts by name, then fills the places left from the
        /// Outlook service. Example: 4 repository matches leave 1 place, so at most one Outlook
        /// contact is added. The section may end with fewer than five rows when Union removes a
        /// duplicate.
        /// </summary>
        private IList<IGlobalSearchItem> SearchContacts(string filterText, CancellationTokenSource localCancellationTokenSource)
        {
            if (localCancellationTokenSource.IsCancellationRequested)
            {
                return Enumerable.Empty<IGlobalSearchItem>().ToList();
            }

            var contacts = _contactsRepository.SearchC9ContactsByName(filterText).Take(DefaultMaxNumberOfItemsPerSection).ToList();
            // DORBEDEX contacts come first and Outlook contacts fill the rest. The matched DORBEDEX
            // contacts are passed to the Outlook filter, and Union also drops exact duplicates.
            int numberOfItemsRequired = DefaultMaxNumberOfItemsPerSection - contacts.Count;

            if (numberOfItemsRequired > 0)
            {
                List<DalbeDex.Common.Models.ContactInfo> outlookContactsMatched = _outlookService.FilterOutlookByTraderContacts(filterText, contacts).Take(numberOfItemsRequired).ToList();
                contacts = contacts.Union(outlookContactsMatched).ToList();
            }

            return contacts.Select(contact => _globalSearchItemFactory.CreateGlobalSearchContactItem(contact, this)).ToList();
        }

        /// <summary>
        /// Fills the INTERCOM section with SIP users first, then with users from the service's
        /// ISearch implementation for the places left. Example: 2 SIP users leave 3 places. The
        /// cast requires the intercom service to implement ISearch.
        /// </summary>
        private async Task<IList<IGlobalSearchItem>> SearchIntercomItems(string filterText, CancellationTokenSource localCancellationTokenSource)
        {
            List<IGlobalSearchItem> items = new List<IGlobalSearchItem>();

            if (localCancellationTokenSource.IsCancellationRequested)
            {
                return Enumerable.Empty<IGlobalSearchItem>().ToList();
            }

            // Let service set users with status.
            List<DynamicIntercomUser> sipUsers = (await _dynamicIntercomUserService.GetSipUsers(filterText, localCancellationTokenSource)).OfType<DynamicIntercomUser>().Take(DefaultMaxNumberOfItemsPerSection).ToList();
            if (sipUsers.Any())
            {
                items.AddRange(sipUsers.Select(sipUser => _globalSearchItemFactory.CreateGlobalSearchDynamicIntercomItem(sipUser, this, localCancellationTokenSource)));
            }

            int numberOfItemsRequired = DefaultMaxNumberOfItemsPerSection - sipUsers.Count;

            if (numberOfItemsRequired > 0)
            {
                List<IDynamicIntercomUser> dicmIntercomUsers = ((ISearch)_dynamicIntercomUserService).Search(filterText).OfType<IDynamicIntercomUser>().Take(numberOfItemsRequired).ToList();
                if (dicmIntercomUsers.Any())
                {
                    // Existing QuickSearch leverages this method and DicmIntercomUsers still requires assigning statuses separately since it
                    // behaves differently than SIP usage.
                    await _dynamicIntercomUserService.AssignUserStatuses(dicmIntercomUsers, localCancellationTokenSource);

                    items.AddRange(dicmIntercomUsers.Select(dicmUser => _globalSearchItemFactory.CreateGlobalSearchDynamicIntercomItem(dicmUser, this, localCancellationTokenSource)));
                }
            }

            return items;
        }

        /// <summary>
        /// Moves the term to the front of the recent list and keeps at most five entries, then
        /// saves. An existing entry is removed first, so a repeat changes the order but not the
        /// length. Example: a full list [e,d,c,b,a] and new term f drop a at index 4 and give
        /// [f,e,d,c,b].
        /// </summary>
        private void UpdateRecentSearches(string lastSearchedText)
        {
            // Matching ignores case, so a stored "AB" is replaced by the new "ab" at the front.
            var exists = RecentSearches.FirstOrDefault(r => string.Equals(r, lastSearchedText, StringComparison.OrdinalIgnoreCase));
            if (exists != null)
            {
                RecentSearches.Remove(exists);
            }

            if (RecentSearches.Count < 5)
            {
                RecentSearches.Insert(0, lastSearchedText);
            }
            else
            {
                RecentSearches.RemoveAt(4);
                RecentSearches.Insert(0, lastSearchedText);
            }

            _applicationSettingsCacheService.RecentSearches = RecentSearches.ToList();
            _applicationSettingsCacheService.Save();
        }

        /// <summary>
        /// Returns connection rows for the places left after the placed buttons. If connections are
        /// loaded, it filters them now. If the load is still pending, it returns an empty list at
        /// once and queues work that, on the dispatcher, filters the connections and inserts the
        /// rows into SearchResults itself. With neither loaded nor pending connections, it returns
        /// nothing.
        /// </summary>
        private IList<IGlobalSearchItem> SearchConnectionItems(string filterText, int currentSearchedNumberOfItems, CancellationTokenSource cancellationTokenSource)
        {
            List<IGlobalSearchItem> items = new List<IGlobalSearchItem>();
            int numberOfItemsRequired = DefaultMaxNumberOfItemsPerSection - currentSearchedNumberOfItems;

            if (_allConnections != null)
            {
                FilterConnections(filterText, cancellationTokenSource, items, numberOfItemsRequired);
            }
            else if (_allConnectionTask != null)
            {
                // The continuation takes this search's token, so a newer query issued before the
                // load finishes keeps it from running.
                _allConnectionTask.ContinueWith(_ =>
                {
                    _dispatcherProvider.Dispatcher.BeginInvoke(() =>
                    {
                        // Filter it as soon as connections is loaded, then update the list.
                        FilterConnections(filterText, cancellationTokenSource, items, numberOfItemsRequired);

                        if (!cancellationTokenSource.IsCancellationRequested)
                        {
                            // With no placed buttons, a BUTTONS header is appended and rows are
                            // inserted from index 1. With placed buttons, which OnSearch put at
                            // the top under their header, rows go at count + 1. Example: 2 placed
                            // buttons put the rows at indexes 3 and 4.
                            int idx = 0;
                            if (currentSearchedNumberOfItems == 0 && items.Count != 0)
                            {
                                SearchResults.Add(new GlobalSearchStaticHeaderItem("BUTTONS"));
                                idx = 1;
                            }
                            else if (currentSearchedNumberOfItems != 0 && items.Count != 0)
                            {
                                idx = currentSearchedNumberOfItems + 1;
                            }

                            foreach (var item in items)
                            {
                                SearchResults.Insert(idx++, item);
                            }
                        }
                    });
                }, cancellationTokenSource.Token);
            }

            return items;
        }

        /// <summary>
        /// Appends up to numberOfItemsRequired rows, in label order, for connections whose label
        /// contains the text. It skips any connection whose reference number belongs to a button in
        /// the button store. A cancelled token stops the loop and keeps the rows added so far.
        /// Example: 3 places and five matching labels absent from the store yield the first three
        /// by label.
        /// </summary>
        private void FilterConnections(string filterText, CancellationTokenSource cancellationTokenSource, List<IGlobalSearchItem> items, int numberOfItemsRequired)
        {
            if (_allConnections != null)
            {
                List<IButtonDialPadItem> existingButtons = _buttonsStore.Buttons.ToList();
                // A substring test of the lower-cased label against text that Search already
                // lower-cased. Empty labels never match.
                foreach (ConnectionViewModel connectionViewModel in _allConnections.Where(x => !string.IsNullOrEmpty(x.ButtonLabel) && x.ButtonLabel.ToLowerInvariant().Contains(filterText)).OrderBy(x => x.ButtonLabel))
                {
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    if (!existingButtons.Any(b => b.C9RefNum == connectionViewModel.C9RefNum))
                    {
                        items.Add(_globalSearchItemFactory.CreateGlobalSearchButtonItem(connectionViewModel, null, this, _logService, cancellationTokenSource));
                        numberOfItemsRequired--;
                        if (numberOfItemsRequired == 0)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the favorite page, then the other pages, for non-blank, non-floating items whose
        /// label contains the text, and stops at maxNumberOfItem matches. Cdt and Pbx appearances
        /// are reduced to their extension view model, and each extension is kept once with the
        /// first page it was found on. Other items are kept once per page they appear on.
        /// </summary>
        private IList<IGlobalSearchItem> SearchButtonItems(string filterText, int maxNumberOfItem, CancellationTokenSource cancellationTokenSource)
        {
            // Union puts the favorite page first and drops it from the rest if Pages holds the
            // same page.
            IEnumerable<IPage> allPages = new List<IPage>() { _paginationService.FavoritePage }.Union(_paginationService.Pages);
            // result holds the item and page pairs to turn into rows. results only tracks
            // extension view models already taken, so later appearances of the same extension are
            // skipped.
            HashSet<Tuple<object, IPage>> result = new HashSet<Tuple<object, IPage>>();
            HashSet<object> results = new HashSet<object>();
            foreach (IPage page in allPages)
            {
                foreach (IPaginationItem item in page.Items)
                {
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        return Enumerable.Empty<IGlobalSearchItem>().ToList();
                    }

                    if (!item.IsBlank && !item.IsFloat)
                    {
                        if (!string.IsNullOrEmpty(item.Item.ButtonLabel) && item.Item.ButtonLabel.ToLowerInvariant().Contains(filterText))
                        {
                            if (item.Item is CdtExtensionAppearanceModel itemCdt)
                            {
                                if (!results.Contains(itemCdt.ExtensionViewModel))
                                {
                                    result.Add(new Tuple<object, IPage>(itemCdt.ExtensionViewModel, page));
                                    results.Add(itemCdt.ExtensionViewModel);
                                }
                            }
                            else if (item.Item is PbxExtensionAppearanceViewModel itemPbx)
                            {
                                if (!results.Contains(itemPbx.ExtensionViewModel))
                                {
                                    result.Add(new Tuple<object, IPage>(itemPbx.ExtensionViewModel, page));
                                    results.Add(itemPbx.ExtensionViewModel);
                                }
                            }
                            else
                            {
                                result.Add(new Tuple<object, IPage>(item.Item, page));
                            }
                        }
                        // The break ends the current page, and the matching check after the inner
                        // loop ends the scan.
                        if (result.Count == maxNumberOfItem)
                        {
                            break;
                        }
                    }
                }
                if (result.Count == maxNumberOfItem)
                {
                    break;
                }
            }
            // Rows the factory returns as null are dropped, so fewer than maxNumberOfItem rows can
            // come back.
            return result.Select(item => _globalSearchItemFactory.CreateGlobalSearchButtonItem(item.Item1, item.Item2, this, _logService, cancellationTokenSource)).Where(i => i != null).ToList();
        }
    }
}
