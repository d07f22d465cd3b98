/*
 * Helpers for contact searches. One checks whether a contact's preferred number already appears
 * among the contact results, one picks a preferred phone type from whichever numbers are filled
 * in, and one tests whether search text is made only of digits.
 */
using System.Collections.Generic;
using System.Linq;
using DalbeDex.Common.Models;
using DrameNix.Common.DialPadState;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
    public static class ContactExtensions
    {
        public static bool ShouldBeFilteredOut(this ContactInfo contact, IEnumerable<ISearchResult> filter)
        {
            // Results that are not contacts are skipped, so an empty filter, or one with no
            // contact entries, gives false.
            return filter.OfType<ContactInfo>().Any(f => f.IsMatchingPhoneNumber(contact.PreferredNumber));
        }

        /// <summary>
        /// Will attempt to set a preferred phone type based on what number is present.
        /// Returns false if there is no numbers available
        /// </summary>
        /// <param name="contact"></param>
        /// <returns></returns>
        public static bool SetPreferredPhoneType(this ContactInfo contact)
        {
            if (string.IsNullOrWhiteSpace(contact.BusinessPhone)
                && string.IsNullOrWhiteSpace(contact.MobilePhone)
                && string.IsNullOrWhiteSpace(contact.HomePhone))
            {
                return false;
            }

            // Only an Unknown type is changed; a type already chosen is kept even if its number is
            // blank, and true is still returned.
            switch (contact.PreferredPhoneType)
            {
                case (PhoneNumberType.Unknown):
                    var enumVal = PhoneNumberType.Business;

                    // Business wins when present, then Mobile, then Home; with Business blank and
                    // Mobile filled in, the type becomes Mobile.
                    if (string.IsNullOrWhiteSpace(contact.BusinessPhone))
                    {
                        if (!string.IsNullOrWhiteSpace(contact.MobilePhone))
                            enumVal = PhoneNumberType.Mobile;
                        else if (!string.IsNullOrWhiteSpace(contact.HomePhone))
                            enumVal = PhoneNumberType.Home;
                    }

                    contact.PreferredPhoneType = enumVal;
                    break;
            }

            return true;
        }

        public static bool IsNumeric(this string searchText)
        {
            // Null or empty text is not numeric; char.IsDigit also accepts non-ASCII decimal
            // digits, while a sign, space or separator makes the result false.
            if (!string.IsNullOrEmpty(searchText))
                return searchText.All(char.IsDigit);

            return false;
        }
    }
}
