using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Contacts;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
    /// <summary>
    /// This is a repository for the OFFLINE contacts telephony services
    /// </summary>
    public interface IContactsRepository: INotifyPropertyChanged, ISearch
    {
        /// <summary>
        /// Collection of the contacts
        /// </summary>
        ObservableCollection<IContactInfo> Contacts { get; }

        /// <summary>
        /// Creates an UnknownContact on the first instance of a call
        /// </summary>      
        /// <returns>An instance of and UnK contact</returns>
        IContactInfo CreateUnknownContact(string fromNumber, string fromName);
        
        /// <summary>
        /// Gets the contact from the given Contact Id
        /// </summary>
        /// <param name="contactId"></param>
        IContactInfo GetContact(long contactId);

        /// <param name="number"></param>
        /// <param name="contactId"></param>
        /// <param name="fallbackName"></param>
        IContactInfo GetContact(string number, long? contactId, string fallbackName);
        
        
        /// <summary>
        /// InitData with data from the service
        /// </summary>
        /// <param name="data"></param>
        void InitData(IEnumerable<IContactInfo> data);
        
        /// <summary>
        /// Search for contacts by name over the database
        /// </summary>
        IEnumerable<IContactInfo> SearchC9ContactsByName(string searchString);

        /// <summary>
        /// Adds a contact
        /// </summary>
        /// <param name="contact">Contact to be added</param>
        Task<long> AddContact(IContactInfo contact);

        /// <summary>
        /// Edit Contact
        /// </summary>
        /// <param name="contact">Updated contact</param>
        Task<bool> EditContact(IContactInfo contact, bool useDefaultPreferredContact = true);

        /// <summary>
        /// Edit speed dial contact
        /// </summary>
        /// <param name="contact">Updated contact</param>
        Task<bool> EditContactSpeedDial(IContactInfo contact);

        /// <summary>
        /// Share Contact
        /// </summary>
        /// <param name="contact"></param>
        /// <param name="sharedToUserIds"></param>
        /// <param name="sharedToGroupIds"></param>
        Task<bool>ShareContact(IContactInfo contact, List<long> sharedToUserIds, List<long> sharedToGroupIds);

        /// <summary>
        /// Deletes a contact
        /// </summary>
        /// <param name="contact">Contact to be Deleted</param>
        Task<bool> DeleteContact(IContactInfo contact);
        
        /// <summary>
        /// Tears the telephony service down
        /// </summary>
        void TearDown();
    }

}
