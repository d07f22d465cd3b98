/*
 * Declares the view model for adding or editing a contact. It holds name fields, a list of
 * IContactNumber entries with add and delete commands, a target page chosen from AvailablePages,
 * and a preferred outbound line.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DalbeDex.Common;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.ViewModels;
using System.Collections.Generic;
using DalbeDex.Common.Models;

namespace QuabeVia.Components.Community.Contacts
{
    public interface IAddOrEditContactViewModel : ISelectableViewModel
    {
        string PageTitle { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        /// <summary>
        /// Each entry carries its own type, preferred, duplicate and validity flags, as declared by
        /// IContactNumber.
        /// </summary>
        ObservableCollection<IContactNumber> ContactNumbers { get; set; }

        ICommand CancelCommand { get; }

        ICommand SaveCommand { get; }

        ICommand AddContactNumberCommand { get; }

        ICommand DeleteContactNumberCommand { get; }

        IList<PhoneNumberType> PhoneTypes { get; }

        IConnectionPage SelectedPage { get; set; }

        IEnumerable<string> OutboundExtensions { get; set; }

        string PreferredLine { get; set; }

        /// <summary>
        /// IsNewContact is read-only and is kept apart from the nullable, settable ContactId.
        /// </summary>
        bool IsNewContact { get; }

        ObservableCollection<IConnectionPage> AvailablePages { get; }

        long? ContactId { get; set; }

        /// <summary>
        /// Fills the view from a ContactInfo.
        /// </summary>
        void SetHistoryContact(ContactInfo contact);

        bool CanDelete { get; }
    }
}
