/*
 * Declares one phone number entry of a contact, with a nullable type, preferred, duplicate-type
 * and invalid-number flags, a string form and an overall IsValid check.
 */
using DalbeDex.Common.Models;
using DrameNix.Common.Components.Core;

namespace QuabeVia.Components.Community.Contacts
{
    public interface IContactNumber
    {
        /// <summary>
        /// Nullable, so an entry can exist before its type is chosen.
        /// </summary>
        PhoneNumberType? PhoneType { get; set; }

        string PhoneNumber { get; set; }

        bool IsPreferred { get; set; }

        bool DuplicatePhoneType { get; set; }

        bool InvalidNumber { get; set; }

        string ContactAsString { get; }

        bool IsValid { get; }
    }
}
