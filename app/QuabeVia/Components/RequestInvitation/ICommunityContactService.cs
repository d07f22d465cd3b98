/*
 * Contact service contract: LoadAsync and Unload, the observable ContactsObservable with Filters,
 * SelectedFilter and SearchText, and three commands. Async methods add, edit, share and place
 * contacts on pages; add, edit and share each yield a bool.
 */
namespace QuabeVia.Components.RequestInvitation
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using QuabeVia.Components.Community.Contacts;
    using QuabeVia.Components.ExtensionAppearances;

    using DrameNix.Common.Community;
    using DrameNix.Contracts.Pagination;

    public interface ICommunityContactService
    {
        ObservableCollection<ContactInfoWrapper> ContactsObservable { get; set; }

        ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }

        Task LoadAsync();

        IEnumerable<IShareContactTarget> ShareContactTargetsAvailable { get; }

        void Unload();

        ICommand AddOutlookAsCloud9ContactCommand { get; }

        ICommand SubscribeCommand { get; }

        ICommand DeleteContactCommand { get; }

        Task AddContactToPage(IConnectionPage selectedPage, ContactInfoWrapper contact);

        IList<ContactFilterMode> Filters { get; }

        ContactFilterMode SelectedFilter { get; set; }

        string SearchText { get; set; }

        /// <summary>
        /// useDefaultPreferredContact defaults to true and selectedPage to null, so
        /// AddContact(contact) alone uses both defaults.
        /// </summary>
        Task<bool> AddContact(ContactInfo contact, bool useDefaultPreferredContact = true, IConnectionPage selectedPage = null);

        /// <summary>
        /// Takes the same optional flag as AddContact, but no page parameter.
        /// </summary>
        Task<bool> EditContact(ContactInfo contact, bool useDefaultPreferredContact = true);

        /// <summary>
        /// Takes a wrapper rather than a ContactInfo, plus a list of IShareContactTarget, the item
        /// type of IShareContactViewModel.ShareContactTargetsSelected.
        /// </summary>
        Task<bool> ShareContact(ContactInfoWrapper contact, IList<IShareContactTarget> targets);
    }
}
