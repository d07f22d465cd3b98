/*
 * Keeps an in-memory, bindable list of contacts in step with a server, reached through the
 * protobuf service using the shared "user"/"contacts" request parameters. Add, update and delete
 * go to the server first and change the local list only when the call succeeds. Load and InitData
 * replace the whole collection instead of editing it. Every change to the list then raises
 * ContactListChanged with a fresh snapshot. Lookups and both search paths read only the local
 * collection, so they see just what was loaded or added since the last replacement or TearDown.
 */
using DalbeDex.Common.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
    public class ContactsRepository : BindableBase, IContactsRepository, INotifyPropertyChanged, ISearch
    {
        private readonly ILogService _logService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        /// <summary>
        /// Replaced as a whole by LoadContactsAsync and InitData, so anyone holding the old
        /// instance stops seeing later items.
        /// </summary>
        private ObservableCollection<ContactInfo> _contacts;
        private readonly IProtobufService _protobufService;

        /// <summary>
        /// Shared by every request this class builds; update and delete add only a contactId on
        /// top.
        /// </summary>
        private static readonly string _action = "user";
        private static readonly string _command = "contacts";

        public ContactsRepository(ILogService logService, IUserInfoCacheService userInfoCacheService, IProtobufService protobufService)
        {
            _logService = logService;
            _userInfoCacheService = userInfoCacheService;
            _protobufService = protobufService;
            // Starting with an empty collection lets lookups and searches run before any load and
            // return nothing instead of failing on null.
            Contacts = new ObservableCollection<ContactInfo>();
        }

        public ObservableCollection<ContactInfo> Contacts
        {
            get
            {
                return _contacts;
            }
            // SetProperty raises PropertyChanged, which is how bindings notice a replaced
            // collection, since replacing it raises no CollectionChanged.
            private set { SetProperty(ref _contacts, value); }
        }

        /// <summary>
        /// Works on a clone, so the caller's object is never changed. On success the returned clone
        /// carries the server Id and IsFavorite true. On a failed status or any exception it comes
        /// back with IsFavorite false and is not added. Exceptions are logged and not rethrown.
        /// </summary>
        public async Task<ContactInfo> AddContactAsync(ContactInfo contact, bool useDefaultPreferredContact = true, bool isSpeedDial = false)
        {
            contact = (ContactInfo)contact.Clone();
            if (useDefaultPreferredContact)
            {
                // When useDefaultPreferredContact is false, the PreferredPhoneType already on the
                // contact is sent unchanged.
                contact.SetPreferredPhoneType();
            }
            if (isSpeedDial)
            {
                // Only for speed-dial entries does a blank label get replaced by CreateFullName; a
                // label that is already set is kept.
                contact.ButtonLabel = string.IsNullOrWhiteSpace(contact.ButtonLabel) ? contact.CreateFullName() : contact.ButtonLabel;
            }

            var request = new Dictionary<string, string>
            {
                { "action", _action },
                { "cmd", _command }
            };

            var lite = ConvertContactToDto(contact);

            try
            {
                var result = await _protobufService.PostAsync<Result>(request, lite, "Error on saving contact", true);

                if (result.IsSuccessStatusCode && result.Data != null)
                {
                    // The first returned item supplies the new Id. If Data is non-null but empty,
                    // First throws, and the catch below marks the contact as not a favourite.
                    var data = result.Data.First();
                    contact.Id = data.Id;
                    contact.IsFavorite = true;
                    Contacts.Add(contact);
                    // Handlers receive a List copy taken now, not the live collection.
                    ContactListChanged?.Invoke(Contacts.OfType<IPbxButtonBoardItem>().ToList());
                }
                else
                {
                    contact.IsFavorite = false;
                }
            }
            catch (Exception e)
            {
                contact.IsFavorite = false;
                _logService.Error(e, "Failed to add C2C contact");
            }

            return contact;
        }

        /// <summary>
        /// Null strings become empty strings, so the DTO never carries null text. PreferredPhone is
        /// sent as the enum's integer value.
        /// </summary>
        private Contact ConvertContactToDto(ContactInfo contact)
        {
            // BoxOnGroupBroadcasts uses a collection initializer, which calls Add on the DTO's own
            // collection instead of assigning a new one.
            var dto = new Contact
            {
                FirmId = _userInfoCacheService.Value.LoginInfo.FirmId,
                FirstName = contact.FirstName ?? string.Empty,
                LastName = contact.LastName ?? string.Empty,
                OfficePhone = contact.BusinessPhone ?? string.Empty,
                MobilePhone = contact.MobilePhone ?? string.Empty,
                HomePhone = contact.HomePhone ?? string.Empty,
                DefaultOutboundExtension = contact.DefaultOutboundExtension ?? string.Empty,
                ButtonLabel = contact.ButtonLabel ?? string.Empty,
                PreferredPhone = (int)contact.PreferredPhoneType,
                AlwaysBoxOn = contact.AlwaysBoxOn,
                BoxOnGroupBroadcasts = { contact.BoxOnGroupBroadCasts }
            };
            // An Id of 0 means the contact has no server record yet, so the DTO's Id is left at
            // its default.
            if (contact.Id != 0)
            {
                dto.Id = contact.Id;
            }
            return dto;
        }

        /// <summary>
        /// Builds a placeholder contact that never touches the list or the server, with a random Id
        /// from 1000 to 9999. For example, fromName "UNKNOWN" (matched case-insensitively) with a
        /// number whose GetPhoneNumber is blank gives UnknownPhone "Unknown Number" and FirstName
        /// "Unknown Caller". A null or blank fromName also gives "Unknown Caller" but keeps
        /// fromNumber as given.
        /// </summary>
        public ContactInfo CreateUnknownContact(string fromNumber, string fromName)
        {
            var random = new Random(DateTime.Now.Millisecond);
            var unknownRandomId = random.Next(1000, 10000);
            bool isUnknownString = string.Equals(fromName, "unknown", StringComparison.CurrentCultureIgnoreCase);

            return new ContactInfo
            {
                UnknownPhone =
                    isUnknownString && string.IsNullOrWhiteSpace(fromNumber.GetPhoneNumber()) ?
                    "Unknown Number" : fromNumber,
                PreferredPhoneType = PhoneNumberType.Unknown,
                FirstName = string.IsNullOrWhiteSpace(fromName) || isUnknownString ? "Unknown Caller" : fromName,
                Id = unknownRandomId,
                IsFavorite = false
            };
        }

        /// <summary>
        /// The local entry is removed only after the server reports success. If no local contact
        /// has that Id, nothing is removed and no event fires. Failures are logged and leave the
        /// list as it was.
        /// </summary>
        public async Task DeleteContactAsync(long contactId)
        {
            var request = new Dictionary<string, string>
            {
                { "action", _action },
                { "cmd", _command },
                { "contactId", contactId.ToString() }
            };
            try
            {
                var m = await _protobufService.DeleteAsync<Result>(request, "Error on deleting contact");

                if (m.IsSuccessStatusCode && m.Data != null)
                {
                    var contact = Contacts.FirstOrDefault(ct => ct.Id == contactId);
                    if (contact != null)
                    {
                        Contacts.Remove(contact);
                        ContactListChanged?.Invoke(Contacts.OfType<IPbxButtonBoardItem>().ToList());
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Failed to delete C2C contact of id {contactId}");
            }
        }

        /// <summary>
        /// Returns null when no local contact has the Id.
        /// </summary>
        public ContactInfo GetContact(long contactId)
        {
            return Contacts.FirstOrDefault(ct => ct.Id == contactId);
        }

        /// <summary>
        /// A positive contactId takes precedence over the number. If that Id is not found, the
        /// result is a placeholder, not a number match. Numbers must be equal as strings, so
        /// "5551234" does not match "555-1234".
        /// </summary>
        public ContactInfo GetContact(string number, long? contactId, string fallbackName)
        {
            var contactResults = Contacts.Where(
                ct => (!string.IsNullOrEmpty(ct.MobilePhone) && ct.MobilePhone.Equals(number)) ||
                (!string.IsNullOrEmpty(ct.HomePhone) && ct.HomePhone.Equals(number)) ||
                (!string.IsNullOrEmpty(ct.BusinessPhone) && ct.BusinessPhone.Equals(number)));

            // A null, zero or negative contactId falls through to the first contact whose mobile,
            // home or business number equals the given number.
            var contact = contactId != null && contactId > 0 ? GetContact((long)contactId) : contactResults.FirstOrDefault();

            return contact ?? CreateUnknownContact(number, fallbackName);
        }

        /// <summary>
        /// Exceptions from GetAsync are not caught here and reach the caller. On success the
        /// collection is rebuilt from the first returned list, with every entry marked as a
        /// favourite. The raw response is returned whether or not it succeeded.
        /// </summary>
        public async Task<StatusResponse<ContactList>> LoadContactsAsync(CancellationTokenSource tokenSource)
        {
            var request = new Dictionary<string, string>
            {
                { "action", _action },
                { "cmd", _command }
            };

            var oldResult = await _protobufService.GetAsync<ContactList>(request, "Error on Deserializing result from Contact Rest Call", null, tokenSource);

            if (oldResult.IsSuccessStatusCode)
            {
                var protoContacts = oldResult.Data.First();

                // The DTO's OfficePhone maps to BusinessPhone, and PreferredPhone is cast back to
                // the enum, mirroring ConvertContactToDto.
                Contacts = new ObservableCollection<ContactInfo>(protoContacts.Contacts.Select(c => new ContactInfo
                {
                    Id = c.Id,
                    MobilePhone = c.MobilePhone,
                    BusinessPhone = c.OfficePhone,
                    HomePhone = c.HomePhone,
                    FirstName = c.FirstName,
                    LastName = c.LastName,
                    ButtonLabel = c.ButtonLabel,
                    DefaultOutboundExtension = c.DefaultOutboundExtension,
                    PreferredPhoneType = (PhoneNumberType)c.PreferredPhone,
                    IsFavorite = true,
                    AlwaysBoxOn = c.AlwaysBoxOn,
                    BoxOnGroupBroadCasts = c.BoxOnGroupBroadcasts
                }));
                ContactListChanged?.Invoke(Contacts.OfType<IPbxButtonBoardItem>().ToList());
            }
            return oldResult;
        }

        /// <summary>
        /// Performs the same rebuild and notification as a successful LoadContactsAsync, from a
        /// list already in hand, with no network call.
        /// </summary>
        public void InitData(ContactList data)
        {
            Contacts = new ObservableCollection<ContactInfo>(data.Contacts.Select(c => new ContactInfo
            {
                Id = c.Id,
                MobilePhone = c.MobilePhone,
                BusinessPhone = c.OfficePhone,
                HomePhone = c.HomePhone,
                FirstName = c.FirstName,
                LastName = c.LastName,
                ButtonLabel = c.ButtonLabel,
                DefaultOutboundExtension = c.DefaultOutboundExtension,
                PreferredPhoneType = (PhoneNumberType)c.PreferredPhone,
                IsFavorite = true,
                AlwaysBoxOn = c.AlwaysBoxOn,
                BoxOnGroupBroadCasts = c.BoxOnGroupBroadcasts
            }));
            ContactListChanged?.Invoke(Contacts.OfType<IPbxButtonBoardItem>().ToList());
        }

        /// <summary>
        /// A blank search returns nothing. Otherwise it does a case-insensitive substring match on
        /// ResultHeader. The query is lazy, so it reads Contacts as it is when enumerated.
        /// </summary>
        public IEnumerable<ContactInfo> SearchC9ContactsByName(string searchString)
        {
            if (string.IsNullOrWhiteSpace(searchString))
            {
                return Enumerable.Empty<ContactInfo>();
            }

            return Contacts.Where(ct => ct.ResultHeader.ToLowerInvariant().Contains(searchString.ToLowerInvariant()));
        }

        /// <summary>
        /// Unlike AddContactAsync, this changes the caller's object directly and fills a blank
        /// ButtonLabel regardless of isSpeedDial. It returns true only when the server accepts the
        /// change. The local collection is not edited, so the new values show locally only if this
        /// is the same instance held in Contacts.
        /// </summary>
        public async Task<bool> UpdateContactAsync(ContactInfo contact, bool useDefaultPreferredContact = true, bool isSpeedDial = false)
        {
            if (useDefaultPreferredContact)
            {
                contact.SetPreferredPhoneType();
            }
            contact.ButtonLabel = string.IsNullOrWhiteSpace(contact.ButtonLabel) ? contact.CreateFullName() : contact.ButtonLabel;

            var request = new Dictionary<string, string>
            {
                { "action", _action },
                { "cmd", _command },
                { "contactId", contact.Id.ToString() }
            };
            var lite = ConvertContactToDto(contact);

            try
            {
                var result = await _protobufService.PutAsync<Result>(request, lite, "Error on saving contact", true);

                if (result.IsSuccessStatusCode && result.Data != null)
                {
                    var c = Contacts.First(ct => ct.Id == contact.Id);
                    if (c != null)
                    {
                        ContactListChanged?.Invoke(Contacts.OfType<IPbxButtonBoardItem>().ToList());
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to update C2C contact");
            }
            return false;
        }

        /// <summary>
        /// Clears in place, which raises CollectionChanged but not ContactListChanged.
        /// </summary>
        public void TearDown()
        {
            Contacts.Clear();
        }

        /// <summary>
        /// Raised after every add, delete, load or init that changes the list, and after a
        /// successful update.
        /// </summary>
        public event Action<List<IPbxButtonBoardItem>> ContactListChanged;

        /// <summary>
        /// IsNumeric decides between matching phone numbers and matching the header text.
        /// </summary>
        public IEnumerable<ISearchResult> Search(string searchText)
        {
            return searchText.IsNumeric() ? NumericSearch(searchText) : TextSearch(searchText);
        }

        /// <summary>
        /// Contacts with no PreferredNumber are left out of text results, even when their header
        /// matches.
        /// </summary>
        private IEnumerable<ContactInfo> TextSearch(string searchText)
        {
            return Contacts.Where(c => !string.IsNullOrEmpty(c.PreferredNumber) && c.ResultHeader.ToLowerInvariant().Contains(searchText.ToLowerInvariant()));
        }

        /// <summary>
        /// Does a plain substring match on the raw stored numbers, so "123" matches "5512345" but
        /// not "55-12-345".
        /// </summary>
        private IEnumerable<ContactInfo> NumericSearch(string searchText)
        {
            return Contacts.Where(c =>
                (!string.IsNullOrEmpty(c.BusinessPhone) && c.BusinessPhone.Contains(searchText)) ||
                    (!string.IsNullOrEmpty(c.HomePhone) && c.HomePhone.Contains(searchText)) ||
                    (!string.IsNullOrEmpty(c.MobilePhone) && c.MobilePhone.Contains(searchText))
                    );
        }
    }
}
