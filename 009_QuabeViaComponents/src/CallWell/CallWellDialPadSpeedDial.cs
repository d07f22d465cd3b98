/*
 * Backs the speed-dial search panel of the dial pad. Typed text is filtered by the search helper,
 * matched against directory contacts and, depending on the selected mode, combined with Outlook
 * entries into SearchResults. Any contact that already has a speed dial is shown as that speed
 * dial instead of the bare contact. Setting SearchText only updates IsSearching; the query itself
 * runs when SearchCommand executes, when the mode changes while text is present, or after a
 * contact is added. Invoking a result dials it through the speed dial extension manager factory,
 * but only while the dial pad service's current item is a dial-tone dial pad item.
 */
using QuabeVia.Components.ExtensionAppearances;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Models;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.DataModels;

namespace QuabeVia.Components.CallWell
{
    /// <inheritdoc cref="ICallWellDialPadSpeedDial"/>
    public class CallWellDialPadSpeedDial : BindableBase, ICallWellDialPadSpeedDial
    {
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly ITraderDialPadService _dialPadService;
        private readonly IContactsRepository _contactsRepository;
        private readonly ISearchHelper _searchHelper;

        /// <summary>
        /// Starts null until the constructor creates it, is replaced by each successful search and
        /// by Clear, and is cleared in place when the filtered text is too short.
        /// </summary>
        private ObservableCollection<ISearchResult> _searchResults;
        private string _searchText = string.Empty;

        private ContactSearchModeDescription _selectedMode;

        private bool _isSearching;

        /// <summary>
        /// Constructs a new instance of <see cref="CallWellDialPadSpeedDial"/>
        /// </summary>
        /// <param name="speedDialExtensionManagerFactory">The extension manager</param>
        /// <param name="dialPadService">The dial pad service</param>
        /// <param name="contactsRepository">The contacts manager</param>
        /// <param name="searchHelper">The search helper</param>
        public CallWellDialPadSpeedDial(
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
            ITraderDialPadService dialPadService,
            IContactsRepository contactsRepository,
            ISearchHelper searchHelper)
        {
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _dialPadService = dialPadService;
            _contactsRepository = contactsRepository;
            _searchHelper = searchHelper;

            // Order matters: the first entry becomes the default mode, so Dalmemex contacts are
            // searched unless the user picks another mode.
            Modes = new ObservableCollection<ContactSearchModeDescription>
            {
                new ContactSearchModeDescription("Dalmemex", ContactSearchMode.Contacts),
                new ContactSearchModeDescription("Outlook", ContactSearchMode.Outlook),
                new ContactSearchModeDescription("All Items", ContactSearchMode.All),
            };

            // No search runs here because SearchText is still empty. This matters because
            // SearchResults has not been created yet, and RefreshSearch would try to clear it.
            SelectedMode = Modes.First();

            SearchCommand = new DelegateCommand<string>(RefreshSearch);

            InvokeCommand = new DelegateCommand<ISearchResult>(OnInvoke);

            SearchResults = new ObservableCollection<ISearchResult>();

            AddToCloud9ContactCommand = new DelegateCommand<ContactInfo>(contact =>
            {
                // The task is discarded, so the command returns at once and the results refresh
                // only after the repository call completes.
                _ = AddToCloud9ContactAsync(contact);
            });
        }

        /// <summary>
        /// AddToCloud9ContactAsync
        /// </summary>
        private async Task AddToCloud9ContactAsync(ContactInfo contact)
        {
            // Add contact to Dalmemex contacts.
            contact = await _contactsRepository.AddContactAsync(contact, true, false);
            // A contact that comes back as a favourite is no longer shown as an Outlook entry, so
            // the refresh below lists it once, as a Dalmemex contact.
            if (contact.IsFavorite)
            {
                contact.IsOutlook = false;
            }

            // Reruns the current query so the new contact, or its speed dial, appears under the
            // selected mode.
            RefreshSearch(SearchText);
        }

        private void OnInvoke(ISearchResult searchResult)
        {
            // The cast yields null when another kind of dial pad item is open, and in that case
            // invoking a result does nothing.
            var dialToneDialPadItem = _dialPadService.DialPadItem as CallWellDialToneDialPadItem;
            if (dialToneDialPadItem != null)
            {
                if (searchResult is ISpeedDialViewModel speedDialViewModel)
                {
                    // Speed dial results and plain contacts go to separate InvokeSpeedDial
                    // overloads, both given the open audio position and the current button pad.
                    _speedDialExtensionManagerFactory.InvokeSpeedDial(speedDialViewModel, _dialPadService.OpenPosition, dialToneDialPadItem?.DialPadButtonPad);
                }

                if (searchResult is ContactInfo contact)
                {
                    _speedDialExtensionManagerFactory.InvokeSpeedDial(contact, _dialPadService.OpenPosition, dialToneDialPadItem?.DialPadButtonPad);
                }
            }
        }

