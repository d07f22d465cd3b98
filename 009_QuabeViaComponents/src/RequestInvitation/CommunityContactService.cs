/*
 * Supplies the community contact list and the actions on each contact: saving an Outlook contact,
 * assigning or removing a speed dial, and deleting. Search returns a fresh list. LoadAsync fills
 * the bindable Contacts and sets grouping and sorting on its default view. Both merge repository
 * and Outlook matches once the filtered text is long enough. Assigning goes through the shared
 * button-position view model: the constructor registers this service with it, ProvisionSpeedDial
 * sets it up and opens the dialog by event, and the dialog calls AddContactToPage back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Events;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using QuabeVia.Components.Community;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using C9Logging.Contracts;

namespace QuabeVia.Components.RequestInvitation
{
    public class CommunityContactService : BindableBase, ICommunityContactService
    {
        private readonly ILogService _logService;
        private readonly IContactsRepository _contactsRepository;
        private readonly ISearchHelper _searchHelper;
        private readonly IPaginationService _paginationService;
        private readonly IOutlookService _outlookService;
        private readonly IDialogService _dialogService;
        private readonly INotificationService _notificationService;
        private readonly IButtonPositionViewModel _buttonPositionViewModel;
        private readonly IEventAggregator _eventAggregator;

        private ObservableCollection<ContactInfoWrapper> _contacts;
        private ICollectionView _contactsView;
        /// <summary>
        /// Holds the last text passed to LoadAsync, and it stays null until the first load. Add and
        /// delete reuse it so the list reloads with the same filter.
        /// </summary>
        private string _searchText;

        public CommunityContactService(
            ILogService logService,
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
            IContactsRepository contactsRepository,
            ISearchHelper searchHelper,
            IPaginationService paginationService,
            IOutlookService outlookService,
            IDialogService dialogService,
            INotificationService notificationService,
            IButtonPositionViewModel buttonPositionViewModel,
            IEventAggregator eventAggregator
        )
        {
            _logService = logService;
            _contactsRepository = contactsRepository;
            _searchHelper = searchHelper;
            _paginationService = paginationService;
            _outlookService = outlookService;
            _dialogService = dialogService;
            _notificationService = notificationService;
            _buttonPositionViewModel = buttonPositionViewModel;
            _eventAggregator = eventAggregator;

            // Registers this service with the dialog view model, so that a submit in Contact mode
            // reaches AddContactToPage.
            buttonPositionViewModel.Init(this);

            SpeedDialExtensionManagerFactory = speedDialExtensionManagerFactory;

            AddOutlookAsCloud9ContactCommand = new DelegateCommand<ContactInfoWrapper>(async (contact) =>
            {
                await AddToCloud9ContactAsync(contact);
            });

            // A single command toggles the speed dial. It removes the speed dial when the contact
            // already has a page, and otherwise it opens the dialog.
            SubscribeCommand = new DelegateCommand<ContactInfoWrapper>(async (c) => await ProvisionSpeedDial(c));

            DeleteContactCommand = new DelegateCommand<ContactInfoWrapper>(async (c) => await DeleteContact(c));
        }

        public ICommand AddOutlookAsCloud9ContactCommand { get; }

        public ICommand SubscribeCommand { get; }
        public ICommand DeleteContactCommand { get; }

        public ObservableCollection<ContactInfoWrapper> Contacts
        {
            get { return _contacts; }
            set { SetProperty(ref _contacts, value); }
        }

        public ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }

        public IEnumerable<ContactInfoWrapper> Search(string searchText)
        {
            // In Mimic mode no contacts are offered at all.
            if (SpeedDialExtensionManagerFactory.ExtensionMode == EmulationMode.Mimic)
            {
                return Enumerable.Empty<ContactInfoWrapper>();
            }

            // Filter rules run first, and the length check below applies to the filtered text
            // rather than the raw input.
            var altSearch = _searchHelper.ApplyFilterRules(searchText);

            var contactInfoWrappers = new List<ContactInfoWrapper>();

            IEnumerable<ContactInfo> contacts;

            // Short text lists the whole repository instead of searching. For example, if the
            // minimum were 3, a filtered "ab" would show every stored contact.
            if (altSearch.Length < _searchHelper.MinimumCharactersForSearch)
            {
                contacts = _contactsRepository.Contacts;
            }
            else
            {
                var cloud9Contacts = _contactsRepository.SearchC9ContactsByName(altSearch).ToList();
                // The Outlook matches are filtered against the repository matches. Distinct with
                // ContactInfoEqualityComparer then drops duplicates in the combined list, keeping
                // the first occurrence, which is the repository entry.
                var outlookContacts =
                    _outlookService.FilterOutlookByTraderContacts(altSearch, cloud9Contacts).ToList();
                cloud9Contacts.AddRange(outlookContacts);

                contacts = cloud9Contacts.Distinct(
                    new ContactInfoEqualityComparer());

            }
            foreach (var contact in contacts)
            {
                // Each wrapper receives the page that the pagination service reports for the
                // contact's key, so every row can show its current speed dial position.
                var page = _paginationService.GetPage(contact.Key);
                var cInfoWrapper = new ContactInfoWrapper(contact, page);
                contactInfoWrappers.Add(cInfoWrapper);
            }

            // Returns a new collection and leaves Contacts and its view untouched.
            return new ObservableCollection<ContactInfoWrapper>(contactInfoWrappers);
        }

        public async Task LoadAsync(string searchText)
        {
            if (SpeedDialExtensionManagerFactory.ExtensionMode == EmulationMode.Mimic)
            {
                return;
            }

            // Stored only outside Mimic mode, before the search runs, so the reloads that follow
            // an add or a delete reuse it.
            _searchText = searchText;
            var altSearch = _searchHelper.ApplyFilterRules(searchText);


            var contactInfoWrappers = new List<ContactInfoWrapper>();

            IEnumerable<ContactInfo> contacts;
            if (altSearch.Length < _searchHelper.MinimumCharactersForSearch)
            {
                contacts = _contactsRepository.Contacts;
            }
            else
            {
                var cloud9Contacts = _contactsRepository.SearchC9ContactsByName(altSearch).ToList();
                var outlookContacts =
                    _outlookService.FilterOutlookByTraderContacts(altSearch, cloud9Contacts).ToList();
                cloud9Contacts.AddRange(outlookContacts);

                contacts = cloud9Contacts.Distinct(
                    new ContactInfoEqualityComparer());

            }

            foreach (var contact in contacts)
            {
                var page = _paginationService.GetPage(contact.Key);
                var cInfoWrapper = new ContactInfoWrapper(contact, page);
                contactInfoWrappers.Add(cInfoWrapper);
            }

            Contacts = new ObservableCollection<ContactInfoWrapper>(contactInfoWrappers);

            // Contacts is a new collection on each load, so its default view is new as well. The
            // descriptions below therefore start from empty instead of piling up on an earlier
            // view.
            _contactsView = CollectionViewSource.GetDefaultView(Contacts);

            var outlookPropertyName = "Contact.IsOutlook";

            // Grouping and the first sort both use the bool IsOutlook flag. Ascending order puts
            // saved contacts (false) before Outlook ones (true), and the full name sorts within
            // each group.
            _contactsView.GroupDescriptions.Add(new PropertyGroupDescription(outlookPropertyName));
            _contactsView.SortDescriptions.Add(new SortDescription(outlookPropertyName, ListSortDirection.Ascending));
            _contactsView.SortDescriptions.Add(new SortDescription("Contact.FullName", ListSortDirection.Ascending));
            _contactsView.Refresh();
        }

        private async Task ProvisionSpeedDial(ContactInfoWrapper contactWrapper)
        {
            // A contact that already has a page is toggled off: its speed dial is removed and the
            // page is cleared, with no dialog shown.
            if (contactWrapper.SelectedPage != null)
            {
                await _paginationService.RemoveSpeedDial(contactWrapper.Contact.Key);

                contactWrapper.SelectedPage = null;
            }
            else
            {

                // Setup must run before the event so that the dialog opens with this contact, its
                // label and freshly fetched pages.
                _buttonPositionViewModel.Setup(contactWrapper);
                _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ButtonPositionView));
            }
        }
        public async Task AddContactToPage(IConnectionPage selectedPage, ContactInfoWrapper contact)
        {
            // The contact is saved before the speed dial is added. The flag passed is true when
            // the contact has no preferred phone type.
            await _contactsRepository.UpdateContactAsync(contact.Contact, !contact.Contact.HasPreferredPhoneType);

            ISpeedDialViewModel speedDial = SpeedDialExtensionManagerFactory.AddSpeedDial(contact.Contact.Id);
            await _paginationService.AddItem(speedDial, selectedPage.Page);
            // The page is read back from the pagination service after the add, instead of reusing
            // selectedPage, so the wrapper shows what was actually stored.
            contact.SelectedPage = _paginationService.GetPage(contact.Contact.Key);
        }

        private async Task DeleteContact(ContactInfoWrapper contact)
        {
            var result = _dialogService.ShowDialog("Delete Contact",
                "This will also remove any speed dial set on your button layout", DialogType.YesNoQuestionIcon);

            // Any result other than true, such as false or null, leaves the contact untouched.
            if (result == true)
            {
                await _contactsRepository.DeleteContactAsync(contact.Contact.Id);
                await _paginationService.RemoveSpeedDial(contact.Contact.Key);
                // The contact is removed from the bound list at once, and then the whole list is
                // rebuilt with the last search text.
                Contacts.Remove(contact);

                await LoadAsync(_searchText);
            }
        }

        private async Task AddToCloud9ContactAsync(ContactInfoWrapper contactWrapper)
        {
            try
            {
                var contact = contactWrapper.Contact;
                contact = await _contactsRepository.AddContactAsync(contact);

                // The IsFavorite flag on the returned contact decides which message is shown. The
                // not-saved branch still falls through to the reload.
                if (contact.IsFavorite)
                {
                    // Because this clears IsOutlook on the success path, the log line below can
                    // only run on the not-saved path.
                    contact.IsOutlook = false;
                    _notificationService.Publish("Contact successfully created");
                }
                else
                {
                    _notificationService.Publish("Contact was not saved. Please try again");
                }

                if (contact.IsOutlook)
                {
                    _logService.Info($"Creating DORBEDEX contact {contact.FullName} from Outlook contact.");
                }
                await LoadAsync(_searchText);
            }
            catch (System.Exception e)
            {
                _notificationService.Publish("Contact was not saved. Please try again");
                _logService.Error(e, "Unable to create contact from outlook contact");
            }
        }
    }
}
