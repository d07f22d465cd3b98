/*
 * Wraps a ContactInfo as a contact row in global search with two commands. Call dials the
 * contact's preferred number through the default registered speed-dial extension. Add subscribes
 * the contact through the community contact service, first saving Outlook contacts to the contacts
 * repository. Both commands execute the supplied closable's close command with CloseSource.User
 * after their work, so the search view closes once an action runs. The pagination service is read
 * twice: once at construction to decide CanAddContact, and again when adding, to pair the contact
 * with its page.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchContactItem : GlobalSearchItemBase<ContactInfo>
    {
        private readonly ICommunityContactService _contactService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private static ILogService _logService = LogService.Instance;
        private IContactsRepository _contactsRepository;
        private IPaginationService _paginationService;

        public GlobalSearchContactItem(ContactInfo underlying, IPaginationService paginationService, ICommunityContactService contactService, ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory, IAudioDeviceManager audioDeviceManager, IContactsRepository contactsRepository, IClosable closable) : base(underlying)
        {
            _contactService = contactService;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _audioDeviceManager = audioDeviceManager;
            _contactsRepository = contactsRepository;
            _paginationService = paginationService;

            // The lambda starts AddFromContactAsync without awaiting it, so the command returns
            // before the repository add and the subscribe step finish.
            AddContactCommand = new DelegateCommand(() => AddFromContactAsync(underlying, closable));
            // Computed once: true only when the pagination service has no page for the contact's
            // key at construction time. The get-only property does not change if the contact is
            // added later.
            CanAddContact = paginationService.GetPage(underlying.Key) == null;

            CallContactCommand = new DelegateCommand(() =>
            {
                if (underlying.IsOutlook)
                    _logService.Kpi($"Calling Outlook contact {underlying.FullName} from global search result.");
                else
                    _logService.Kpi($"Calling contact {underlying.FullName} from global search result.");

                var extension = _speedDialExtensionManagerFactory.GetDefaultRegisteredExtension();
                var device = _audioDeviceManager.CloudDialToneDefaultDevice;

                // With no default registered extension the number is not dialled, but the close on
                // the following step still runs.
                if (extension != null)
                    _speedDialExtensionManagerFactory.InvokeNumber(device, extension, underlying.PreferredNumber, string.Empty, false, false, false);

                closable.CloseCommand.Execute(CloseSource.User);
            });
        }

        public ICommand CallContactCommand { get; }
        public ICommand AddContactCommand { get; }

        public override bool Selectable => true;
        public bool CanAddContact { get; }

        public string LeftActionButtonText => "Add";
        public string RightActionButtonText => "Call";

        public string Label => Underlying.FullName;

        public string PhoneNumber => Underlying.PreferredNumber;

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Contact;

        private async Task AddFromContactAsync(ContactInfo contact, IClosable closable)
        {
            if (contact.IsOutlook)
            {
                _logService.Kpi($"Adding Outlook contact {contact.FullName} from global search result.");
                // The repository returns the contact object used from here on, so its key and
                // flags, not the search result's, decide the page lookup below.
                contact = await _contactsRepository.AddContactAsync(contact, true, false);

                if (contact.IsFavorite)
                    contact.IsOutlook = false;
            }
            else
            {
                _logService.Kpi($"Adding contact {contact.FullName} from global search result.");
            }

            // GetPage can come back null, as the check in the constructor allows, and the wrapper
            // receives whatever page is found.
            var page = _paginationService.GetPage(contact.Key);
            var contactInfoWrapper = new ContactInfoWrapper(contact, page);
            _contactService.SubscribeCommand.Execute(contactInfoWrapper);
            closable.CloseCommand.Execute(CloseSource.User);
        }
    }
}
