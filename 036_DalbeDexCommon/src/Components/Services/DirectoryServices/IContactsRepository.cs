/*
 * Holds every contact in an observable collection, with property change notification and search.
 * It is filled asynchronously by a cancellable load or directly through InitData. Contacts are
 * added, updated and deleted asynchronously and looked up by id or by number. Unknown callers get
 * a contact built from their number and name. ContactListChanged reports changes as button-board
 * items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using DalbeDex.Common.Models;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
  public interface IContactsRepository : System.ComponentModel.INotifyPropertyChanged, ISearch
  {
    /// <summary>
    /// Contains ALL contacts
    /// </summary>
    ObservableCollection<ContactInfo> Contacts { get; }

    Task<StatusResponse<ContactList>> LoadContactsAsync(CancellationTokenSource tokenSource);
    Task<ContactInfo> AddContactAsync(ContactInfo contact, bool useDefaultPreferredContact = true, bool isSpeedDial = false);
    ContactInfo CreateUnknownContact(string fromNumber, string fromName);
    Task DeleteContactAsync(long contactId);
    ContactInfo GetContact(long contactId);
    ContactInfo GetContact(string number, long? contactId, string fallbackName);
    IEnumerable<ContactInfo> SearchC9ContactsByName(string searchString);
    Task<bool> UpdateContactAsync(ContactInfo contact, bool useDefaultPreferredContact = true, bool isSpeedDial = false);
    void TearDown();

    event Action<List<IPbxButtonBoardItem>> ContactListChanged;
    void InitData(DrariRia.Dto.ContactList data);
  }
}
