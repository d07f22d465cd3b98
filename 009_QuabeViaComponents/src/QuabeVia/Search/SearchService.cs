/*
 * Runs a directory search panel: SearchOpen opens and closes it, SearchCommand starts a query, and
 * the results from the contacts repository, the pagination service's buttons, the intercom user
 * service and optionally _outlookService are merged into one sorted SearchResults list. A query
 * first shows the results it can get at once. It then awaits intercom status and SIP user lookups
 * and rebuilds the list if more users arrive, using a CancellationTokenSource so that a newer
 * search drops the older run's late update. Contacts with several phone numbers become one cloned
 * entry per number, leaving out numbers a speed-dial button already covers. SelectedItem sets the
 * left/right action of the highlighted result, ChangeSelectedItem moves the highlight with
 * wrap-around, and each call or locate action closes the panel.
 */
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Models;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.FunctionKeys;
using DrameNix.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.Pagination;
using QuabeVia.Components.Pbx;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.AudioBroadcast;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Pbx;
using C9CallTypes.Intercom;
using C9CloudHub.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.Group;

namespace QuabeVia.Search
{
    // ReSharper disable InconsistentNaming
    public class SearchService : BindableBase, ISearchService
    {
        private readonly ILogService _logService;
        private readonly IDynamicIntercomUserService _intercomUserService;
        private readonly IPaginationService _paginationService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IContactsRepository _contactsRepository;
        private readonly IOutlookService _outlookService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly ITraderDialPadService _traderDialPadService;
        private readonly ISearchHelper _searchHelper;
        private readonly ICloudHubService _cloudHubService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly ISoftLoginService _softLoginService;
        private readonly IFunctionKeyService _functionKeyService;

        /// <summary>
        /// Belongs to the latest OnSearch run; cancelling it tells that run, once its awaits
        /// finish, that its results are stale. Each new search replaces it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private ISearchResult _selectedItem;
        private bool _searchOpen;
        private string _filterText = string.Empty;
        private ObservableCollection<ISearchResult> _searchResults = new ObservableCollection<ISearchResult>();
        /// <summary>
        /// Results chosen from search; the call and locate methods check it so an item already
        /// present is not passed to UpdateRecents again, and OnLoginCompleted empties it.
        /// </summary>
        private List<ISearchResult> _recents = new List<ISearchResult>();
        /// <summary>
        /// Normalised text of the last search SearchCommand ran; typing that same text again does
        /// not start a new query.
        /// </summary>
        private string _prevFilterText;
        private bool _showEmptyText;

        public SearchService(
            ILogService logService,
            IDynamicIntercomUserService intercomUserService,
            IPaginationService paginationService,
            IEventAggregator eventAggregator,
            IButtonBoardService buttonBoardService,
            IShellVisibilityService shellVisibilityService,
            IDispatcherProvider dispatcherProvider,
            IContactsRepository contactsRepository,
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
            ITraderDialPadService traderDialPadService,
            ISearchHelper searchHelper, 
            ICloudHubService cloudHubService, 
            IOutlookService outlookService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            ILoginDataManager loginDataManager,
            ISoftLoginService softLoginService,
            IFunctionKeyService functionKeyService)
        {
            _logService = logService;
            _outlookService = outlookService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _intercomUserService = intercomUserService;
            _paginationService = paginationService;
            // All takes in contacts, buttons, intercom users and outlook contacts; any other mode
            // keeps only intercom users (see OnSearch).
            SearchMode = SearchMode.All;
            _buttonBoardService = buttonBoardService;
            _shellVisibilityService = shellVisibilityService;
            _dispatcherProvider = dispatcherProvider;
            _contactsRepository = contactsRepository;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _traderDialPadService = traderDialPadService;
            _searchHelper = searchHelper;
            _cloudHubService = cloudHubService;
            _loginDataManager = loginDataManager;
            _softLoginService = softLoginService;
            _functionKeyService = functionKeyService;
            // The command parameter is cast to bool in ChangeSelectedItem (true means next), but
            // only once an item is already selected.
            ChangeSelectedItemCommand = new DelegateCommand<object>(ChangeSelectedItem);
            CloseSearchCommand = new DelegateCommand(CloseSearch);
            // The string parameter is ignored; the query always comes from FilterText.
            SearchCommand = new DelegateCommand<string>(s =>
            {
                if (_prevFilterText != FilterText)
                {
                    // Newlines and tabs become spaces, so pasted "A\tB" searches "A B"; writing
                    // the result back updates the bound text box too. OnSearch is started without
                    // being awaited, so the command returns while the lookups run.
                    _prevFilterText = FilterText = FilterText.Replace(Environment.NewLine, " ").Replace("\t", " ");
                    OnSearch(FilterText);
                }
            });
        }

