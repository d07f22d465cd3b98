/*
 * Backs the contact detail fly-out. Load takes the contact wrapper to show and works out its
 * display name, and three commands act on a contact passed to them. Share and edit close the
 * fly-out first. They then refuse and log a warning when the contact is firm-wide shared or not
 * owned; otherwise they reset the chain service and launch a one-step share or edit chain. Delete
 * checks ownership and sharing, asks for confirmation, hands the contact to the contact service
 * and only then closes the fly-out.
 */
using System.Linq;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Controls;
using DrameNix.Common.Services;
using QuabeVia.Components.Community.FlyOut;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.Community.Contacts
{
    public class ContactDetailFlyOutViewModel : BindableBase, IContactDetailFlyOutViewModel
    {
        private readonly ICommunityContactService _communityContactService;
        private readonly IDialogService _dialogService;
        private readonly ICommunityFlyOutService _communityFlyOutService;
        private readonly IChainableService _chainableService;
        private readonly IAddOrEditContactViewModel _addOrEditContactViewModel;
        private readonly ILogService _logService;

        /// <summary>
        /// Set only through Load; the commands act on their own argument rather than on this field.
        /// </summary>
        private ContactInfoWrapper _contact;
        private string _displayName;
        
        public ContactDetailFlyOutViewModel(IApplicationSizeService applicationSizeService,
            ICommunityContactService communityContactService,
            IDialogService dialogService,
            ICommunityFlyOutService communityFlyOutService,
            IChainableService chainableService,
            IAddOrEditContactViewModel addOrEditContactViewModel, 
            ILogService logService)
        {
            ApplicationSizeService = applicationSizeService;
            _communityContactService = communityContactService;
            _dialogService = dialogService;
            _communityFlyOutService = communityFlyOutService;
            _chainableService = chainableService;
            _addOrEditContactViewModel = addOrEditContactViewModel;
            _logService = logService;
            DeleteContactCommand = new DelegateCommand<ContactInfoWrapper>(DeleteContact);
            EditContactCommand = new DelegateCommand<ContactInfoWrapper>(EditContact);
            ShareContactCommand = new DelegateCommand<ContactInfoWrapper>(ShareContact);
        }

        public IApplicationSizeService ApplicationSizeService { get; }
        public ContactInfoWrapper Contact
        {
            get => _contact;
            private set => SetProperty(ref _contact, value);
        }

        public string DisplayName
        {
            get => _displayName;
            private set => SetProperty(ref _displayName, value);
        }
        #region IContactDetailFlyOutViewModel implementation
        public void Load(object parameter)
        {
            // Any other parameter type, including null, leaves the previous Contact and
            // DisplayName in place.
            if (!(parameter is ContactInfoWrapper contact))
            {
                return;
            }

            Contact = contact;

            // FullName wins when it has non-blank text. Otherwise first and last names are joined
            // with a space, so Name "Ann" and LastName "Lee" give "Ann Lee", and both missing
            // gives a single space.
            DisplayName = !string.IsNullOrWhiteSpace((Contact.Contact.FullName))
                ? Contact.Contact.FullName
                : Contact.Contact.Name + " " + Contact.Contact.LastName;
        }

        #region commands

        public ICommand DeleteContactCommand { get; }
        public ICommand EditContactCommand { get; }

        public ICommand ShareContactCommand { get; }

        #endregion
        #endregion


        private void ShareContact(ContactInfoWrapper contact)
        {
            // The fly-out closes before the check, so even a refused share dismisses it.
            _communityFlyOutService.CloseCommand.Execute(null);

            // Sharing is refused for firm-wide shared contacts; the attempt is only logged as a
            // warning.
            if (contact.Contact.FirmShared)
            {
                var message = $"Tried to share contact: {contact.Contact.FullName}, id: {contact.Contact.Id}. " +
                              $"Is contact owned: {contact.IsOwned}, is contact firm-wide shared: {contact.Contact.FirmShared}";
                _logService.Warn(message);
                return;
            }

            _chainableService.Reset();
            _chainableService.AddStep(new ShareContactChainable());
            // The contact goes to Launch as the chain parameter. ShareContactChainable stores
            // whatever SetParameter receives and returns it from GetParameter, which
            // ShareContactViewModel.OnLoad reads.
            _chainableService.Launch(contact);
        }

        private void EditContact(ContactInfoWrapper contact)
        {
            _communityFlyOutService.CloseCommand.Execute(null);

            // Only contacts the user owns can be edited; others are refused with a warning, after
            // the fly-out has already closed.
            if (!contact.IsOwned)
            {
                var message = $"Tried to edit contact: {contact.Contact.FullName}, id: {contact.Contact.Id} that is not owned by the user";
                _logService.Warn(message);
                return;
            }

            // The edit chain launches with null and its step passes nothing on. For that reason
            // the contact's id, share target, page and preferred line are copied onto the
            // add-or-edit view model before launching.
            _addOrEditContactViewModel.ContactId = contact.Contact.Id;
            _addOrEditContactViewModel.SharedWith = contact.ShareTarget;
            // A null SelectedPage stays null; otherwise it is wrapped in a new ConnectionPage.
            _addOrEditContactViewModel.SelectedPage = contact.SelectedPage == null ? null : new ConnectionPage(contact.SelectedPage);
            _addOrEditContactViewModel.PreferredLine = contact.Contact.DefaultOutboundExtension;

            _chainableService.Reset();
            _chainableService.AddStep(new EditContactChainable());
            _chainableService.Launch(null);
        }

        private void DeleteContact(ContactInfoWrapper contact)
        {
            // Delete is allowed only for an owned contact that is not firm-wide shared and has no
            // group or user shares; for example, a single group share is enough to refuse it.
            if (!contact.IsOwned || contact.Contact.FirmShared ||
                contact.Contact.SharedToGroups.Count > 0 ||
                contact.Contact.SharedToUsers.Count > 0)
            {
                var message = $"Tried to delete contact: {contact.Contact.FullName}, id: {contact.Contact.Id}. " +
                              $"Is contact owned: {contact.IsOwned}, is contact firm-wide shared: {contact.Contact.FirmShared}, " +
                              $"shared with {contact.Contact.SharedToGroups.Count} groups and {contact.Contact.SharedToUsers.Count} individuals";
                _logService.Warn(message);
                return;
            }

            // The title uses the DisplayName set by Load, not a name taken from the command
            // argument.
            bool? confirmDelete = _dialogService.ShowDialog($"Confirm deleting contact \"{DisplayName}\"",
                "This action will permanently delete the contact from your list. Are you sure you want to proceed?",
                DrameNix.Common.Events.DialogType.CancelDelete);

            // A dismissed dialog gives null, which GetValueOrDefault treats like Cancel, so
            // nothing is deleted.
            if (!confirmDelete.GetValueOrDefault())
            {
                return;
            }

            _communityContactService.DeleteContactCommand.Execute(contact);

            // The fly-out closes only after a confirmed delete; a refusal or a cancel leaves it
            // open.
            _communityFlyOutService.CloseCommand.Execute(null);
        }
    }
}