        /// <inheritdoc/>
        public ObservableCollection<ISearchResult> SearchResults
        {
            get { return _searchResults; }
            private set
            {
                SetProperty(ref _searchResults, value);
            }
        }

        /// <inheritdoc/>
        public string SearchText
        {
            get => _searchText;
            set
            {
                // SetProperty returns true only when the text actually changes, so assigning the
                // same text leaves IsSearching alone. The flag compares the filtered length, not
                // the raw length: with a minimum of 3, text that filters down to two characters
                // leaves IsSearching false.
                if (SetProperty(ref _searchText, value))
                {
                    var filteredString = _searchHelper.ApplyFilterRules(_searchText);
                    IsSearching = filteredString.Length >= _searchHelper.MinimumCharactersForSearch;
                }
            }
        }


        /// <inheritdoc/>
        public bool IsSearching
        {
            get => _isSearching;
            set
            {
                SetProperty(ref _isSearching, value);
            }
        }

        /// <inheritdoc/>
        public ICommand SearchCommand { get; }

        /// <inheritdoc/>
        public IEnumerable<IDialPadItem> ExistingSpeedDials => _speedDialExtensionManagerFactory.SpeedDials;

        /// <inheritdoc/>
        public ObservableCollection<ContactSearchModeDescription> Modes { get; }

        /// <inheritdoc/>
        public ContactSearchModeDescription SelectedMode
        {
            get => _selectedMode;
            set
            {
                // Changing the mode reruns the query for the existing text. With empty text
                // nothing is searched, and choosing the same mode again does nothing because
                // SetProperty reports no change.
                if (SetProperty(ref _selectedMode, value) && !string.IsNullOrEmpty(SearchText))
                {
                    RefreshSearch(SearchText);
                }
            }
        }

        /// <inheritdoc/>
        public ICommand InvokeCommand { get; }

        /// <inheritdoc/>
        public ICommand AddToCloud9ContactCommand { get; }

        /// <inheritdoc/>
        public void Clear()
        {
            // Assigning through the property recomputes IsSearching for the empty text. The
            // results get a fresh collection rather than being cleared in place.
            SearchText = string.Empty;
            SearchResults = new ObservableCollection<ISearchResult>();
        }

        private void RefreshSearch(string searchText)
        {
            var filteredString = _searchHelper.ApplyFilterRules(searchText);
            // Text below the minimum empties the current collection in place instead of assigning
            // a new one, so bound views keep the same instance.
            if (filteredString.Length < _searchHelper.MinimumCharactersForSearch)
            {
                SearchResults.Clear();

                return;
            }

            // ToList runs the lazy contact search once, because its results feed the Contacts
            // result, the Outlook filter and the final union.
            var c9Results = SearchCloud9ContactsAndMergeSpeedDials(filteredString).ToList();

            if (SelectedMode.SearchMode == ContactSearchMode.Contacts)
            {
                SearchResults = new ObservableCollection<ISearchResult>(c9Results);
                return;
            }

            // Outlook results are filtered against the Dalmemex results, so both modes after this
            // point depend on the Dalmemex query.
            var outlookResults = _speedDialExtensionManagerFactory.OutlookService.FilterOutlookByTraderContacts(filteredString, c9Results).ToList();
            if (SelectedMode.SearchMode == ContactSearchMode.Outlook)
            {
                SearchResults = new ObservableCollection<ISearchResult>(outlookResults);
                return;
            }

            // Union keeps Dalmemex results first and drops duplicates by the default equality of
            // the result objects.
            SearchResults = new ObservableCollection<ISearchResult>(c9Results.Union(outlookResults));
        }

        /// <summary>
        /// Search though DORBEDEX contacts and merge in speed dials.
        /// </summary>
        private IEnumerable<ISearchResult> SearchCloud9ContactsAndMergeSpeedDials(string searchText)
        {
            foreach (var contact in _contactsRepository.SearchC9ContactsByName(searchText))
            {
                // Matching is by reference. A speed dial replaces the contact only when its
                // Contact is the very object the repository returned, and the first such speed
                // dial wins.
                var speedDial = ExistingSpeedDials
                    .OfType<ISpeedDialViewModel>()
                    .FirstOrDefault(s => (object)s.Contact == contact);

                if (speedDial != null)
                {
                    yield return speedDial;
                    continue;
                }

                yield return contact;
            }
        }
    }
}
