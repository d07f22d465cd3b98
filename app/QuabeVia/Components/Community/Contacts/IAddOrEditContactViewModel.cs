/*
 * Dialog view model contract for creating or editing a contact. It holds first and last names and
 * a list of contact numbers with add, delete and clear commands. It also holds a share mode from
 * VisibilityModesForSharing with available and selected share target lists, a preferred line from
 * OutboundExtensions, and a page chosen from AvailablePages. IsNewContact and CanDelete are
 * read-only.
 */
namespace QuabeVia.Components.Community.Contacts
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using DrameNix.Common.Community;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Controls.Dialog;
    using DrameNix.Contracts.Pagination;

    public interface IAddOrEditContactViewModel : IMessageDialogViewModel, IClosable
    {
        string PageTitle { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        string ConfirmButtonText { get; }

        /// <summary>
        /// Nullable, so no share mode may be chosen; in IShareContactViewModel the same property is
        /// non-nullable.
        /// </summary>
        ContactShareTarget? SharedWith { get; set; }

        IEnumerable<ContactShareTarget> VisibilityModesForSharing { get; }

        ObservableCollection<IContactNumber> ContactNumbers { get; set; }

        ICommand CancelCommand { get; }

        ICommand SaveCommand { get; }

        ICommand AddContactNumberCommand { get; }

        ICommand ClearAllCommand { get; }

        ICommand DeleteContactNumberCommand { get; }

        IList<PhoneNumberType> PhoneTypes { get; }

        IConnectionPage SelectedPage { get; set; }

        ObservableCollection<IShareContactTarget> ShareContactTargetsAvailable { get; set; }

        ObservableCollection<IShareContactTarget> ShareContactTargetsSelected { get; set; }

        IList<string> OutboundExtensions { get; set; }

        string PreferredLine { get; set; }

        bool IsNewContact { get; }

        ObservableCollection<IConnectionPage> AvailablePages { get; }

        /// <summary>
        /// Nullable, so an instance may carry no identifier.
        /// </summary>
        long? ContactId { get; set; }

        /// <summary>
        /// The one method here; it takes a ContactInfo, the same type
        /// ICommunityContactService.AddContact and EditContact accept.
        /// </summary>
        void SetHistoryContact(ContactInfo contact);

        bool CanDelete { get; }

        ICommand AddShareContactTargetCommand { get; }

        ICommand SearchTargetCommand { get; }

        ICommand SelectShareContactTargetCommand { get; }

        ICommand RemoveItemCommand { get; }
    }
}
