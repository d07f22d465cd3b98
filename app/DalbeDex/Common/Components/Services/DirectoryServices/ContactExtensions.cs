/*
 * Extension helpers for contacts. They cover duplicate filtering against search results by phone
 * number, choosing a fallback preferred phone type and a digits-only check. They also map contacts
 * to request DTOs for create, update, speed-dial update, share and delete. Each DTO mapper has a
 * non-extension overload taking ContactInfo that casts it to IContactInfo and delegates, so both
 * entry points build the same DTO.
 */
using DrameNix.Common.Community;
using DrameNix.Common.Components.Core;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrameNix.Contracts.Contacts;
using System.Collections.Generic;
using System.Linq;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
    public static class ContactExtensions
    {
        /// <summary>
        /// True when any ContactInfo in the filter matches this contact's preferred number; items
        /// of other types are ignored, and an empty filter gives false.
        /// </summary>
        public static bool ShouldBeFilteredOut(this ContactInfo contact, IEnumerable<ISearchResult> filter)
        {
            return filter
                .OfType<ContactInfo>()
                .Any(f => f.IsMatchingPhoneNumber(contact.PreferredNumber));
        }

        /// <summary>
        /// Same check for the other ContactInfo type; each overload compares only against filter
        /// items of its own type.
        /// </summary>
        public static bool ShouldBeFilteredOut(this DalbeDex.Common.Models.ContactInfo contact, IEnumerable<ISearchResult> filter)
        {
            return filter.OfType<DalbeDex.Common.Models.ContactInfo>().Any(f => f.IsMatchingPhoneNumber(contact.PreferredNumber));
        }

        /// <summary>
        /// Returns false and changes nothing when all three numbers are blank, otherwise true. Only
        /// a Business preference is adjusted: with no business number it falls back to Mobile, then
        /// Home. Example: business and mobile blank, home set gives Home. Other preferred types are
        /// kept even if their number is blank.
        /// </summary>
        public static bool SetPreferredPhoneType(this ContactInfo contact)
        {
            if (string.IsNullOrWhiteSpace(contact.BusinessPhone) && string.IsNullOrWhiteSpace(contact.MobilePhone) && string.IsNullOrWhiteSpace(contact.HomePhone))
                return false;
            // calling card don't specify preferred type
            if (contact.PreferredPhoneType == PhoneNumberType.Business)
            {
                var preferredPhoneType = PhoneNumberType.Business;
                if (string.IsNullOrWhiteSpace(contact.BusinessPhone))
                {
                    if (!string.IsNullOrWhiteSpace(contact.MobilePhone))
                        preferredPhoneType = PhoneNumberType.Mobile;
                    else if (!string.IsNullOrWhiteSpace(contact.HomePhone))
                        preferredPhoneType = PhoneNumberType.Home;
                }
                contact.PreferredPhoneType = preferredPhoneType;
            }
            return true;
        }

        /// <summary>
        /// Null or empty gives false, and signs or separators fail, so "+1" is not numeric;
        /// char.IsDigit also accepts non-ASCII decimal digits.
        /// </summary>
        public static bool IsNumeric(this string searchText)
        {
            return !string.IsNullOrEmpty(searchText) && searchText.All(char.IsDigit);
        }

        /// <summary>
        /// BusinessPhone maps to OfficePhone and the preferred type to its enum integer. The share
        /// id collections are copied into new lists by ToList, and a null outbound extension
        /// becomes an empty string.
        /// </summary>
        public static ContactPostDto AsPostDto(this IContactInfo contact)
            => new ContactPostDto
            {
                FirstName = contact.FirstName,
                LastName = contact.LastName,
                MobilePhone = contact.MobilePhone,
                OfficePhone = contact.BusinessPhone,
                HomePhone = contact.HomePhone,
                PreferredPhone = (int)contact.PreferredPhoneType,
                SharedUserIds = contact.SharedToUserIds.ToList(),
                SharedGroupIds = contact.SharedToGroupIds.ToList(),
                FirmShared = contact.FirmShared,
                DefaultOutboundExtension = contact.DefaultOutboundExtension ?? string.Empty,
                BoxOnGroupBroadcasts = contact.BoxOnGroupBroadcasts,
                ButtonLabel = contact.ButtonLabel
            };

        public static ContactPostDto AsPostDto(ContactInfo contact) => AsPostDto((IContactInfo) contact);

        /// <summary>
        /// Carries Id and DataVersion with the name and phone fields only; sharing and speed-dial
        /// settings go through their own DTOs.
        /// </summary>
        public static ContactPutDto AsPutDto(this IContactInfo contact)
            => new ContactPutDto
            {
                Id = contact.Id,
                FirstName = contact.FirstName,
                LastName = contact.LastName,
                MobilePhone = contact.MobilePhone,
                OfficePhone = contact.BusinessPhone,
                HomePhone = contact.HomePhone,
                PreferredPhone = (int)contact.PreferredPhoneType,
                DataVersion = contact.DataVersion
            };

        public static ContactPutDto AsPutDto(ContactInfo contact) => AsPutDto((IContactInfo)contact);

        /// <summary>
        /// Sends only Id and speed-dial settings, with a null outbound extension sent as an empty
        /// string.
        /// </summary>
        public static ContactSpeedDialPutDto AsSpeedDialPutDto(this IContactInfo contact)
            => new ContactSpeedDialPutDto
            {
                Id = contact.Id,
                DefaultOutboundExtension = contact.DefaultOutboundExtension ?? string.Empty,
                AlwaysBoxOn = contact.AlwaysBoxOn,
                BoxOnGroupBroadcasts = contact.BoxOnGroupBroadcasts,
                ButtonLabel = contact.ButtonLabel
            };

        public static ContactSpeedDialPutDto AsSpeedDialPutDto(ContactInfo contact) => AsSpeedDialPutDto((IContactInfo)contact);

        /// <summary>
        /// The contact supplies only Id; the id lists are placed in the DTO as given, not copied.
        /// </summary>
        public static ContactSharePutDto AsSharePutDto(this IContactInfo contact, List<long> sharedToUserIds, List<long> sharedToGroupIds)
            => new ContactSharePutDto
            {
                Id = contact.Id,
                AddUserIds = sharedToUserIds,
                AddGroupIds = sharedToGroupIds
            };

        public static ContactSharePutDto AsSharePutDto(ContactInfo contact, List<long> sharedToUserIds, List<long> sharedToGroupIds) 
            => AsSharePutDto((IContactInfo)contact, sharedToUserIds, sharedToGroupIds);

        /// <summary>
        /// Deletion needs only the contact Id.
        /// </summary>
        public static ContactDeleteDto AsDeleteDto(this IContactInfo contact) => new ContactDeleteDto {Id = contact.Id};

        public static ContactDeleteDto AsDeleteDto(ContactInfo contact) => AsDeleteDto((IContactInfo)contact);
    }
}
