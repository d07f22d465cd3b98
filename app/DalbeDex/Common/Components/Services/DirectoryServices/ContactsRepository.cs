/*
 * Keeps the in-memory contact list and sends create, edit, share, speed-dial and delete requests
 * to the backend through the REST service. Each write builds a DTO with the ContactExtensions
 * mappers and awaits the call. Where a method changes local state, it touches Contacts only after
 * the backend reports success. Every write method catches exceptions and HTTP failures, logs a
 * warning and returns -1 or false instead of throwing. InitData loads the list. Lookups and
 * searches filter that same collection lazily, so their results show later changes until they are
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrameNix.Contracts.Contacts;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
    /// <summary>
    /// Also implements ISearch, so the same Contacts list backs both directory lookups and Search
    /// results.
    /// </summary>
    public class ContactsRepository : BindableBase, IContactsRepository, ISearch
    {
        private readonly ILogService _logService;
        private readonly IRestCallService _restCallService;
        /// <summary>
        /// Starts empty, so lookups made before InitData find nothing rather than failing.
        /// </summary>
        private ObservableCollection<IContactInfo> _contacts = new ObservableCollection<IContactInfo>();
    
        public ContactsRepository(ILogService logService, IRestCallService restCallService)
        {
            _logService = logService;
            _restCallService = restCallService;
        }

        /// <summary>
        /// Gets or sets the contacts.  Fires Contacts.CollectionChanged when items are added or removed.
        /// </summary>
        /// <value>
        /// The contacts.
        /// </value>
        public ObservableCollection<IContactInfo> Contacts
        {
            get => _contacts;
            // SetProperty raises PropertyChanged only when a different collection replaces the old
            // one. Handlers hooked to the old collection's CollectionChanged must re-attach after
            // InitData.
            private set => SetProperty(ref _contacts, value);
        }

        /// <summary>
        /// Returns the new backend id, or -1 on an HTTP failure, a false backend status or an
        /// exception. On success the contact gets DataVersion 1 and is added in memory.
        /// </summary>
        public async Task<long> AddContact(IContactInfo contact)
        {
            try
            {
                var contactAsDto = ContactExtensions.AsPostDto(contact);
                var response = await _restCallService.CreateContact(contactAsDto);
                if (!response.IsSuccessStatusCode)
                {
                    _logService.Warn($"Contact creation request failed for: {contactAsDto} with error code: {response.Status} and message: {response.StatusMsg}");
                    return -1;
                }
                // A success response carries its JSON body in StatusMsg, which holds the status
                // flag and the new id.
                var responseAsObject = JsonConvert.DeserializeObject<CreateContactResponse>(response.StatusMsg);
                if (responseAsObject == null || !responseAsObject.Status)
                {
                    _logService.Warn($"Contact creation request was completed but BE returned a failed status for: {contactAsDto} with error code: {response.Status} and message: {response.StatusMsg}");
                    return -1;
                }
                // EditContact later increments this counter and AsPutDto sends it, so a new
                // contact starts its version count at 1. The returned id is handed back to the
                // caller and is not written onto the contact here.
                contact.DataVersion = 1;
                Contacts.Add(contact);
                return responseAsObject.Id;
            }
            catch (Exception e)
            {
                _logService.Warn(e);
                return -1;
            }
        }

        /// <summary>
        /// Builds a placeholder with an id from 1000 to 9999 that is not added to Contacts.
        /// </summary>
        public IContactInfo CreateUnknownContact(string fromNumber, string fromName)
        {
            // The upper bound of Next is exclusive, so passing 10000 yields ids from 1000 up to
            // 9999.
            int randomId = new Random(DateTime.Now.Millisecond).Next(1000, 10000);
            // Matching ignores case. For example, fromName "UNKNOWN" with a blank number gives
            // UnknownPhone "Unknown Number" and FirstName "Unknown Caller". A null fromName keeps
            // fromNumber as UnknownPhone and still names the contact "Unknown Caller".
            var unknownName = string.Equals(fromName, "unknown", StringComparison.CurrentCultureIgnoreCase);
            return new ContactInfo
            {
                UnknownPhone = unknownName && string.IsNullOrWhiteSpace(fromNumber.GetPhoneNumber()) ? "Unknown Number" : fromNumber,
                PreferredPhoneType = PhoneNumberType.Unknown,
                FirstName = string.IsNullOrWhiteSpace(fromName) | unknownName ? "Unknown Caller" : fromName,
                Id = randomId,
                IsFavorite = false,
            };
        }

        public IContactInfo GetContact(long contactId) => Contacts.FirstOrDefault(ct => ct.Id == contactId);

        public IContactInfo GetContact(string number, long? contactId, string fallbackName)
        {
            // Compares each stored phone field exactly against number, with no normalisation, so
            // "555-0100" does not match "5550100". The query is enumerated only when contactId is
            // not positive.
            var cs = Contacts.Where(ct =>
                (!string.IsNullOrEmpty(ct.MobilePhone) && ct.MobilePhone.Equals(number)) ||
                (!string.IsNullOrEmpty(ct.HomePhone) && ct.HomePhone.Equals(number)) ||
                (!string.IsNullOrEmpty(ct.BusinessPhone) && ct.BusinessPhone.Equals(number)));
            IContactInfo contact;
            // A positive contact id wins over the number lookup, even when that id is not found.
            if (contactId.HasValue && contactId > 0)
                contact = GetContact(contactId.Value);
            else
                contact = cs.FirstOrDefault();
            // Never returns null: a miss yields a fresh placeholder that is not stored in
            // Contacts.
            return contact ?? CreateUnknownContact(number, fallbackName);
        }

        /// <summary>
        /// Inits the data.
        /// </summary>
        /// <param name="data">The data.</param>
        public void InitData(IEnumerable<IContactInfo> data)
        {
            // Copies the items into a new collection, replacing the old instance rather than
            // clearing it.
            Contacts = new ObservableCollection<IContactInfo>(data);
        }

        public IEnumerable<IContactInfo> SearchC9ContactsByName(string searchString)
        {
            if (string.IsNullOrWhiteSpace(searchString)) return Enumerable.Empty<IContactInfo>();
            // Case-insensitive substring match on ResultHeader. Unlike TextSearch, it does not
            // require a preferred number.
            return Contacts.Where(ct => ct.ResultHeader.ToLowerInvariant().Contains(searchString.ToLowerInvariant()));
        }

        public async Task<bool> ShareContact(IContactInfo contact, List<long> sharedToUserIds, List<long> sharedToGroupIds)
        {
            try
            {
                var shareAsDto = ContactExtensions.AsSharePutDto(contact, sharedToUserIds, sharedToGroupIds);
                // Success rests on the HTTP status alone, and no local state changes, so the
                // contact's shared ids stay as they were.
                var response = await _restCallService.ShareContact(shareAsDto);
                if (!response.IsSuccessStatusCode)
                {
                    _logService.Warn($"Contact share request failed for: {contact} with error code: {response.Status} and message: {response.StatusMsg}");
                    return false;
                }
            }
            catch (Exception e)
            {
                _logService.Warn(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The contact is removed locally only after the backend confirms the delete.
        /// </summary>
        public async Task<bool> DeleteContact(IContactInfo contact)
        {
            try
            {
                var contactAsDto = ContactExtensions.AsDeleteDto(contact);
                var response = await _restCallService.DeleteContact(contactAsDto);
                if (!response.IsSuccessStatusCode)
                {
                    _logService.Warn($"Contact delete request failed for: {contactAsDto} with error code: {response.StatusCode} and message: {response.ReasonPhrase}");
                    return false;
                }
            }
            catch (Exception e)
            {
                _logService.Warn(e);
                return false;
            }
            // Runs after the try block, so every failure path skips it. Remove does nothing if the
            // contact is not in the list.
            Contacts.Remove(contact);
            return true;
        }

        public async Task<bool> EditContactSpeedDial(IContactInfo contact)
        {
            try
            {
                var contactAsDto = ContactExtensions.AsSpeedDialPutDto(contact);
                // After this call succeeds, nothing in Contacts is updated.
                var response = await _restCallService.EditContactSpeedDial(contactAsDto);
                if (!response.IsSuccessStatusCode)
                {
                    _logService.Warn($"Contact edit request failed for: {contactAsDto} with error code: {response.Status} and message: {response.StatusMsg}");
                    return false;
                }
            }
            catch (Exception e)
            {
                _logService.Warn(e);
                return false;
            }
            return true;
        }

        public async Task<bool> EditContact(IContactInfo contact, bool useDefaultPreferredContact = true)
        {
            try
            {
                var contactAsDto = ContactExtensions.AsPutDto(contact);
                var response = await _restCallService.EditContact(contactAsDto);
                if (!response.IsSuccessStatusCode)
                {
                    _logService.Warn(
                        $"Contact edit request failed for: {contactAsDto} with error code: {response.Status} and message: {response.StatusMsg}");
                    return false;
                }
            }
            catch (Exception e)
            {
                _logService.Warn(e);
                return false;
            }


            // update also in memory

            var existingContact = Contacts.FirstOrDefault(x => x.Id == contact.Id);
            // Copies the edited fields onto the stored instance, which may be a different object
            // from the argument, so bindings on the stored one see the change. DataVersion rises
            // by one; for example, a contact created with version 1 holds 2 after its first edit.
            existingContact.PreferredPhoneType = contact.PreferredPhoneType;
            existingContact.BusinessPhone = contact.BusinessPhone;
            existingContact.UnknownPhone = contact.UnknownPhone;
            existingContact.MobilePhone = contact.MobilePhone;
            existingContact.HomePhone = contact.HomePhone;
            existingContact.FirstName = contact.FirstName;
            existingContact.LastName = contact.LastName;
            existingContact.DataVersion++;

            return true;
        }

        public void TearDown()
        {
            // Clears in place and keeps the same collection instance, so existing
            // CollectionChanged subscribers get a reset rather than a property change.
            Contacts.Clear();
        }

        /// <summary>
        /// Digit-only text searches the phone fields by substring; any other text matches names,
        /// for contacts that have a preferred number.
        /// </summary>
        public IEnumerable<ISearchResult> Search(string searchText)
        {
            // For example, "5550" goes to NumericSearch, while "555a", empty text and null go to
            // TextSearch.
            if (!searchText.IsNumeric()) return TextSearch(searchText);
            return NumericSearch(searchText);
        }

        private IEnumerable<IContactInfo> TextSearch(string searchText)
        {
            // Contacts with an empty PreferredNumber are skipped even when the name matches.
            return Contacts.Where(c => !string.IsNullOrEmpty(c.PreferredNumber)
                                       && c.ResultHeader.ToLowerInvariant().Contains(searchText.ToLowerInvariant()));
        }

        private IEnumerable<IContactInfo> NumericSearch(string searchText)
        {
            // Substring match on the raw stored strings. "010" finds "5550100", but digits split
            // by formatting characters such as dashes do not match.
            return Contacts.Where(c =>
                (!string.IsNullOrEmpty(c.BusinessPhone) && c.BusinessPhone.Contains(searchText)) ||
                (!string.IsNullOrEmpty(c.HomePhone) && c.HomePhone.Contains(searchText)) ||
                (!string.IsNullOrEmpty(c.MobilePhone) && c.MobilePhone.Contains(searchText)));
        }
    }
}
