/*
 * Keeps the contact list behind the contacts and speed-dial screens, including sharing targets,
 * filtering, searching and speed-dial placement. LoadAsync builds a full list of wrapped contacts,
 * sorted by name, and each speed-dial page is looked up by contact key. Filter and Search derive
 * the bound ContactsObservable from that list. Add, edit, share and delete first call the
 * repository and then patch the local list through AddOrUpdateContactEntry or RemoveContactEntry.
 * Those two methods also push the full list to the button board. SearchText changes are throttled
 * and replayed on the constructing thread's synchronization context, while a SelectedFilter change
 * refilters at once.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts.Contacts;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using C9ButtonBoard.Contracts.Services;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuabeVia.Components.RequestInvitation;

public class CommunityContactService : BindableBase, ICommunityContactService
{
    private readonly ILogService _logService;
    private readonly IContactsRepository _contactsRepository;
    private readonly ISearchHelper _searchHelper;
    private readonly IPaginationService _paginationService;
    private readonly INotificationService _notificationService;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IRestCallService _restCallService;
    private readonly IEventAggregator _eventAggregator;
    private readonly IButtonPositionViewModel _buttonPositionViewModel;
    private readonly ITaskFactory _taskFactory;
    private ContactFilterMode _selectedFilter;
    /// <summary>
    /// The full, name-sorted contact list that ContactsObservable is filtered from; null before
    /// LoadAsync and after Unload, which makes Search and Filter return without doing anything.
    /// </summary>
    private List<ContactInfoWrapper> _underlyingContacts;
    /// <summary>
    /// Raised with the full unfiltered contact list after each local add, update or remove; the
    /// constructor wires it to refresh the button board.
    /// </summary>
    private event Action<List<IContactInfo>> ContactListChanged;
    /// <summary>
    /// Normalized search string last applied, used by Search to decide whether it can narrow the
    /// visible list instead of refiltering everything.
    /// </summary>
    private string _previousSearchText = string.Empty;
    private string _searchText = string.Empty;
    /// <summary>
    /// Receives one signal per SearchText change; the bool carries nothing, since Search reads
    /// SearchText itself.
    /// </summary>
    private readonly Subject<bool> _contactsSearchSubject = new();
    private List<VisibleUser> VisibleUsers { get; } = new();
    private List<VisibleGroup> VisibleGroups { get; } = new();

    public CommunityContactService(
        ILogService logService,
        ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
        IContactsRepository contactsRepository,
        ISearchHelper searchHelper,
        IPaginationService paginationService,
        INotificationService notificationService,
        IButtonPositionViewModel buttonPositionViewModel,
        IEventAggregator eventAggregator,
        IUserInfoCacheService userInfoCacheService,
        IRestCallService restCallService,
        IButtonBoardService buttonBoardService,
        ITaskFactory taskFactory)
    {
        _logService = logService;
        _contactsRepository = contactsRepository;
        _searchHelper = searchHelper;
        _paginationService = paginationService;
        _notificationService = notificationService;
        _buttonPositionViewModel = buttonPositionViewModel;
        _eventAggregator = eventAggregator;
        _userInfoCacheService = userInfoCacheService;
        _restCallService = restCallService;
        _taskFactory = taskFactory;
        SpeedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
        // Subscribed here, so ContactListChanged always has a handler when it is invoked directly
        // later.
        ContactListChanged += items => buttonBoardService.RefreshPbx(items, null);
        buttonPositionViewModel.Init(this);
        AddOutlookAsCloud9ContactCommand = new DelegateCommand<ContactInfoWrapper>(async contact => await AddToCloud9ContactAsync(contact));
        SubscribeCommand = new DelegateCommand<ContactInfoWrapper>(async c => await ProvisionSpeedDial(c));
        DeleteContactCommand = new DelegateCommand<ContactInfoWrapper>(async c => await DeleteContact(c));
        // Filter modes: "All" has a null share target and matches every contact, followed by one
        // mode per contact filter value.
        Filters = new List<ContactFilterMode>
            {
                new("All", null)
            }
            .Concat(ContactShareTargetExtensions.ContactsFilters.Select(mode => new ContactFilterMode(mode.ToStringExt(), mode)))
            .ToList();
        _selectedFilter = Filters.First();
        // Throttle emits only after 200 ms without a new SearchText change, so typing "john"
        // quickly runs one search instead of four.
        var throttledContactSearches = _contactsSearchSubject.Throttle(TimeSpan.FromMilliseconds(200));

        // Throttle fires on a timer thread, so results are marshalled back to the context captured
        // here, normally the UI thread, before ContactsObservable is replaced; without a context
        // the search runs where the throttle fires.
        var synchronizationContext = SynchronizationContext.Current;
        IScheduler scheduler;
        if (synchronizationContext is null)
        {
            scheduler = CurrentThreadScheduler.Instance;
        }
        else
        {
            scheduler = new SynchronizationContextScheduler(synchronizationContext);
        }

        throttledContactSearches
            .ObserveOn(scheduler)
            .Subscribe(_ => Search());
    }

    /// <summary>
    /// Resets the list, search and filter state to their defaults and raises change notifications
    /// so bound controls clear too; LoadAsync must run again before searching works.
    /// </summary>
    public void Unload()
    {
        _underlyingContacts = null;
        ContactsObservable.Clear();
        VisibleUsers.Clear();
        VisibleGroups.Clear();
        _searchText = string.Empty;
        _selectedFilter = Filters.First();
        RaisePropertyChanged(nameof(SearchText));
        RaisePropertyChanged(nameof(SelectedFilter));
    }

    /// <summary>
    /// Runs for throttled SearchText changes. When the new normalized text extends the previous one
    /// (for example "jo" then "joh"), only contacts already shown can still match, so it narrows
    /// ContactsObservable directly. Any other change, such as deleting characters, rebuilds from
    /// the full list through Filter.
    /// </summary>
    private void Search()
    {
        if (_underlyingContacts is null || SpeedDialExtensionManagerFactory.ExtensionMode == ExtensionMode.None)
        {
            return;
        }

        var searchString = _searchHelper.ApplyFilterRules(SearchText);
        if (searchString.StartsWith(_previousSearchText))
        {
            var searchedContacts = SearchContacts(ContactsObservable, searchString);
            ContactsObservable = new ObservableCollection<ContactInfoWrapper>(searchedContacts);
            _previousSearchText = searchString;
            return;
        }

        Filter();
        _previousSearchText = searchString;
    }
    
    /// <summary>
    /// Rebuilds ContactsObservable from the full list by applying the selected share-target filter,
    /// then the search text, then sorting by full name.
    /// </summary>
    private void Filter()
    {
        if (_underlyingContacts is null || SpeedDialExtensionManagerFactory.ExtensionMode == ExtensionMode.None)
        {
            return;
        }
        
        var searchString = _searchHelper.ApplyFilterRules(SearchText);
        
        // Owned also matches OwnedByOutlook, and Shared matches both SharedToUser and
        // SharedToGroup. Every other mode needs an exact share-target match.
        var contactsFilter = SelectedFilter.ShareTarget is {} shareTarget
            ? _underlyingContacts.Where(x => shareTarget switch
            {
                ContactShareTarget.Owned => x.ShareTarget is ContactShareTarget.Owned or ContactShareTarget.OwnedByOutlook,
                ContactShareTarget.Shared => x.ShareTarget is ContactShareTarget.SharedToUser or ContactShareTarget.SharedToGroup,
                _ => SelectedFilter.ShareTarget!.Value == x.ShareTarget
            })
            : _underlyingContacts;
            
        var searchedContacts = SearchContacts(contactsFilter, searchString);
        ContactsObservable = new ObservableCollection<ContactInfoWrapper>(searchedContacts.OrderBy(x => x.Contact.FullName));
    }

    public ICommand AddOutlookAsCloud9ContactCommand { get; }

    public ICommand SubscribeCommand { get; }
    public ICommand DeleteContactCommand { get; }
    /// <summary>
    /// Recomputed on every enumeration: all visible groups plus every visible user except the
    /// logged-in one, merged and sorted by name.
    /// </summary>
    public IEnumerable<IShareContactTarget> ShareContactTargetsAvailable => 
        VisibleGroups
            .Select(group => group.AsSharedContactGroup())
            .Concat<IShareContactTarget>(VisibleUsers.Where(user => user.Id != _userInfoCacheService.Value.LoginInfo.UserId).Select(user => user.AsSharedContactUser()))
            .OrderBy(target => target.Name);

    public ObservableCollection<ContactInfoWrapper> ContactsObservable
    {
        get => _contactsObservable;
        set => SetProperty(ref _contactsObservable, value);
    }
  
    private ObservableCollection<ContactInfoWrapper> _contactsObservable = new();

    public ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }

    /// <summary>
    /// Does nothing when no extension mode is active. Visible users and groups are loaded first,
    /// one after the other, and then the repository contacts are wrapped through the task factory.
    /// </summary>
    public async Task LoadAsync()
    {
        if (SpeedDialExtensionManagerFactory.ExtensionMode == ExtensionMode.None)
        {
            return;
        }
        
        await LoadVisibleUsers();
        await LoadVisibleGroups();

        await _taskFactory.StartNew(() =>
        {
            var contacts = new List<ContactInfoWrapper>();
            foreach (var contact in _contactsRepository.Contacts.OfType<ContactInfo>())
            {
                // Each wrapper records the speed-dial page found for the contact's key and whether
                // the current user owns the contact.
                var speedDial = _paginationService.GetPage(contact.Key);
                var underlyingContact = new ContactInfoWrapper(contact, speedDial, contact.IsOwned(_userInfoCacheService));
                contacts.Add(underlyingContact);
            }
            _underlyingContacts =  contacts.OrderBy(x => x.Contact.FullName).ToList();
        });
        
        // Falls back to an empty collection if the wrapped list was never assigned.
        ContactsObservable = new ObservableCollection<ContactInfoWrapper>(_underlyingContacts ?? new List<ContactInfoWrapper>());
    }

    /// <summary>
    /// Any failure only logs a warning. VisibleGroups is cleared only after a successful response,
    /// so a failed reload keeps the previous groups.
    /// </summary>
    private async Task LoadVisibleGroups()
    {
        try
        {
            var groupsResponse = await _restCallService.GetUserGroups();
            if (groupsResponse is null || !groupsResponse.IsSuccessStatusCode)
            {
                _logService.Warn("User groups cannot be retrieved, it will not be possible to share contacts with groups");
                return;
            }
            
            VisibleGroups.Clear();
            VisibleGroups.AddRange(groupsResponse.Data.Select(Group.AsVisibleGroup));
        }
        catch (Exception ex)
        {
            _logService.Warn(ex);
        }
    }

    /// <summary>
    /// Same pattern as LoadVisibleGroups: a null result or an exception logs a warning and keeps
    /// the previous users.
    /// </summary>
    private async Task LoadVisibleUsers()
    {
        try
        {
            var visibleUsers = await _restCallService.GetAllVisibleUsers();
            if (visibleUsers is null)
            {
                _logService.Warn("Visible users cannot be retrieved, it will not be possible to share contacts with other users");
                return;
            }
            
            VisibleUsers.Clear();
            VisibleUsers.AddRange(visibleUsers.Select(VisibleUserDto.AsVisibleUser));
        }
        catch (Exception ex)
        {
            _logService.Warn(ex);
        }
    }

    /// <summary>
    /// An empty or whitespace search returns the input unchanged. Otherwise a contact matches when
    /// its name contains the text, ignoring case. A search made only of digits can also match the
    /// preferred number: "555" matches a name or a number containing 555, while "jo" is checked
    /// against names only.
    /// </summary>
    private static IEnumerable<ContactInfoWrapper> SearchContacts(IEnumerable<ContactInfoWrapper> contacts, string searchString)
    {
        if (string.IsNullOrWhiteSpace(searchString))
        {
            return contacts;
        }

        var isSearchDigits = searchString.All(char.IsDigit);
        return contacts.Where(ct =>
            ct.Contact.FullName?.IndexOf(searchString, StringComparison.InvariantCultureIgnoreCase) >= 0 ||
            (isSearchDigits && ct.Contact.PreferredNumber.Contains(searchString)));
    }

    /// <summary>
    /// Acts as a toggle. A contact that already has a page loses its speed dial. Otherwise the
    /// position picker is prepared for the contact and a child window is requested to choose where
    /// the button goes.
    /// </summary>
    private async Task ProvisionSpeedDial(ContactInfoWrapper contactWrapper)
    {
        if (contactWrapper.SelectedPage is not null)
        {
            await _paginationService.RemoveSpeedDial(contactWrapper.Contact.Key);
            contactWrapper.SelectedPage = null;
            return;
        }

        _buttonPositionViewModel.Setup(contactWrapper);
        _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ButtonPositionView));
    }

    /// <summary>
    /// After removal the full list, not a filtered view, becomes ContactsObservable, and the button
    /// board gets the remaining contacts.
    /// </summary>
    private void RemoveContactEntry(ContactInfoWrapper contact)
    {
        _underlyingContacts.Remove(contact);
        _underlyingContacts = _underlyingContacts.OrderBy(x => x.Contact.FullName).ToList();
        ContactsObservable = new(_underlyingContacts);
        ContactListChanged(_underlyingContacts.Select(x => x.ContactInfo).ToList());
    }
    /// <summary>
    /// Contacts are matched by Id. A match is replaced by a fresh wrapper carrying the given
    /// contact, page and ownership, and a new contact is appended. The list is then re-sorted, the
    /// current filter and search are re-applied, and the button board is refreshed.
    /// </summary>
    private void AddOrUpdateContactEntry(ContactInfoWrapper contact)
    {
        var index = _underlyingContacts.FindIndex(x => x.Contact.Id == contact.Contact.Id);
        if (index >= 0)
        {
            var newContact = new ContactInfoWrapper(contact.Contact, contact.SelectedPage, contact.IsOwned);
            _underlyingContacts[index] = newContact;
        }
        else
        {
            _underlyingContacts.Add(contact);
        }
        _underlyingContacts = _underlyingContacts.OrderBy(x => x.Contact.FullName).ToList();
        Filter();
        ContactListChanged(_underlyingContacts.Select(x => x.ContactInfo).ToList());
    }

    /// <summary>
    /// Passing a page also creates a speed dial. In that case an empty button label falls back to
    /// the full name, and a missing outbound extension takes the default registered extension's
    /// number before the contact is saved.
    /// </summary>
    public async Task<bool> AddContact(ContactInfo contact, bool useDefaultPreferredContact = true,
        IConnectionPage? selectedPage = null)
    {
        if (useDefaultPreferredContact)
        {
            contact.SetPreferredPhoneType();
        }

        var createSpeedDial = selectedPage is not null;
        if (createSpeedDial)
        {
            contact.ButtonLabel = string.IsNullOrWhiteSpace(contact.ButtonLabel) ? contact.FullName : contact.ButtonLabel;
            if (contact.DefaultOutboundExtension is null)
            {
                contact.DefaultOutboundExtension = SpeedDialExtensionManagerFactory.GetDefaultRegisteredExtension()?.ExtensionNumber;
            }
        }

        var contactId = await _contactsRepository.AddContact(contact);
        // A negative id from the repository means the save failed, so nothing local changes.
        if (contactId < 0)
        {
            _notificationService.Publish("Contact creation failed.", NotificationLevel.Error);
            return false;
        }

        // The saved contact gets its new id and is marked favorite before being wrapped with the
        // requested page.
        contact.Id = contactId;
        contact.IsFavorite = true;
        _notificationService.Publish("Contact created successfully!", NotificationLevel.Success);
        
        var contactWrapper = new ContactInfoWrapper(contact, selectedPage?.Page, contact.IsOwned(_userInfoCacheService));
        if (createSpeedDial)
        {
            await AddSpeedDial(contactWrapper, selectedPage.Page);
        }

        AddOrUpdateContactEntry(contactWrapper);
        return true;
    }

    /// <summary>
    /// Pushes edited contact details into the speed-dial view model with the same contact Id;
    /// returns false when the contact has no speed dial.
    /// </summary>
    private bool TryRefreshSpeedDial(ContactInfoWrapper contact)
    {
        var viewModel = SpeedDialExtensionManagerFactory.SpeedDials.FirstOrDefault(x => x.Contact.Id == contact.Contact.Id);
        if (viewModel is null)
        {
            return false;
        }

        viewModel.ApplySettings(contact.Contact);
        return true;
    }

    /// <summary>
    /// Creates the speed dial for the contact's id, places it on the given page, and reads the
    /// resulting page back by key. It then copies the speed dial's selected extension into the
    /// contact's default outbound extension, reading the PBX or cloud-dial-tone property; any other
    /// speed-dial type throws ArgumentOutOfRangeException.
    /// </summary>
    private async Task AddSpeedDial(ContactInfoWrapper contact, IPage? selectedPage = null)
    {
        var speedDial = SpeedDialExtensionManagerFactory.AddSpeedDial(contact.Contact.Id);
        await _paginationService.AddItem(speedDial, selectedPage);
        speedDial.ApplySettings(contact.Contact);
        contact.SelectedPage = _paginationService.GetPage(contact.Contact.Key);
        contact.Contact.DefaultOutboundExtension = speedDial switch
        {
            IPbxSpeedDialViewModel pbxSpeedDial => pbxSpeedDial.SelectedExtension.Number,
            ICdtSpeedDialViewModel cdtSpeedDial => cdtSpeedDial.SelectedExtension.ExtensionNumber,
            _ => throw new ArgumentOutOfRangeException(nameof(speedDial), speedDial.GetType(), null)
        };
    }

    /// <summary>
    /// Only contacts the current user owns can be edited; any other contact is refused before the
    /// repository is called.
    /// </summary>
    public async Task<bool> EditContact(ContactInfo contact, bool useDefaultPreferredContact = true)
    {
        if (!contact.IsOwned(_userInfoCacheService))
        {
            _notificationService.Publish("Contact edit failed.", NotificationLevel.Error);
            _logService.Warn($"Tried to edit contact {contact.FullName} that is not owned by the user");
            return false;
        }
        
        if (useDefaultPreferredContact)
        {
            contact.SetPreferredPhoneType();
        }
        
        var response = await _contactsRepository.EditContact(contact);
        if (!response)
        {
            _notificationService.Publish("Contact edit failed.", NotificationLevel.Error);
            return false;
        }
        
        _notificationService.Publish("Contact edited successfully!", NotificationLevel.Success);
        
        // The wrapper is rebuilt with the contact's current page so any existing speed dial keeps
        // its placement, and its settings are refreshed from the edited contact.
        var speedDial = _paginationService.GetPage(contact.Key);
        var contactWrapper = new ContactInfoWrapper(contact, speedDial, contact.IsOwned(_userInfoCacheService));
        TryRefreshSpeedDial(contactWrapper);
        AddOrUpdateContactEntry(contactWrapper);
        return true;
    }

    /// <summary>
    /// Targets are split by type into user and group id lists; a target of any other type is not
    /// sent. Only after the repository succeeds are the new targets appended to the contact's local
    /// share lists, sorted by name, and the list entry refreshed.
    /// </summary>
    public async Task<bool> ShareContact(ContactInfoWrapper contact, IList<IShareContactTarget> targets)
    {
        var userTargets = targets.OfType<SharedContactUser>().ToList();
        var groupTargets = targets.OfType<SharedContactGroup>().ToList();
        var sharingSucceed = await _contactsRepository.ShareContact(contact.Contact, userTargets.Select(u => u.Id).ToList(), groupTargets.Select(g => g.Id).ToList());
        if (!sharingSucceed)
        {
            _notificationService.Publish("Contact sharing failed.", NotificationLevel.Error);
            return false;
        }

        contact.Contact.SharedToUsers = contact.Contact.SharedToUsers.Concat(userTargets).OrderBy(x => x.Name).ToList();
        contact.Contact.SharedToGroups = contact.Contact.SharedToGroups.Concat(groupTargets).OrderBy(x => x.Name).ToList();
        _notificationService.Publish("Contact shared successfully!", NotificationLevel.Success);
        
        AddOrUpdateContactEntry(contact);
        return true;
    }

    /// <summary>
    /// A contact flagged IsOutlook is first saved as a regular contact and swapped into the
    /// wrapper; if that save fails, no speed dial is added.
    /// </summary>
    public async Task AddContactToPage(IConnectionPage selectedPage, ContactInfoWrapper contactWrapper)
    {
        var contact = contactWrapper.Contact;
        if (contact.IsOutlook)
        {
            contact = await AddToCloud9ContactAsync(contactWrapper);
            if (contact is null)
            {
                return;
            }

            contactWrapper.Contact = contact;

            _logService.Kpi(
                $"Adding outlook contact to page, the contact included Business: {string.IsNullOrEmpty(contact.BusinessPhone)}, Home: {string.IsNullOrEmpty(contact.HomePhone)}, Mobile: {string.IsNullOrEmpty(contact.MobilePhone)}");
        }

        await AddSpeedDial(contactWrapper, selectedPage.Page);
    }

    public IList<ContactFilterMode> Filters { get; }
    
    public ContactFilterMode SelectedFilter
    {
        get => _selectedFilter;
        set
        {
            // SetProperty returns true only for a different value, so choosing the same filter
            // again does not refilter; unlike search, filtering runs immediately.
            if(SetProperty(ref _selectedFilter, value))
                Filter();
        }
    }
    
    public string SearchText
    {
        get => _searchText;
        set
        {
            // The search itself runs later, after the throttle in the constructor.
            if (SetProperty(ref _searchText, value))
                _contactsSearchSubject.OnNext(false);
        }
    }

    /// <summary>
    /// Contacts the user doesn't own are refused with only a warning log. After a successful
    /// delete, the speed dial keyed to the contact is removed before the list entry.
    /// </summary>
    private async Task DeleteContact(ContactInfoWrapper contact)
    {
        if (!contact.IsOwned)
        {
            _logService.Warn($"Tried to delete contact {contact.Contact.FullName} that is not owned by the user");
            return;
        }
        
        var contactDeleted = await _contactsRepository.DeleteContact(contact.Contact);
        if (!contactDeleted)
        {
            _notificationService.Publish("Contact deletion failed.", NotificationLevel.Error);
            return;
        }
        _notificationService.Publish("Contact deleted successfully!", NotificationLevel.Success);
        await _paginationService.RemoveSpeedDial(contact.Contact.Key);
        RemoveContactEntry(contact);
    }

    /// <summary>
    /// Saves the wrapped contact through AddContact, which already inserts it into the local list,
    /// and then reloads everything through LoadAsync. Any exception shows a notification, is logged
    /// as an error and returns null, and so does a failed save.
    /// </summary>
    private async Task<ContactInfo> AddToCloud9ContactAsync(ContactInfoWrapper contactWrapper)
    {
        try
        {
            var existingContact = contactWrapper.Contact;
            if (!await AddContact(existingContact))
            {
                return null;
            }

            // AddContact marks a successful save as favorite, so the IsOutlook flag is cleared
            // here after it succeeds.
            if (existingContact.IsFavorite)
            {
                existingContact.IsOutlook = false;
            }

            if (existingContact.IsOutlook)
            {
                _logService.Info(
                    $"Creating DORBEDEX contact {existingContact.FullName} from Outlook contact.");
            }

            await LoadAsync();

            _logService.Kpi(
                $"Adding outlook contact to DORBEDEX contact, the contact included Business: {string.IsNullOrEmpty(existingContact.BusinessPhone)}, Home: {string.IsNullOrEmpty(existingContact.HomePhone)}, Mobile: {string.IsNullOrEmpty(existingContact.MobilePhone)}");

            return existingContact;
        }
        catch (Exception e)
        {
            _notificationService.Publish("Contact was not saved. Please try again", NotificationLevel.Error);
            _logService.Error(e, $"Unable to create contact from outlook contact");
            return null;
        }
    }
}
