/*
 * Backs the dial pad's contact search. Text typed into SearchText goes through the search helper's
 * filter rules, and once it is long enough, RefreshSearch builds SearchResults from the contacts
 * repository, the Outlook service or both, depending on SelectedMode. A directory contact that
 * already has a speed dial is shown as that speed dial instead. Choosing a result through
 * InvokeCommand dials it through the speed-dial factory, but only while the dial pad service's
 * current item is the dial-tone pad. AddToCloud9ContactCommand stores a contact and then re-runs
 * the current search.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.CallWell;
using DrameNix.Common.Community;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Wpf.Services;
using IOutlookService = DrameNix.Common.Wpf.Services.IOutlookService;
using DrameNix.Contracts.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Search;

namespace QuabeVia.Components.CallWell
{
    public class CallWellDialPadSpeedDial : BindableBase, ICallWellDialPadSpeedDial
    {
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IOutlookService _outlookService;
        private readonly ITraderDialPadService _dialPadService;
        private readonly IContactsRepository _contactsRepository;
        private readonly ISearchHelper _searchHelper;
        private readonly ILogService _logService;
        private ObservableCollection<ISearchResult> _searchResults;
        private ContactSearchModeDescription _selectedMode;

        private bool _isSearching;
        private string _searchText = string.Empty;

        public CallWellDialPadSpeedDial(ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory, IOutlookService outlookService, ITraderDialPadService dialPadService,
                                        IContactsRepository contactsRepository, ISearchHelper searchHelper, ILogService logService)
        {
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _outlookService = outlookService;
            _dialPadService = dialPadService;
            _contactsRepository = contactsRepository;
            _searchHelper = searchHelper;
            _logService = logService;

            // The order of this list matters: the constructor selects the first entry, so Dalmemex
            // is the default search mode.
            Modes = new ObservableCollection<ContactSearchModeDescription>
            {
                new ContactSearchModeDescription("Dalmemex", ContactSearchMode.Dalmemex),
                new ContactSearchModeDescription("Outlook", ContactSearchMode.Outlook),
                new ContactSearchModeDescription("All Items", ContactSearchMode.Both)
            };
            // SearchResults is still null at this point. This is harmless only because SearchText
            // is empty, so the SelectedMode setter does not call RefreshSearch, which would
            // otherwise clear a null collection.
            SelectedMode = Modes.First();

            SearchCommand = new DelegateCommand<string>(RefreshSearch);
            InvokeCommand = new DelegateCommand<ISearchResult>(OnInvoke);
            SearchResults = new ObservableCollection<ISearchResult>();
            AddToCloud9ContactCommand = new DelegateCommand<ContactInfo>(contact => AddToCloud9ContactAsync(contact));
        }

        /// <summary>
        /// The contact is stored before the current text is searched again, so the refreshed list
        /// can include the new directory entry. The IsOutlook change also lands before that
        /// refresh.
        /// </summary>
        private async Task AddToCloud9ContactAsync(ContactInfo contact)
        {
            await _contactsRepository.AddContact(contact);

            // Only a contact marked as a favorite has its IsOutlook flag cleared after saving;
            // every other contact keeps the flag it came with.
            if (contact.IsFavorite)
            {
                contact.IsOutlook = false;
            }

            RefreshSearch(SearchText);
            _logService.Kpi($"Adding outlook contact to DORBEDEX contact via dial pad, the contact included Business: {string.IsNullOrEmpty(contact.BusinessPhone)}, Home: {string.IsNullOrEmpty(contact.HomePhone)}, Mobile: {string.IsNullOrEmpty(contact.MobilePhone)}");
        }

        /// <summary>
        /// Does nothing unless the service's current dial pad item is the dial-tone pad. A speed
        /// dial and a plain contact are each dialed with the service's open position and that pad's
        /// button pad, and the KPI entry is written only for contacts flagged as Outlook.
        /// </summary>
        private void OnInvoke(ISearchResult searchResult)
        {
            if (_dialPadService.DialPadItem is ICallWellDialToneDialPadItem dialPad)
            {
                if (searchResult is ISpeedDialViewModel speedDial)
                {
                    _speedDialExtensionManagerFactory.InvokeSpeedDial(speedDial, _dialPadService.OpenPosition, dialPad?.DialPadButtonPad);
                }

                if (searchResult is ContactInfo contactInfo)
                {
                    _speedDialExtensionManagerFactory.InvokeSpeedDial(contactInfo, _dialPadService.OpenPosition, dialPad?.DialPadButtonPad);
                    if (contactInfo.IsOutlook)
                    {
                        _logService.Kpi($"Dialed outlook contact, the contact included Business: {string.IsNullOrEmpty(contactInfo.BusinessPhone)}, Home: {string.IsNullOrEmpty(contactInfo.HomePhone)}, Mobile: {string.IsNullOrEmpty(contactInfo.MobilePhone)}");
                    }
                }
            }
        }

        public ObservableCollection<ISearchResult> SearchResults
        {
            get => _searchResults;
            private set => SetProperty(ref _searchResults, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // SetProperty returns true only when the text really changed, so IsSearching is
                // recomputed only then. No search runs here; results are refreshed only through
                // SearchCommand, a mode change or adding a contact.
                if (SetProperty(ref _searchText, value))
                {
                    var appliedFilter = _searchHelper.ApplyFilterRules(_searchText);
                    // For example, if the minimum were 3 and the filter rules reduced the input to
                    // "ab", IsSearching would become false.
                    IsSearching = appliedFilter.Length >= _searchHelper.MinimumCharactersForSearch;
                }
            }
        }

        public bool IsSearching
        {
            get => _isSearching;
            set => SetProperty(ref _isSearching, value);
        }

        public ICommand SearchCommand { get; }

        public IEnumerable<IDialPadItem> ExistingSpeedDials => _speedDialExtensionManagerFactory.SpeedDials;

        public ObservableCollection<ContactSearchModeDescription> Modes { get; }

        public ContactSearchModeDescription SelectedMode
        {
            get => _selectedMode;
            set
            {
                // A search is re-run only when the mode really changes and there is text to search
                // with. Picking the already selected mode, or changing mode with an empty box,
                // leaves the results as they are.
                if (SetProperty(ref _selectedMode, value) && !string.IsNullOrEmpty(SearchText))
                {
                    RefreshSearch(SearchText);
                }
            }
        }

        public ICommand InvokeCommand { get; }
        public ICommand AddToCloud9ContactCommand { get; }

        public void Clear()
        {
            // The text is reset first so that IsSearching is recomputed through the setter. The
            // results are then replaced with a fresh empty collection instead of being cleared in
            // place.
            SearchText = string.Empty;
            SearchResults = new ObservableCollection<ISearchResult>();
        }

        /// <summary>
        /// The filtered text is checked against the minimum length first. Directory results are
        /// computed in every mode because Outlook filtering also receives them. Each branch returns
        /// as soon as its mode matches, so the Both mode is handled by falling through to the final
        /// union.
        /// </summary>
        private void RefreshSearch(string searchText)
        {
            var appliedFilter = _searchHelper.ApplyFilterRules(searchText);
            if (appliedFilter.Length < _searchHelper.MinimumCharactersForSearch)
            {
                // Clearing in place keeps the same collection instance bound to the view. The
                // other branches assign a new collection instead.
                SearchResults.Clear();
                return;
            }

            // ToList runs the lazy merge once, so the Outlook filter and the union below use the
            // same materialized list and do not query the repository again.
            var c9Results = SearchCloud9ContactsAndMergeSpeedDials(appliedFilter).ToList();
            if (SelectedMode.SearchMode == ContactSearchMode.Dalmemex)
            {
                SearchResults = new ObservableCollection<ISearchResult>(c9Results);
                return;
            }

            // The directory results are passed along with the filter text, so Outlook matching can
            // take the directory contacts into account.
            var outlookResults = _outlookService.FilterOutlookByTraderContacts(appliedFilter, c9Results).ToList();
            if (SelectedMode.SearchMode == ContactSearchMode.Outlook)
            {
                SearchResults = new ObservableCollection<ISearchResult>(outlookResults);
                return;
            }

            // Union keeps directory results first and then adds only those Outlook results that
            // are not equal, under default equality, to an item already added.
            SearchResults = new ObservableCollection<ISearchResult>(c9Results.Union(outlookResults));
        }

        /// <summary>
        /// This is a lazy iterator, so the repository is searched only when the sequence is
        /// enumerated. Each matching contact yields exactly one item, either its existing speed
        /// dial or the contact itself.
        /// </summary>
        private IEnumerable<ISearchResult> SearchCloud9ContactsAndMergeSpeedDials(string searchText)
        {
            foreach (var contact in _contactsRepository.SearchC9ContactsByName(searchText))
            {
                // The first speed-dial view model whose Contact compares equal with == wins. Dial
                // pad items that are not ISpeedDialViewModel are ignored.
                var existingSpeedDial = ExistingSpeedDials.OfType<ISpeedDialViewModel>().FirstOrDefault(s => s.Contact == contact);
                if (existingSpeedDial != null)
                {
                    yield return existingSpeedDial;
                }
                else
                {
                    yield return contact;
                }
            }
        }
    }
}
