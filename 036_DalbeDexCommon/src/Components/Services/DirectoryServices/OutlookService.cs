/*
 * Uses Outlook COM automation to search the default Contacts folder by phone number or by name.
 * SetupOutlookSearch combines the saved setting, the application type and whether the Outlook
 * ProgID is registered to decide whether search is usable and whether a warning is shown. It then
 * has InitOutlookAsync release any earlier COM objects and cache, on a background task, every
 * contact that has at least one phone number. Searches read only that cached list, so Outlook
 * changes appear after setup runs again. The two commands hide the warning, and SaveAsync persists
 * the option and reruns setup. Dispose releases the COM objects.
 */
using DalbeDex.Common.Models;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using Microsoft.Office.Interop.Outlook;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
    public class OutlookService : BindableBase, IOutlookService, IDisposable
    {
        private readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Set from inside the background task in InitOutlookAsync, and released before being
        /// replaced and in Dispose.
        /// </summary>
        private Application _outlookApp;
        private MAPIFolder _contactFolder;
        private bool _outlookErrorVisible;
        private bool _canUseOutlook;
        private bool _outlookOptionEnabled;
        /// <summary>
        /// A snapshot taken at setup. When initialisation fails, the previous snapshot is kept.
        /// </summary>
        private List<SearchableContactItem> _searchContactItem;

        public OutlookService(ILogService logService,
                              ITaskFactory taskFactory,
                              IApplicationSettingsCacheService applicationSettingsCacheService,
                              IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            SnoozeOutlookSearchCommand = new DelegateCommand(SnoozeOutlookSearch);
            OutlookSearchDisableCommand = new DelegateCommand(OutlookSearchDisable);
        }

        public ICommand SnoozeOutlookSearchCommand { get; set; }
        public ICommand OutlookSearchDisableCommand { get; set; }

        public bool OutlookErrorVisible
        {
            get { return _outlookErrorVisible; }
            set { SetProperty(ref _outlookErrorVisible, value); }
        }

        /// <summary>
        /// While true, GetOutlookContacts yields nothing, even when Outlook is usable.
        /// </summary>
        public bool OutlookOptionDisabled
        {
            get { return _outlookOptionEnabled; }
            set { SetProperty(ref _outlookOptionEnabled, value); }
        }

        /// <summary>
        /// Persists the option as off. SaveAsync(false) then reruns setup, which recomputes both
        /// flags from the saved setting.
        /// </summary>
        private async void OutlookSearchDisable()
        {
            OutlookOptionDisabled = true;
            OutlookErrorVisible = false;

            await SaveAsync(false);

            _logService.Info("Outlook search turned off from warning.");
        }

        /// <summary>
        /// Changes only in-memory state. The next SetupOutlookSearch recomputes
        /// OutlookOptionDisabled from the saved setting, so the snooze lasts until then.
        /// </summary>
        private void SnoozeOutlookSearch()
        {
            OutlookOptionDisabled = true;
            OutlookErrorVisible = false;

            _logService.Info("Outlook search snoozed");
        }

        /// <summary>
        /// The cached setting is changed before saving. Setup reruns only when the save succeeds,
        /// passing isSearchEnabled as isRegistered. For example, SaveAsync(true) with a successful
        /// save leads to SetupOutlookSearch(true).
        /// </summary>
        public async Task<bool> SaveAsync(bool isSearchEnabled)
        {
            _applicationSettingsCacheService.OutlookSearchEnabled = isSearchEnabled;

            _logService.Info($"Outlook search option changed to={isSearchEnabled}");

            var result = await _applicationSettingsCacheService.SaveAsync();

            if (result)
            {
                await SetupOutlookSearch(isSearchEnabled);
            }

            return result;
        }

        /// <summary>
        /// Search counts as disabled when the setting is off or the app is a thin client. With
        /// search enabled, a non-thin-client app and isRegistered true, a missing ProgID gives
        /// _canUseOutlook false and OutlookErrorVisible true, while a found ProgID gives
        /// _canUseOutlook true and no warning.
        /// </summary>
        public async Task SetupOutlookSearch(bool isRegistered)
        {
            var outlookType = Type.GetTypeFromProgID("Outlook.Application");

            var isDisabled = !_applicationSettingsCacheService.OutlookSearchEnabled || _userPreferenceCacheService.ApplicationType == ApplicationType.ThinClient;
            var canAccess = !isDisabled && isRegistered;

            _canUseOutlook = canAccess && outlookType != null;
            OutlookErrorVisible = canAccess && outlookType == null;
            OutlookOptionDisabled = isDisabled;
            _logService.Warn($"Outlook Info: OutlookFound={outlookType != null} searchEnabled={!isDisabled} isRegistered={isRegistered}");
            // Passing _canUseOutlook means contacts load only when search is usable. Otherwise the
            // call only releases earlier COM objects.
            await InitOutlookAsync(_canUseOutlook);
        }

        /// <summary>
        /// The only caller passes _canUseOutlook, so the task starts exactly when isStartup is true
        /// and is always awaited. Exceptions thrown inside it then surface in the catch below.
        /// </summary>
        private async Task InitOutlookAsync(bool isStartup)
        {
            try
            {
                //close outlook last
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

                if (_canUseOutlook || isStartup)
                {
                    var task = _taskFactory.StartNew(() =>
                    {
                        // The Outlook application object is created on the task factory's thread,
                        // not the caller's.
                        _outlookApp = new ApplicationClass();

                        var outlook = _outlookApp;

                        if (outlook != null)
                        {
                            var contactDir = outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
                            // A missing Items collection or an empty default profile name counts
                            // as an unusable setup. The warning is shown and the cached contact
                            // list is left as it was.
                            if (contactDir?.Items == null || string.IsNullOrEmpty(outlook.DefaultProfileName))
                            {
                                _logService.Error($"Unable to init Outlook. contactDir={contactDir?.Items == null} outlookProfile={outlook.DefaultProfileName}");
                                OutlookErrorVisible = true;

                                return null;
                            }

                            // Contacts with no home, mobile or business number are dropped here,
                            // so searches never need to skip them.
                            _searchContactItem =
                                contactDir.Items
                                          .OfType<ContactItem>()
                                          .Select(c => new SearchableContactItem(c))
                                          .Where(i => i.IsHomePhoneNumberAvailable || i.IsMobilePhoneNumberAvailable || i.IsBusinessPhoneNumberAvailable)
                                          .ToList();

                            return contactDir;
                        }

                        return null;
                    });

                    if (isStartup)
                    {
                        _contactFolder = await task;
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to get access to Outlook.");
            }
        }

        /// <summary>
        /// An iterator, so nothing runs until enumeration. It yields nothing when Outlook is
        /// unusable, the option is disabled, or no snapshot has been loaded.
        /// </summary>
        private IEnumerable<ContactInfo> GetOutlookContacts(string searchText)
        {
            if (_canUseOutlook)
            {
                if (OutlookOptionDisabled)
                {
                    yield break;
                }

                if (_searchContactItem != null)
                {
                    if (!_searchContactItem.Any())
                    {
                        yield break;
                    }

                    // One Outlook contact is yielded once per matching number, each time as a new
                    // ContactInfo with that number's type.
                    if (searchText.IsNumeric())
                    {
                        foreach (var searchableContactItem in _searchContactItem)
                        {
                            if (searchableContactItem.IsBusinessPhoneNumberAvailable &&
                                searchableContactItem.Underlying.BusinessTelephoneNumber.Contains(searchText))
                            {
                                yield return CreateContactInfo(searchableContactItem, PhoneNumberType.Business);
                            }
                            if (searchableContactItem.IsMobilePhoneNumberAvailable &&
                                searchableContactItem.Underlying.MobileTelephoneNumber.Contains(searchText))
                            {
                                yield return CreateContactInfo(searchableContactItem, PhoneNumberType.Mobile);
                            }
                            if (searchableContactItem.IsHomePhoneNumberAvailable &&
                                searchableContactItem.Underlying.HomeTelephoneNumber.Contains(searchText))
                            {
                                yield return CreateContactInfo(searchableContactItem, PhoneNumberType.Home);
                            }
                        }
                    }
                    else
                    {
                        // A name match yields one result per available number, in business,
                        // mobile, home order. A matching contact with business and mobile numbers
                        // therefore gives two entries.
                        string searchTermLower = searchText.ToLowerInvariant();
                        foreach (var searchableContactItem in _searchContactItem.Where(i => i.IsNameSearchAvailable))
                        {
                            if (searchableContactItem.FullNameSearchTerm.Contains(searchTermLower))
                            {
                                if (searchableContactItem.IsBusinessPhoneNumberAvailable)
                                {
                                    yield return CreateContactInfo(searchableContactItem, PhoneNumberType.Business);
                                }
                                if (searchableContactItem.IsMobilePhoneNumberAvailable)
                                {
                                    yield return CreateContactInfo(searchableContactItem, PhoneNumberType.Mobile);
                                }
                                if (searchableContactItem.IsHomePhoneNumberAvailable)
                                {
                                    yield return CreateContactInfo(searchableContactItem, PhoneNumberType.Home);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Cloning lets each result carry its own PreferredPhoneType without changing the cached
        /// ContactInfo inside the item.
        /// </summary>
        private static ContactInfo CreateContactInfo(SearchableContactItem item, PhoneNumberType phoneType)
        {
            var contactInfo = (ContactInfo)item.ContactInfo.Clone();
            contactInfo.PreferredPhoneType = phoneType;
            return contactInfo;
        }

        /// <summary>
        /// The exclude list is read once into a List, so the caller's sequence is enumerated only
        /// once, however many results follow.
        /// </summary>
        public IEnumerable<ContactInfo> SearchOutlookContactsByName(string searchString, IEnumerable<ISearchResult> exclude = null)
        {
            var filter = (exclude ?? Enumerable.Empty<ISearchResult>()).ToList();
            var shouldFilter = filter.Any();
            foreach (var outlookContact in GetOutlookContacts(searchString))
            {
                if (shouldFilter)
                {
                    if (!outlookContact.ShouldBeFilteredOut(filter))
                    {
                        yield return outlookContact;
                    }
                }
                else
                {
                    yield return outlookContact;
                }
            }
        }

        /// <summary>
        /// Drops Outlook results whose Name contains any existing ResultHeader. Survivors get Ids
        /// counting up from 100000 and are marked IsOutlook; with three survivors they get 100000,
        /// 100001 and 100002. All of this runs lazily, and each enumeration starts the numbering
        /// again.
        /// </summary>
        public IEnumerable<ContactInfo> FilterOutlookByTraderContacts(string searchText, IEnumerable<ISearchResult> cloud9Contacts)
        {
            HashSet<string> existedNames = new HashSet<string>(cloud9Contacts.Select(c => c.ResultHeader).Distinct());

            // Results are fresh clones, so setting Id and IsOutlook does not touch the cached
            // contacts.
            var contacts = SearchOutlookContactsByName(searchText).ToList();
            int outlookContactIdStartIndex = 100000;
            foreach (var sr in contacts)
            {
                if (!existedNames.Any(p => sr.Name.Contains(p)))
                {
                    sr.Id = outlookContactIdStartIndex++;
                    sr.IsOutlook = true;
                    yield return sr;
                }
            }
        }
        
        /// <summary>
        /// The fields are set to null after release, so a second call does nothing further.
        /// </summary>
        public void Dispose()
        {
            //close outlook last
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
}
