// Stands in for the DrameNix.Contracts.Contacts contact interface, which no part holds; written
// from ContactInfo in Community, which implements it, and from its callers (the contacts
// repository, the speed dials and their settings, the PBX and dial tone managers).
using System.Collections.Generic;
using DrameNix.Common.Components.Core;
using DrameNix.Common.DialPadState;

namespace DrameNix.Contracts.Contacts
{
    /// <summary>
    /// A directory contact: its names, phone numbers, sharing and how it shows as a speed dial.
    /// </summary>
    public interface IContactInfo : ISearchResult
    {
        long Id { get; }

        string Key { get; }

        string FirstName { get; set; }

        string LastName { get; set; }

        string FullName { get; }

        string Name { get; }

        string ResultHeader { get; }

        string CreatedBy { get; }

        string BusinessPhone { get; set; }

        string MobilePhone { get; set; }

        string HomePhone { get; set; }

        string UnknownPhone { get; set; }

        PhoneNumberType PreferredPhoneType { get; set; }

        string PreferredNumber { get; }

        string DefaultOutboundExtension { get; set; }

        bool AlwaysBoxOn { get; set; }

        string ButtonLabel { get; set; }

        List<string> BoxOnGroupBroadcasts { get; set; }

        bool FirmShared { get; }

        bool IsFavorite { get; }

        int DataVersion { get; set; }

        IEnumerable<long> SharedToUserIds { get; }

        IEnumerable<long> SharedToGroupIds { get; }

        PhoneNumberType GetPhoneType(string number);

        string GetPhoneNumber(PhoneNumberType phoneNumberType);

        bool IsMatchingPhoneNumber(string number);
    }
}
