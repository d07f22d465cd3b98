/*
 * Wraps an Outlook ContactItem and precomputes, at construction, what a directory search needs.
 * That is a lowercase name string to match against, flags for which phone numbers are present, and
 * a ContactInfo whose first and last names are filled even when only a full name is stored.
 * Nothing is recomputed if the contact changes later.
 */
using System.Linq;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.Core;
using Microsoft.Office.Interop.Outlook;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
    public class SearchableContactItem
    {
        public SearchableContactItem(ContactItem underlying)
        {
            Underlying = underlying;

            IsNameSearchAvailable = !string.IsNullOrEmpty(underlying.FirstName) ||
                                    !string.IsNullOrEmpty(underlying.LastName) ||
                                    !string.IsNullOrEmpty(underlying.FullName);

            // The term has the form "first last|full"; e.g. Ann, Lee, "Ann Lee" gives "ann lee|ann
            // lee", and a contact with only FullName "Bo Li" gives "bo li" with no separator. It
            // stays null when no name part is present.
            if (IsNameSearchAvailable)
            {
                FullNameSearchTerm = string.Empty;

                if (!string.IsNullOrEmpty(underlying.FirstName))
                {
                    FullNameSearchTerm = FullNameSearchTerm + underlying.FirstName.ToLowerInvariant();
                }

                if (!string.IsNullOrEmpty(FullNameSearchTerm)) FullNameSearchTerm = FullNameSearchTerm + " ";

                if (!string.IsNullOrEmpty(underlying.LastName))
                {
                    FullNameSearchTerm = FullNameSearchTerm + underlying.LastName.ToLowerInvariant();
                }

                if (!string.IsNullOrEmpty(FullNameSearchTerm)) FullNameSearchTerm = FullNameSearchTerm + "|";

                if (!string.IsNullOrEmpty(underlying.FullName))
                {
                    FullNameSearchTerm = FullNameSearchTerm + underlying.FullName.ToLowerInvariant();
                }
            }

            IsBusinessPhoneNumberAvailable = !string.IsNullOrWhiteSpace(underlying.BusinessTelephoneNumber);
            IsMobilePhoneNumberAvailable = !string.IsNullOrWhiteSpace(underlying.MobileTelephoneNumber);
            IsHomePhoneNumberAvailable = !string.IsNullOrWhiteSpace(underlying.HomeTelephoneNumber);

            GetFirstAndLastName(underlying, out var first, out var last);

            ContactInfo = BuildContactInfo(underlying, first, last);
        }

        private void GetFirstAndLastName(ContactItem contact, out string firstName, out string lastName)
        {
            firstName = contact.FirstName;
            lastName = contact.LastName;

            // The full name is split only when both name fields are null, and an empty string
            // counts as present. E.g. "Mary Ann Smith" gives first "Mary" and last "Ann Smith",
            // while "Cher" gives only a first name.
            if (contact.FullName == null || contact.FirstName != null || contact.LastName != null)
            {
                return;
            }

            var names = contact.FullName.Split(' ').ToList();

            firstName = names[0];

            if (names.Count <= 1)
            {
                return;
            }

            lastName = string.Join(" ", names.Skip(1));
        }

        private ContactInfo BuildContactInfo(ContactItem contact, string firstName, string lastName)
        {
            // ButtonLabel inserts the space even when a part is null, so first "Ann" with no last
            // name yields "Ann ".
            return new ContactInfo
            {
                FirstName = firstName,
                LastName = lastName,
                PreferredPhoneType = PhoneNumberType.Unknown,
                HomePhone = contact.HomeTelephoneNumber,
                MobilePhone = contact.MobileTelephoneNumber,
                BusinessPhone = contact.BusinessTelephoneNumber,
                ButtonLabel = firstName + " " + lastName
            };
        }

        public ContactItem Underlying { get; }

        public string FullNameSearchTerm { get; }

        public bool IsBusinessPhoneNumberAvailable { get; }

        public bool IsMobilePhoneNumberAvailable { get; }

        public bool IsHomePhoneNumberAvailable { get; }

        public bool IsNameSearchAvailable { get; }

        public ContactInfo ContactInfo { get; }
    }
}
