/*
 * Loads the default Outlook contacts folder on a background task, caches the contacts that have at
 * least one phone number, and answers name or number searches from that cache. A registration
 * event or a saved setting change calls SetupOutlookSearch, which derives the availability flags
 * and calls InitOutlookAsync to release old COM objects and rebuild the cache. The search methods
 * read only that cache. The snooze and disable commands set OutlookOptionDisabled, which empties
 * search results; only disable saves the setting.
 */
using System;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Community;
using DrameNix.Common.Wpf.Services;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Core;
using DrameNix.Contracts;
using DrameNix.Common.Events;
using DrameNix.Common.ProductType;
using Microsoft.Office.Interop.Outlook;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.DialPadState;

using Application = Microsoft.Office.Interop.Outlook.Application;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
    public class OutlookService : BindableBase, DrameNix.Common.Wpf.Services.IOutlookService, IDisposable
    {        
        private readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ITraderProductTypeService _productTypeService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// COM references kept between loads. InitOutlookAsync releases and clears them before each
        /// reload, and Dispose does the same.
        /// </summary>
        private Application _outlookApp;
        private MAPIFolder _contactFolder;
        private bool _outlookErrorVisible;
        /// <summary>
        /// True only when the setting and the product type allow search, registration is complete,
        /// and the Outlook ProgID resolves. GetOutlookContacts yields nothing while it is false.
        /// </summary>
        private bool _canUseOutlook;
        private bool _outlookOptionEnabled;

        public static OutlookService Instance { get; private set; }
        public ICommand SnoozeOutlookSearchCommand { get; set; }
        public ICommand OutlookSearchDisableCommand { get; set; }

        public bool OutlookErrorVisible
        {
            get => _outlookErrorVisible;
            set => SetProperty(ref _outlookErrorVisible, value);
        }
        
        /// <summary>
        /// True hides all search results. SetupOutlookSearch recomputes it from the setting and the
        /// product type, and both commands set it to true.
        /// </summary>
        public bool OutlookOptionDisabled
        {
            get => _outlookOptionEnabled;
            set => SetProperty(ref _outlookOptionEnabled, value);
        }

        public OutlookService(
            ILogService logService, 
            ITaskFactory taskFactory, 
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ITraderProductTypeService productTypeService,
            IEventAggregator eventAggregator)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _productTypeService = productTypeService;
            _eventAggregator = eventAggregator;
            SnoozeOutlookSearchCommand = new DelegateCommand(SnoozeOutlookSearch);
            OutlookSearchDisableCommand = new DelegateCommand(OutlookSearchDisable);
            // Each AnyRegistrationComplete publication reruns setup with its payload as the
            // registration state. The returned Task is not awaited, so the handler returns before
            // Outlook finishes loading.
            eventAggregator.GetEvent<AnyRegistrationComplete>().Subscribe(b =>
            {
                SetupOutlookSearch(b);
            });
            Instance = this;
        }

        /// <summary>
        /// Bound to a DelegateCommand, hence async void. After a successful save, SaveAsync calls
        /// SetupOutlookSearch(false), which keeps OutlookOptionDisabled true because the stored
        /// setting is now off.
        /// </summary>
        private async void OutlookSearchDisable()
        {
            OutlookOptionDisabled = true;
            OutlookErrorVisible = false;
            await SaveAsync(false);
            _logService.Info("Outlook search turned off from warning.");
        }

        /// <summary>
        /// Changes only in-memory flags. The next SetupOutlookSearch call recomputes
        /// OutlookOptionDisabled from the saved setting and can bring search back.
        /// </summary>
        private void SnoozeOutlookSearch()
        {
            OutlookOptionDisabled = true;
            OutlookErrorVisible = false;
            _logService.Info("Outlook search snoozed");
        }

        public async Task<bool> SaveAsync(bool isSearchEnabled)
        {
            // The cache value changes before the save. If the save fails, the cache keeps the new
            // value, setup is not rerun, and false is returned.
            _applicationSettingsCacheService.OutlookSearchEnabled = isSearchEnabled;
            _logService.Info($"Outlook search option changed to={isSearchEnabled}");
            var saveSucceed = await _applicationSettingsCacheService.SaveAsync();
            if (saveSucceed)
            {
                // The new setting is passed as the registration flag, so turning search on treats
                // the app as registered, and turning it off clears _canUseOutlook.
                await SetupOutlookSearch(isSearchEnabled);
            }
            return saveSucceed;
        }

        /// <summary>
        /// Sets available modes for the current product type and initializes Outlook Service.
        /// </summary>
        /// <param name="isRegistered">Application registration status. Outlook service is only started during startup unless search setting is updated.</param>
        public async Task SetupOutlookSearch(bool isRegistered)
        {
            // Returns null when no Outlook.Application ProgID is registered. This only checks
            // whether Outlook is installed and starts nothing.
            var oType = Type.GetTypeFromProgID("Outlook.Application");

            // For example: setting on, product allowing search, registered and Outlook found gives
            // _canUseOutlook true and no error. The same case with Outlook missing gives
            // OutlookErrorVisible true instead. With the setting off, both are false and
            // OutlookOptionDisabled is true.
            var searchDisabled = !_applicationSettingsCacheService.OutlookSearchEnabled || 
                                 !_productTypeService.CurrentProductType.AllowOutlookSearch;
            
            var isAvailable = !searchDisabled && isRegistered;
            
            _canUseOutlook = isAvailable && oType != null;
            OutlookErrorVisible = isAvailable && oType == null;
            OutlookOptionDisabled = searchDisabled;
            
            _logService.Warn($"Outlook Info: OutlookFound={oType != null} searchEnabled={!searchDisabled} isRegistered={isRegistered}");
            
            try
            {
                // _canUseOutlook is passed as isStartup, so the load starts, and is awaited,
                // exactly when Outlook may be used.
                await InitOutlookAsync(_canUseOutlook);
            }
            catch (System.Exception ex)
            {
                _logService.Warn(ex);
            }
        }

        /// <summary>
        /// Starts an Outlook instance in the background.
        /// </summary>
        private async Task InitOutlookAsync(bool isStartup)
        {
            try
            {
                // The previous COM objects are released first, so a reload, or a switch to
                // disabled, leaves no old Outlook objects referenced.
                if (_contactFolder != null)
                {
                    Marshal.ReleaseComObject(_contactFolder);
                    _contactFolder = null;
                }

                if (_outlookApp != null)
                {
                    Marshal.ReleaseComObject(_outlookApp);
                    _outlookApp = null;
                }

                // When called from SetupOutlookSearch, both operands are equal, so nothing loads
                // when use is not allowed. The earlier cached list stays in memory, unused,
                // because searches check _canUseOutlook.
                if (_canUseOutlook || isStartup)
                {
                    // Runs on the task factory so that creating Outlook and reading every contact
                    // do not block the caller. The task returns the contacts folder or null.
                    var task = _taskFactory.StartNew(() =>
                    {
                        var sw = Stopwatch.StartNew();
                        _outlookApp = new ApplicationClass();

                        var application = _outlookApp;
                        if (application != null)
                        {
                            var contactDir = application.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);

                            // Missing contact items or an empty default profile name stops the
                            // load, shows the error and leaves the cache as it was. Otherwise
                            // every ContactItem in the folder is wrapped and kept only if it has a
                            // work, mobile or home number, and the result replaces the whole
                            // cache.
                            if (contactDir?.Items == null || string.IsNullOrEmpty(application.DefaultProfileName))
                            {
                                _logService.Error($"Unable to init Outlook. contactDir={contactDir?.Items == null} outlookProfile={application.DefaultProfileName}");
                                OutlookErrorVisible = true;
                                return null;
                            }

                            // Make a list of contacts ready to be searched
                            _searchContactItem = contactDir.Items.OfType<ContactItem>()
                                .Select(c => new SearchableContactItem(c))
                                .Where(i => i.IsHomePhoneNumberAvailable 
                                            || i.IsMobilePhoneNumberAvailable 
                                            || i.IsBusinessPhoneNumberAvailable)
                                .ToList();
                            
                            sw.Stop();
                            
                            _logService.Kpi($"Outlook took {sw.ElapsedMilliseconds}ms to initiate and retrieved ${_searchContactItem.Count} items");                            
                            return contactDir;
                        }

                        return null;
                    });

                    // Without this await, the folder would not be kept, and exceptions from the
                    // task would not reach the catch below.
                    if (isStartup)
                    {
                        _contactFolder = await task;
                    }
                }
            }
            catch (System.Exception exception)
            {
                _logService.Error(exception, "Failed to get access to Outlook.");
            }
        }

        /// <summary>
        /// Written by the background load and read by every search. It stays null until a load
        /// succeeds.
        /// </summary>
        private List<SearchableContactItem> _searchContactItem;

        /// <summary>
        /// Returns a list of contacts (<see cref="ContactInfo"/> created from ContactItems fetched from Outlook.
        /// If phone numbers in the contract are numeric, they will be searched in preparation for call,
        /// otherwise the names will be filtered, and the match calls will follow to search phone numbers.
        /// </summary>
        private IEnumerable<ContactInfo> GetOutlookContacts(string searchText)
        {
            // Checks in order that use is allowed, that search is not snoozed or disabled, and
            // that the cache is loaded and non-empty. Any failing check ends the sequence with no
            // results.
            if (_canUseOutlook)
            {

                if(OutlookOptionDisabled) yield break;
                if (_searchContactItem == null) yield break;
                if (!_searchContactItem.Any()) yield break;
                
                // Case #1: If the user typed in a number, we want to search work, mobile and home phone numbers.
                if (searchText.IsNumeric())
                {
                    // If there is a match to any of the phone numbers, return one new ContactInfo for each type with the match
                    foreach (var c in _searchContactItem)
                    {
                        // Matching is a plain substring test on the stored text, so "0100" matches
                        // "555-0100" but "5550" does not, because of the hyphen. A contact that
                        // matches on several numbers yields one entry per matching type, in the
                        // order Work, Mobile, Home.
                        if (c.IsBusinessPhoneNumberAvailable && c.Underlying.BusinessTelephoneNumber.Contains(searchText))
                        {
                            yield return CreateContactInfo(c, PhoneNumberType.Work);
                        }
                    
                        if (c.IsMobilePhoneNumberAvailable && c.Underlying.MobileTelephoneNumber.Contains(searchText))
                        {
                            yield return CreateContactInfo(c, PhoneNumberType.Mobile);
                        }

                        if (c.IsHomePhoneNumberAvailable && c.Underlying.HomeTelephoneNumber.Contains(searchText))
                        {
                            yield return CreateContactInfo(c, PhoneNumberType.Home);
                        }
                    }
                }
                // Case #2: If the user typed a String (name), we want to search the contact's full name
                // Case #3: If the user typed a mix of a String and a number, we ignore the number and just match the name
                else
                {
                    // The query is lowercased to match the already lowercased FullNameSearchTerm,
                    // which makes the comparison case-insensitive.
                    var searchTermLower = searchText.ToLowerInvariant();
                    
                    var nameMatches = _searchContactItem
                        .Where(i => i.IsNameSearchAvailable);
                    
                    foreach (var c in nameMatches)
                    {
                        // For FirstName "Ann", LastName "Lee" and FullName "Ann Lee", the term is
                        // "ann lee|ann lee". The query "lee" matches, while "lee ann" cannot match
                        // across the bar.
                        if (c.FullNameSearchTerm.Contains(searchTermLower))
                        {
                            if (c.IsBusinessPhoneNumberAvailable)
                            {
                                yield return CreateContactInfo(c, PhoneNumberType.Work);
                            }

                            if (c.IsMobilePhoneNumberAvailable)
                            {
                                yield return CreateContactInfo(c, PhoneNumberType.Mobile);
                            }

                            if (c.IsHomePhoneNumberAvailable)
                            {
                                yield return CreateContactInfo(c, PhoneNumberType.Home);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new object each time, so setting Id or IsOutlook on a result leaves the cached
        /// template unchanged.
        /// </summary>
        private static ContactInfo CreateContactInfo(SearchableContactItem item, PhoneNumberType phoneType)
        {
            var source = item.ContactInfo;
            return new ContactInfo
            {
                FirstName = source.FirstName,
                LastName = source.LastName,
                PreferredPhoneType = phoneType,
                HomePhone = source.HomePhone,
                MobilePhone = source.MobilePhone,
                BusinessPhone = source.BusinessPhone,
                ButtonLabel = source.ButtonLabel,
            };
        }

        public IEnumerable<ContactInfo> SearchOutlookContactsByName(string searchString, 
            IEnumerable<ISearchResult> exclude = null)
        {
            // A null exclude list counts as empty. The list is materialized once, so it is not
            // re-enumerated for every result, and ShouldBeFilteredOut decides each exclusion.
            var filter = (exclude ?? Enumerable.Empty<ISearchResult>()).ToList();
            var shouldFilter = filter.Any();
            foreach (var sr in GetOutlookContacts(searchString))
            {
                if (shouldFilter)
                {
                    if (!sr.ShouldBeFilteredOut(filter)) yield return sr;    
                }
                else
                {
                    yield return sr;
                }
            }
        }

        /// <summary>
        /// Returns a list of outlook contacts filtered by the dalmemex contacts, if the dalmemex contact's name contains the the outlook contact's name, the outlook contact will be removed
        /// from the final result
        /// </summary>
        public IEnumerable<ContactInfo> FilterOutlookByTraderContacts(string searchText, IEnumerable<ISearchResult> cloud9Contacts)
        {
            var existedNames = new HashSet<string>((cloud9Contacts.Select(c => c.ResultHeader)).Distinct());
            var sResult = SearchOutlookContactsByName(searchText).ToList();
            
            // Surviving contacts get Ids counting up from 100000, so three survivors get 100000,
            // 100001 and 100002. Numbering restarts each time the sequence is enumerated.
            var outlookContactIdStartIndex = 100000;
            foreach (var contact in sResult)
            {
                // Any header that occurs as a substring of the contact's Name drops the contact,
                // so a header "Lee" removes every Outlook result whose Name contains "Lee".
                if (!existedNames.Any(p => contact.Name.Contains(p)))
                {
                    contact.Id = outlookContactIdStartIndex++;
                    contact.IsOutlook = true;
                    yield return contact;
                }
            }
        }

        /// <summary>
        /// The fields are nulled after release, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_contactFolder != null)
            {
                Marshal.ReleaseComObject(_contactFolder);
                _contactFolder = null;
            }

            if (_outlookApp != null)
            {
                Marshal.ReleaseComObject(_outlookApp);
                _outlookApp = null;
            }
        }

    }

    /// <summary>
    /// Wraps one Outlook ContactItem and, at construction, reads its names and numbers once into
    /// search fields and a ContactInfo template. Numeric searches still read phone numbers through
    /// Underlying.
    /// </summary>
    public class SearchableContactItem
    {
        public ContactItem Underlying { get; }
        public string FullNameSearchTerm { get; }
        public bool IsBusinessPhoneNumberAvailable { get; }
        public bool IsMobilePhoneNumberAvailable { get; }
        public bool IsHomePhoneNumberAvailable { get; }
        public bool IsNameSearchAvailable { get; }
        public ContactInfo ContactInfo { get; }

        public SearchableContactItem(ContactItem underlying)
        {
            Underlying = underlying;
            // A contact can be searched by name when FirstName, LastName or FullName is non-empty;
            // otherwise FullNameSearchTerm stays null and name search skips it.
            IsNameSearchAvailable = !string.IsNullOrEmpty(underlying.FirstName) || !string.IsNullOrEmpty(underlying.LastName) || !string.IsNullOrEmpty(underlying.FullName);
            
            if (IsNameSearchAvailable)
            {
                // The term is built as first name, space, last name, bar, full name, all
                // lowercase. With only FirstName "Ann" and FullName "Ann", it is "ann |ann". With
                // only FullName "Bob Ray", it is "bob ray" with no bar, since each separator is
                // added only after non-empty text.
                FullNameSearchTerm = string.Empty;
                
                if (!string.IsNullOrEmpty(underlying.FirstName))
                {
                    FullNameSearchTerm += underlying.FirstName.ToLowerInvariant();
                }

                if (!string.IsNullOrEmpty(FullNameSearchTerm))
                {
                    FullNameSearchTerm += " ";
                }
                
                if (!string.IsNullOrEmpty(underlying.LastName))
                {
                    FullNameSearchTerm += underlying.LastName.ToLowerInvariant();
                }

                if (!string.IsNullOrEmpty(FullNameSearchTerm))
                {
                    FullNameSearchTerm += "|";
                }
                
                if (!string.IsNullOrEmpty(underlying.FullName))
                {
                    FullNameSearchTerm += underlying.FullName.ToLowerInvariant();
                }
            }
            
            // Whitespace-only numbers count as absent, and the loader drops contacts whose three
            // numbers are all absent.
            IsBusinessPhoneNumberAvailable = !string.IsNullOrWhiteSpace(underlying.BusinessTelephoneNumber);
            IsMobilePhoneNumberAvailable = !string.IsNullOrWhiteSpace(underlying.MobileTelephoneNumber);
            IsHomePhoneNumberAvailable = !string.IsNullOrWhiteSpace(underlying.HomeTelephoneNumber);
            
            GetFirstAndLastName(underlying, out var firstName, out var lastName);
            ContactInfo = BuildContactInfo(underlying, firstName, lastName);
        }

        private void GetFirstAndLastName(ContactItem contact, out string firstName, out string lastName)
        {
            firstName = contact.FirstName;
            lastName = contact.LastName;
            
            //If the contact does not have the first and last name fields entered, but the full name field instead, split it and assign it
            if (contact.FullName != null && contact.FirstName == null && contact.LastName == null)
            {
                var nameList = contact.FullName.Split(' ').ToList();
                firstName = nameList[0];
                if (nameList.Count>1)
                {
                    lastName = string.Join(" ", nameList.Skip(1));                                
                }
            }
        }

        /// <summary>
        /// PreferredPhoneType All marks this as the template, which CreateContactInfo copies with a
        /// specific type. A null last name becomes empty in the label, so "Mary" alone gives "Mary
        /// " with a trailing space.
        /// </summary>
        private ContactInfo BuildContactInfo(ContactItem contact, string firstName, string lastName)
        {
            return new ContactInfo
            {
                FirstName = firstName, 
                LastName = lastName, 
                PreferredPhoneType = PhoneNumberType.All,
                HomePhone = contact.HomeTelephoneNumber, 
                MobilePhone = contact.MobileTelephoneNumber, 
                BusinessPhone = contact.BusinessTelephoneNumber,
                ButtonLabel = firstName + " " + lastName,
            };
        }
    }
}