        public ICommand ChangeSelectedItemCommand { get; set; }
        public ICommand CloseSearchCommand { get; }
        
        public bool SearchOpen
        {
            get => _searchOpen;
            set
            {
                // The block below runs only on a real change, while the code after it runs on
                // every assignment.
                if (SetProperty(ref _searchOpen, value))
                {
                    if (!value)
                        LastSearchCloseTime = DateTime.Now;

                    // Clearing on both open and close starts each session with an empty box;
                    // SearchResults is not cleared here.
                    FilterText = string.Empty;

                    if (_searchOpen)
                    {
                        // Opening closes the trader dial pad, refreshes dynamic intercom users
                        // when enabled, shows the trader shell and leaves volume-adjust mode.
                        _traderDialPadService.Close();
                        if (_intercomUserService.DynamicIntercomEnabled)
                            _intercomUserService.GetDynamicIntercomUsers();
                        _shellVisibilityService.LaunchTrader();
                        _cloudHubService.TryCancelAdjustVolumeMode();
                    }

                    // Keeps the directory search function key lit exactly while the panel is open.
                    _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.DirectorySearch, value ? FunctionState.On : FunctionState.Off);
                }

                // Runs on every assignment, even when the value is unchanged, so the KPI is logged
                // and the button board notified each time.
                if (value)
                {
                    _logService.Kpi("Navigate Search");
                    _buttonBoardService.Storage.IsIntercomDirectoryOpen = SearchMode == SearchMode.Intercom;
                }
                else
                {
                    // Closing resets the mode, so the next opening searches all sources again.
                    SearchMode = SearchMode.All;
                    _buttonBoardService.Storage.IsIntercomDirectoryOpen = false;
                }

                _buttonBoardService.OnIntercomDirectoryOpen(_buttonBoardService.Storage.IsIntercomDirectoryOpen);
            }
        }

        private SearchMode SearchMode { get; set; }

        public string FilterText
        {
            get => _filterText;
            set
            {
                SetProperty(ref _filterText, value);
            }
        }

        public bool ShowEmptyText
        {
            get => _showEmptyText;
            set => SetProperty(ref _showEmptyText, value);
        }

        public DateTime LastSearchCloseTime { get; private set; }

        /// <summary>
        /// The setter swaps the whole collection and raises a change; CreateSearchResult instead
        /// refills the current instance in place.
        /// </summary>
        public ObservableCollection<ISearchResult> SearchResults
        {
            get => _searchResults;
            set { SetProperty(ref _searchResults, value); }
        }

        public ISearchResult SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The old item's left/right action is cleared first, so at most one result shows
                // an action.
                if (_selectedItem != null)
                {
                    if (_selectedItem is PaginationItem paginationItem)
                    {
                        ((IMultiActionSearchToggle) paginationItem.Item).CurrentLRSearchAction = LeftRightSearchActions.None;
                    }

                    if (_selectedItem is ContactInfo contactInfo)
                        contactInfo.CurrentLRSearchAction = LeftRightSearchActions.None;
                }

