/*
 * Adapts a contact record for data binding, computing once, at construction, a share scope with
 * display text and an ordered list of the contact's phone numbers. Every settable property goes
 * through Prism's SetProperty, which raises change notification only when the value differs, and
 * SelectedPage also keeps IsPageSelected in step.
 */
using Prism.Mvvm;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Community;
using DrameNix.Contracts.Contacts;
using DrameNix.Contracts.Pagination;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuabeVia.Components.Community.Contacts
{
    public class ContactInfoWrapper : BindableBase
    {
        private DrameNix.Common.Community.ContactInfo _contact;
        public DrameNix.Common.Community.ContactInfo Contact
        { 
            get => _contact;
            set => SetProperty(ref _contact, value);
        }
        public IContactInfo ContactInfo => Contact;

        private bool _isOwned;
        public bool IsOwned
        {
            get => _isOwned;
            set => SetProperty(ref _isOwned, value);
        }
        /// <summary>
        /// Computed on each read from IsOwned and Contact.CreatedBy; owned contacts get a "(Me) "
        /// prefix.
        /// </summary>
        public string OwnerName => IsOwned ? $"(Me) {Contact.CreatedBy}" : Contact.CreatedBy;

        /// <summary>
        /// Starts empty, so the description is never null before BuildSharedWithInformation runs.
        /// </summary>
        private string _shareTargetDescription = string.Empty;
 
        public ContactInfoWrapper(ContactInfo contactInfo, IPage page, bool isContactOwned)
        {
            Contact = contactInfo;
            // Backing fields are set directly, so no notifications fire during construction, yet
            // IsPageSelected still reflects whether a page was given.
            _selectedPage = page;
            _isPageSelected = _selectedPage != null;
            IsOwned = isContactOwned;

            // Both helpers read Contact, so they must come after it is assigned.
            SetupContactNumbers(contactInfo);

            BuildSharedWithInformation();
        }

       

        /// <summary>
        /// Picks the broadest share scope: firm-wide wins, then groups plus individuals, then
        /// either one alone, else Only Me. The sharing lists are read only when FirmShared is
        /// false, and must then be non-null.
        /// </summary>
        private void BuildSharedWithInformation()
        {
            ShareTarget = ContactShareTarget.OnlyMe;
            ShareTargetDescription = "Only Me";

            
            if (Contact.FirmShared)
            {
                ShareTarget = ContactShareTarget.EntireFirm;
                ShareTargetDescription = "Entire Firm";
            }
            else if (Contact.SharedToGroups.Count > 0 && Contact.SharedToUsers.Count > 0)
            {
                ShareTarget = ContactShareTarget.GroupsAndIndividuals;
                // The plural suffix is added only above one, e.g. 2 groups and 1 user give "2
                // Groups • 1 Individual".
                ShareTargetDescription = $"{Contact.SharedToGroups.Count} Group{(Contact.SharedToGroups.Count > 1 ? "s" : string.Empty)} • {Contact.SharedToUsers.Count} Individual{(Contact.SharedToUsers.Count > 1 ? "s" : string.Empty)}";
            }
            else if (Contact.SharedToGroups.Count > 0)
            {
                ShareTarget = ContactShareTarget.Groups;
                ShareTargetDescription = $"{Contact.SharedToGroups.Count} Group{(Contact.SharedToGroups.Count > 1 ? "s" : string.Empty)}";
            }
            else if (Contact.SharedToUsers.Count > 0)
            {
                ShareTarget = ContactShareTarget.Individuals;
                ShareTargetDescription = $"{Contact.SharedToUsers.Count} Individual{(Contact.SharedToUsers.Count > 1 ? "s" : string.Empty)}";
            }
        }

        private ContactShareTarget _shareTarget;
        public ContactShareTarget ShareTarget 
        { 
            get => _shareTarget;
            set => SetProperty(ref _shareTarget, value);
        }

        public string ShareTargetDescription
        {
            get => _shareTargetDescription;
            set => SetProperty(ref _shareTargetDescription, value);
        }

        private ObservableCollection<IContactNumber> _contactNumbers;
        public ObservableCollection<IContactNumber> ContactNumbers
        {
            get => _contactNumbers;
            set => SetProperty(ref _contactNumbers, value);
        }

        private IPage _selectedPage; 
        public IPage SelectedPage 
        {
            get => _selectedPage;
            set 
            {
                // IsPageSelected is refreshed only when the page actually changed.
                if (SetProperty(ref _selectedPage, value))
                {
                    IsPageSelected = value != null;
                }
            }
        }

        private bool _isExpanded;
        public bool IsExpanded {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        private bool _isPageSelected;
        public bool IsPageSelected
        {
            get => _isPageSelected;
            set => SetProperty(ref _isPageSelected, value);
        }

        /// <summary>
        /// Lists only non-empty phones, in business, home, mobile order, marking the one whose type
        /// matches PreferredPhoneType.
        /// </summary>
        private void SetupContactNumbers(ContactInfo contact)
        {
            var numbers = new System.Collections.Generic.List<ContactNumber>();

            if (!string.IsNullOrEmpty(contact.BusinessPhone))
            {
                numbers.Add(new ContactNumber(contact.BusinessPhone, PhoneNumberType.Business, contact.PreferredPhoneType == PhoneNumberType.Business));
            }
            if (!string.IsNullOrEmpty(contact.HomePhone))
            {
                numbers.Add(new ContactNumber(contact.HomePhone, PhoneNumberType.Home, contact.PreferredPhoneType == PhoneNumberType.Home));
            }
            if (!string.IsNullOrEmpty(contact.MobilePhone))
            {
                numbers.Add(new ContactNumber(contact.MobilePhone, PhoneNumberType.Mobile, contact.PreferredPhoneType == PhoneNumberType.Mobile));
            }

            // Sorting descending on the preferred flag moves the preferred number to the front,
            // and the sort is stable so the others keep their order; e.g. business and mobile with
            // mobile preferred give mobile, then business.
            ContactNumbers = new ObservableCollection<IContactNumber>(numbers.OrderByDescending(x => x.IsPreferred));
        }
    }
}