                // For a button, the action is VoiceCall if it can toggle and can call now,
                // otherwise GoToButton when any page is displayed, otherwise None; contacts always
                // get VoiceCall.
                if (SetProperty(ref _selectedItem, value) && _selectedItem != null)
                {
                    if (_selectedItem is PaginationItem paginationItem)
                    {
                        if (((IMultiActionSearchToggle) paginationItem.Item).CanSearchResultToggle &&
                            CanMakeCall(paginationItem))
                        {
                            ((IMultiActionSearchToggle) paginationItem.Item).CurrentLRSearchAction =
                                LeftRightSearchActions.VoiceCall;
                        }
                        else if (_paginationService.NumberOfPagesDisplayed > 0)
                        {
                            ((IMultiActionSearchToggle) paginationItem.Item).CurrentLRSearchAction =
                                LeftRightSearchActions.GoToButton;
                        }
                        else
                        {
                            ((IMultiActionSearchToggle) paginationItem.Item).CurrentLRSearchAction = LeftRightSearchActions.None;
                        }
                    }

                    if (_selectedItem is ContactInfo contactInfo)
                        contactInfo.CurrentLRSearchAction = LeftRightSearchActions.VoiceCall;
                }
            }
        }

        /// <summary>
        /// Decides by the runtime type of the wrapped item; the first matching case wins, and any
        /// type not listed returns false.
        /// </summary>
        public bool CanMakeCall(IPaginationItem selectedItem)
        {
            switch (selectedItem.Item)
            {
                case GroupModel group:
                    return group.CanMakeCall();
                case PbxDialPadViewModelBase pbxSpeedDial:
                    return pbxSpeedDial.CanMakeCall();
                case ICdtDialPadItem cdtSpeedDial:
                    return cdtSpeedDial.CanMakeCall();
                case SipDynamicIntercomSpeedDialModel sipIntercom:
                    return sipIntercom.CanMakeCall();
                case ButtonViewModel buttonViewModel:
                    return buttonViewModel.CanMakeCall();
                case MulticastClient multicastClient:
                    return multicastClient.CanMakeCall();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Outside compact mode, finds the first page holding the same Item, shows it and flashes
        /// it, and returns false with the panel still open if no page holds it. In compact mode it
        /// always returns true and leaves the finding to the pagination service.
        /// </summary>
        public bool LocateButton(IPaginationItem item)
        {
            if (!_paginationService.ApplicationSizeService.IsCompactMode)
            {
                // The favourite page is added last, so regular pages are checked first.
                List<IPage> pages = new List<IPage>(_paginationService.Pages) {_paginationService.FavoritePage};
                foreach (IPage page in pages)
                {
                    // A found regular page is moved to page one; the favourite page is left where
                    // it is.
                    if (page.Items.FirstOrDefault(i => i.Item == item.Item) != null)
                    {
                        // show page
                        if (!page.IsFavorite)
                            _paginationService.UpdatePageOne(page);

                        // flash
                        if (item.Item is INotifiable d)
                            d.Notified = true;

                        // Ignore if item it already in recents list
                        if (_recents.OfType<IPaginationItem>().All(r => r.Item != item.Item))
                            UpdateRecents(item);

                        SearchOpen = false;
                        return true;
                    }
                }
            }
            else
            {
                // LocateItem is set only for an item that can be notified; other items just close
                // the panel.
                if (item.Item is INotifiable d)
                {
                    d.Notified = true;
                    _paginationService.LocateItem = item;
                }

                SearchOpen = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false and keeps the panel open only for a PBX speed dial that cannot call now;
        /// any other item returns true, even if it has no command to run.
        /// </summary>
        public bool CallButton(IPaginationItem item)
        {
            bool result = false;
            if (item.Item is PbxDialPadViewModelBase pbxSpeedDial)
            {
                if (pbxSpeedDial.CanMakeCall() == false)
                {
                    return result;
                }
            }

            if (item.Item is IUiButtonPressAware speedDial)
            {
                if (!speedDial.IsPending)
                {
                    // A button whose IsPending is true is not pressed again, but the panel still
                    // closes.
                    speedDial.InvokeCommand.Execute(null);
                }
            }

            // Ignore if item it already in recents list
            if (_recents.OfType<IPaginationItem>().All(r => r.Item != item.Item))
                UpdateRecents(item);

            SearchOpen = false;
            return true;
        }

        /// <summary>
        /// Closes the panel first; only dynamic intercom users start a call, as a one-member group
        /// call marked as coming from search. Recents are matched by UserName.
        /// </summary>
        public void CallIntercom(ISearchResult user)
        {
            SearchOpen = false;
            if (user is IDynamicIntercomUser adhocUser)
            {
                _logService.Kpi("Dynamic Intercom started from search.");
                _intercomUserService.OnGroupDynamicIntercomCall(new List<IDynamicIntercomUser> { adhocUser }, InvokeSource.Search, "");

                if (_recents.OfType<IDynamicIntercomUser>().All(r => r.UserName != adhocUser.UserName)) // Ignore if item is already in recents list
                    UpdateRecents(user);
            }
        }

        /// <summary>
        /// The speed dial is invoked with the contact clone that carries the chosen
        /// PreferredPhoneType; recents are matched by Id.
        /// </summary>
        public void CallContact(ISearchResult contact)
        {
            SearchOpen = false;
            if (contact is ContactInfo c)
            {
                _speedDialExtensionManagerFactory.InvokeSpeedDial(c);
                if (_recents.OfType<ContactInfo>().All(r => c.Id != r.Id)) // Ignore if item is already in recents list
                    UpdateRecents(c);
            }
        }

        /// <summary>
        /// A new login starts with the panel closed and no recents.
        /// </summary>
        public void OnLoginCompleted()
        {
            SearchOpen = false;
            _recents = new List<ISearchResult>();
        }

        public ICommand SearchCommand { get; }
        /// <summary>
        /// Builds results in two passes: first the synchronous sources, then, after the async
        /// intercom lookups, a rebuild that adds any SIP users.
        /// </summary>
        private async Task OnSearch(string filterText)
        {
            ShowEmptyText = false;
            // Cancelling the previous run makes its check after the await fail, so it cannot
            // overwrite these results. The field is nulled so that a too-short phrase leaves
            // nothing to cancel.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;

            // Clearing the highlight lets the end of the run select the first selectable result.
            SelectedItem = null;
            var searchPhrase = _searchHelper.ApplyFilterRules(filterText);

            // With, say, a minimum of 3, "ab" gives an empty list and ShowEmptyText stays false,
            // so no "no results" message appears for a phrase that is too short.
            if (searchPhrase.Length < _searchHelper.MinimumCharactersForSearch)
            {
                SearchResults = new ObservableCollection<ISearchResult>();
                return;
            }

            // The local copy keeps the check after the await on this run's source, even if a later
            // search replaces the field.
            var cancellationTokenSource = new CancellationTokenSource();
            _cancellationTokenSource = cancellationTokenSource;
            // Outside All mode, contacts, buttons and outlook results are empty lists; intercom
            // users are always searched.
            var contacts = (SearchMode == SearchMode.All ? _contactsRepository.Search(searchPhrase) : Enumerable.Empty<ISearchResult>())?.ToList();
            var buttons = (SearchMode == SearchMode.All ? _paginationService.Search(searchPhrase) : Enumerable.Empty<ISearchResult>())?.ToList();
            var intercoms = _intercomUserService.Search(searchPhrase).ToList();
            // The outlook search is also given the repository contacts found above.
            var outlookContacts = (SearchMode == SearchMode.All && _applicationSettingsCacheService.OutlookSearchEnabled
                    ? _outlookService.SearchOutlookContactsByName(searchPhrase, contacts) : Enumerable.Empty<ISearchResult>())?.ToList();
            // The first pass shows results at once, before the slower lookups finish.
            CreateSearchResult(searchPhrase, buttons, intercoms, contacts, outlookContacts);
            var intercomStatusTask = _intercomUserService.AssignUserStatuses(intercoms.OfType<IDynamicIntercomUser>().ToList(), cancellationTokenSource);
            var sipIntercomUserTask = _intercomUserService.GetSipUsers(searchPhrase, cancellationTokenSource);
            // Both tasks must finish; if either throws, the exception leaves OnSearch and the
            // steps below do not run.
            await Task.WhenAll(intercomStatusTask, sipIntercomUserTask);

            // Asynchronous tasks may end after the window has been closed, so the results are only updated while the search is still current.
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                // SIP users are added to the intercom list and the list is rebuilt, passing the
                // current selection so the user's highlight survives if that same result is still
                // there.
                var adHocResults = sipIntercomUserTask.Result.ToList();
                if (adHocResults.Any())
                {
                    intercoms.AddRange(adHocResults);
                    CreateSearchResult(searchPhrase, buttons, intercoms, contacts, outlookContacts, SelectedItem);
                }

                // If the user moved no highlight during the await, the first selectable result is
                // chosen; with nothing selected, ChangeSelectedItem ignores its argument.
                if (SelectedItem == null)
                {
                    ChangeSelectedItem(true);
                }
            }

            // Set even for a cancelled run, so it matches whatever list is showing now.
            ShowEmptyText = SearchResults.Count == 0;
        }

        private void CreateSearchResult(string searchPhrase, IList<ISearchResult> buttons, IList<ISearchResult> intercoms, IList<ISearchResult> contacts,
            IList<ISearchResult> outlook = null, ISearchResult selectedItem = null)
        {
            SearchResults.Clear();
            // Speed-dial view models behind the button results, used to remove contacts the
            // buttons already show.
            var speedDials = buttons.OfType<IPaginationItem>().Select(b => b.Item).OfType<ISpeedDialViewModel>().ToList();
            // A contact is dropped when a speed dial has its Id and it has exactly one number,
            // since the button already stands for that number; contacts with more numbers stay and
            // are split.
            var uniqueContacts = contacts.Where(c => !speedDials.Any(s =>
                c is ContactInfo contact && s.Contact.Id == contact.Id && CountPhoneNumbers(contact) == 1));
            var splitContacts = SplitContactsByPhoneNumber(uniqueContacts, searchPhrase, speedDials);
            // Union drops results equal to one already taken, in the order buttons, intercom
            // users, contacts.
            var searchResults = buttons.Union(intercoms).Union(splitContacts);
            // Outlook contacts whose preferred number matches any speed dial's contact are
            // dropped; a null outlook list is skipped.
            var outlookResults = outlook?.OfType<ContactInfo>().Where(o => speedDials.All(s => !s.Contact.IsMatchingPhoneNumber(o.PreferredNumber)));
            if (outlookResults != null)
                searchResults = searchResults.Union(outlookResults);
            // Sorted by ResultHeader, with SortPriority breaking ties within a header.
            SearchResults.AddRange(searchResults.OrderBy(i => i.ResultHeader).ThenBy(i => i.SortPriority));

            // The old selection comes back only if that result is in the new list.
            if (selectedItem != null && SearchResults.Contains(selectedItem))
                SelectedItem = selectedItem;
        }

        /// <summary>
        /// A numeric phrase keeps only the numbers that contain it, while a text phrase keeps every
        /// number. Results that are not ContactInfo are dropped.
        /// </summary>
        private IEnumerable<ISearchResult> SplitContactsByPhoneNumber(IEnumerable<ISearchResult> uniqueContacts, string searchPhrase, List<ISpeedDialViewModel> speedDials)
        {
            //In order for search results to be in sync with contact order on the main screen, we need to
            //split each number the same way as we create ContactInfo objects.

            var splitContacts = new List<ISearchResult>();
            var isNumberSearch = searchPhrase.IsNumeric();
            foreach (var result in uniqueContacts)
            {
                if (result is ContactInfo contact)
                {
                    ISpeedDialViewModel matchingButton = speedDials.FirstOrDefault(sd => sd.Contact.Id == contact.Id);
                    splitContacts.AddRange(isNumberSearch ? SplitContactByNumber(contact, searchPhrase, matchingButton) : SplitContactByText(contact, matchingButton));
                }
            }

            return splitContacts.AsEnumerable();
        }
        
        /// <summary>
        /// A contact with one number is returned as it is, without a clone; one with no number
        /// gives nothing. With more numbers, a clone is made per number in the order Business,
        /// Home, Mobile, skipping the one equal to the matching speed dial's PreferredNumber.
        /// Example: business and mobile numbers with a speed dial on the business number give only
        /// the Mobile clone. With no speed dial, the compared value is null, so every non-empty
        /// number is kept.
        /// </summary>
        private List<ISearchResult> SplitContactByText(ContactInfo contact, ISpeedDialViewModel speedDial)
        {
            var splitContacts = new List<ISearchResult>();
            var contactCount = CountPhoneNumbers(contact as ContactInfo);
            if (contactCount == 1)
            {
                splitContacts.Add(contact);
            }
            else if (contactCount > 1)
            {
                if (!string.IsNullOrEmpty(contact.BusinessPhone))
                {
                    if (speedDial?.Contact?.PreferredNumber != contact.BusinessPhone)
                    {
                        splitContacts.Add(CloneContact(contact, PhoneNumberType.Business));
                    }
                }

                if (!string.IsNullOrEmpty(contact.HomePhone))
                {
                    if (speedDial?.Contact?.PreferredNumber != contact.HomePhone)
                    {
                        splitContacts.Add(CloneContact(contact, PhoneNumberType.Home));
                    }
                }
                if (!string.IsNullOrEmpty(contact.MobilePhone))
                {
                    if (speedDial?.Contact?.PreferredNumber != contact.MobilePhone)
                    {
                        splitContacts.Add(CloneContact(contact, PhoneNumberType.Mobile));
                    }
                }
            }

            return splitContacts;
        }

        /// <summary>
        /// Even a single matching number is cloned here. The match is a plain substring test, so
        /// "555" matches "5551234" but "5551234" does not match "555-1234".
        /// </summary>
        private List<ISearchResult> SplitContactByNumber(ContactInfo contact, string searchPhrase, ISpeedDialViewModel speedDial)
        {
            var splitContacts = new List<ISearchResult>();

            // We only want to show results that match search number
            if (!string.IsNullOrEmpty(contact.BusinessPhone) && contact.BusinessPhone.Contains(searchPhrase))
            { 
                if (speedDial?.Contact?.PreferredNumber != contact.BusinessPhone)
                {
                    splitContacts.Add(CloneContact(contact, PhoneNumberType.Business));
                }
            }
            if (!string.IsNullOrEmpty(contact.HomePhone) && contact.HomePhone.Contains(searchPhrase))
            {
                if (speedDial?.Contact?.PreferredNumber != contact.HomePhone)
                {
                    splitContacts.Add(CloneContact(contact, PhoneNumberType.Home));
                }
            }
            if (!string.IsNullOrEmpty(contact.MobilePhone) && contact.MobilePhone.Contains(searchPhrase))
            {
                if (speedDial?.Contact?.PreferredNumber != contact.MobilePhone)
                {
                    splitContacts.Add(CloneContact(contact, PhoneNumberType.Mobile));
                }
            }

            return splitContacts;
        }

        /// <summary>
        /// The clone's PreferredPhoneType picks which of its numbers the entry shows and dials.
        /// </summary>
        private ISearchResult CloneContact(ContactInfo contact, PhoneNumberType phoneNumberType)
        {
            var contactInfo = contact.Clone() as ContactInfo;
            contactInfo.PreferredPhoneType = phoneNumberType;
            return contactInfo;
        }

        /// <summary>
        /// Counts the non-empty phone fields, from 0 to 3.
        /// </summary>
        private int CountPhoneNumbers(ContactInfo contact)
        {
            var contactCount = 0;
            if (!string.IsNullOrEmpty(contact.BusinessPhone))
            {
                contactCount ++;
            }
            if (!string.IsNullOrEmpty(contact.HomePhone))
            {
                contactCount++;
            }
            if (!string.IsNullOrEmpty(contact.MobilePhone))
            {
                contactCount++;
            }

            return contactCount;
        }

        /// <summary>
        /// Moves the highlight to the next or previous selectable result, wrapping at both ends.
        /// Example: with 4 results and index 3 selected, "next" tries 0, then 1, and so on,
        /// stopping back at 3 if no other result can be selected.
        /// </summary>
        private void ChangeSelectedItem(object next)
        {
            // init select
            if (SelectedItem == null)
            {
                SelectedItem = SearchResults.FirstOrDefault(s => s.IsSelectable);
                return;
            }

            var isNext = (bool) next;
            // focus
            var selectedIndex = SearchResults.IndexOf(SelectedItem);
            var indexToFocus = isNext ? selectedIndex + 1 : selectedIndex - 1;
            while (true)
            {
                if (indexToFocus == SearchResults.Count)
                {
                    indexToFocus = 0;
                }
                else if (indexToFocus < 0)
                {
                    indexToFocus = SearchResults.Count - 1;
                }

                // Back at the start index, every other result has been tried and the selection
                // stays.
                if (selectedIndex == indexToFocus) // exhausted all items
                {
                    break;
                }

                var item = SearchResults[indexToFocus];
                if (item.IsSelectable)
                {
                    SelectedItem = item;
                    break;
                }

                indexToFocus = isNext ? indexToFocus + 1 : indexToFocus - 1;
            }
        }

        private void UpdateRecents(ISearchResult item)
        {
        }

        /// <summary>
        /// Bound to CloseSearchCommand; closing runs the same resets as any other close.
        /// </summary>
        private void CloseSearch()
        {
            SearchOpen = false;
        }

        /// <summary>
        /// The explicit interface member forwards to the public method, so both paths behave the
        /// same.
        /// </summary>
        void ISearchService.CallIntercom(ISearchResult user)
        {
            CallIntercom(user);
        }
    }
}
