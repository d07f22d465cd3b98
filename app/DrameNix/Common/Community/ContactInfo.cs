/*
 * Holds one contact as a bindable record that also serves as a search result. Setters raise change
 * notifications, and setters of source fields also announce the values derived from them. First
 * and last name rebuild FullName, which feeds Name and ResultHeader; the three phone fields and
 * PreferredPhoneType refresh PreferredNumber; Id refreshes Key. Phone lookups map between a number
 * and one of the work, mobile and home fields, with UnknownPhone as the fallback.
 */
namespace DrameNix.Common.Community
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Components.Core;
    using Common.DialPadState;
    using Common.Models;
    using Contracts.Contacts;
    using Prism.Mvvm;

    public class ContactInfo : BindableBase, IContactInfo, ISearchResult, IMultiActionSearchToggle
    {
        private long _id;

        private string _defaultOutboundExtension;

        private bool _alwaysBoxOn;

        private int _firmId;

        private int _version;

        private int _messageVersion;

        private bool _isFavorite;

        private bool _isOutlook;

        private LeftRightSearchActions _currentLrSearchAction;

        private DateTime _lastModified;

        private bool _firmShared;

        private int _dataVersion;

        private PhoneNumberType _preferredPhoneType;

        public DateTime LastModified
        {
            get => _lastModified;
            set => this.SetProperty(ref _lastModified, value);
        }

        public string CreatedBy
        {
            get => _createdBy;
            set => this.SetProperty(ref _createdBy, value);
        }

        public string ModifiedBy
        {
            get => _modifiedBy;
            set => this.SetProperty(ref _modifiedBy, value);
        }

        public bool FirmShared
        {
            get => _firmShared;
            set => this.SetProperty(ref _firmShared, value);
        }

        public int DataVersion
        {
            get => _dataVersion;
            set => this.SetProperty(ref _dataVersion, value);
        }

        public List<SharedContactUser> SharedToUsers
        {
            get => _sharedToUsers;
            set
            {
                // Stores a new list sorted by name rather than the caller's list, so later edits
                // to the passed list are not seen here; a null value throws from OrderBy before
                // anything is stored.
                var sorted = value.OrderBy(x => x.Name).ToList();
                this.SetProperty(ref _sharedToUsers, sorted);
            }
        }

        public List<SharedContactGroup> SharedToGroups
        {
            get => _sharedToGroups;
            set
            {
                // As for users, groups are kept sorted by name in a new list, and a null value
                // throws.
                var sorted = value.OrderBy(x => x.Name).ToList();
                this.SetProperty(ref _sharedToGroups, sorted);
            }
        }

        public long Id
        {
            get => _id;
            set
            {
                this.SetProperty(ref _id, value);
                // Key is built from Id, so it is announced here; this runs even when the value did
                // not change.
                RaisePropertyChanged(nameof(Key));
            }
        }

        public string FirstName
        {
            get => _firstName;
            set
            {
                // FullName is rebuilt only when the first name really changed, since SetProperty
                // returns false for an equal value.
                if (this.SetProperty(ref _firstName, value))
                {
                    UpdateFullName();
                }
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                if (this.SetProperty(ref _lastName, value))
                {
                    UpdateFullName();
                }
            }
        }

        public string BusinessPhone
        {
            get => _businessPhone;
            set
            {
                if (this.SetProperty(ref _businessPhone, value))
                {
                    // PreferredNumber may read this field, so it is announced whenever the
                    // business number changes, whatever the preferred type is.
                    RaisePropertyChanged(nameof(PreferredNumber));
                }
            }
        }

        public string MobilePhone
        {
            get => _mobilePhone;
            set
            {
                if (this.SetProperty(ref _mobilePhone, value))
                {
                    RaisePropertyChanged(nameof(PreferredNumber));
                }
            }
        }

        public string HomePhone
        {
            get => _homePhone;
            set
            {
                if (this.SetProperty(ref _homePhone, value))
                {
                    RaisePropertyChanged(nameof(PreferredNumber));
                }
            }
        }

        public string DefaultOutboundExtension
        {
            get => _defaultOutboundExtension;
            set => this.SetProperty(ref _defaultOutboundExtension, value);
        }

        /// <summary>
        /// Projects the current SharedToUsers lazily, so enumerating it later reflects whatever
        /// list is assigned by then.
        /// </summary>
        public IEnumerable<long> SharedToUserIds => SharedToUsers.Select(u => u.Id);

        public IEnumerable<long> SharedToGroupIds => SharedToGroups.Select(g => g.Id);

        public PhoneNumberType PreferredPhoneType
        {
            get => _preferredPhoneType;
            set
            {
                if (this.SetProperty(ref _preferredPhoneType, value))
                {
                    // Changing the type can switch PreferredNumber to another field and can flip
                    // HasPreferredPhoneType, so both are announced.
                    RaisePropertyChanged(nameof(PreferredNumber));
                    RaisePropertyChanged(nameof(HasPreferredPhoneType));
                }
            }
        }

        public bool AlwaysBoxOn
        {
            get => _alwaysBoxOn;
            set => this.SetProperty(ref _alwaysBoxOn, value);
        }

        public string ButtonLabel
        {
            get => _buttonLabel;
            set
            {
                if (this.SetProperty(ref _buttonLabel, value))
                {
                    // A non-empty ButtonLabel takes precedence over FullName in Name and
                    // ResultHeader, so both are announced when it changes.
                    RaisePropertyChanged(nameof(Name));
                    RaisePropertyChanged(nameof(ResultHeader));
                }
            }
        }

        public List<string> BoxOnGroupBroadcasts
        {
            get => _boxOnGroupBroadcasts;
            set => this.SetProperty(ref _boxOnGroupBroadcasts, value);
        }

        public int FirmId
        {
            get => _firmId;
            set => this.SetProperty(ref _firmId, value);
        }

        public string UserName
        {
            get => _userName;
            set => this.SetProperty(ref _userName, value);
        }

        public int Version
        {
            get => _version;
            set => this.SetProperty(ref _version, value);
        }

        public int MessageVersion
        {
            get => _messageVersion;
            set => this.SetProperty(ref _messageVersion, value);
        }

        public string UnknownPhone
        {
            get => _unknownPhone;
            set => this.SetProperty(ref _unknownPhone, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => this.SetProperty(ref _isFavorite, value);
        }

        public bool IsOutlook
        {
            get => _isOutlook;
            set => this.SetProperty(ref _isOutlook, value);
        }

        public string FullName
        {
            get => _fullName;
            private set
            {
                if (this.SetProperty(ref _fullName, value))
                {
                    // Name and ResultHeader fall back to FullName when ButtonLabel is empty.
                    RaisePropertyChanged(nameof(Name));
                    RaisePropertyChanged(nameof(ResultHeader));
                }
            }
        }

        /// <summary>
        /// Text form of Id, e.g. Id 42 gives Key "42".
        /// </summary>
        public string Key => $"{Id}";

        /// <summary>
        /// Only a null or empty ButtonLabel falls back to FullName; a label of spaces still counts
        /// as a label here.
        /// </summary>
        public string Name => !string.IsNullOrEmpty(ButtonLabel) ? ButtonLabel : FullName;

        public int SortPriority => 9;

        public string ResultHeader => !string.IsNullOrEmpty(ButtonLabel) ? ButtonLabel : FullName;

        public bool IsSelectable => true;

        public bool CanSearchResultToggle => false;

        public LeftRightSearchActions CurrentLRSearchAction
        {
            get => _currentLrSearchAction;
            set => this.SetProperty(ref _currentLrSearchAction, value);
        }

        /// <summary>
        /// When PreferredPhoneType is Invalid or any type other than work, mobile or home,
        /// GetPhoneNumber returns UnknownPhone.
        /// </summary>
        public string PreferredNumber => GetPhoneNumber(PreferredPhoneType);

        public bool HasPreferredPhoneType => PreferredPhoneType != PhoneNumberType.Invalid;

        /// <summary>
        /// Checks business, mobile and home in that order through IsSameNumber and returns the
        /// first match, so a number stored in two fields reports Work before Mobile or Home. No
        /// match gives Invalid, and UnknownPhone is not consulted.
        /// </summary>
        public PhoneNumberType GetPhoneType(string number)
        {
            if (BusinessPhone.IsSameNumber(number))
            {
                return PhoneNumberType.Work;
            }

            if (MobilePhone.IsSameNumber(number))
            {
                return PhoneNumberType.Mobile;
            }

            if (HomePhone.IsSameNumber(number))
            {
                return PhoneNumberType.Home;
            }

            return PhoneNumberType.Invalid;
        }

        public string GetPhoneNumber(PhoneNumberType phoneNumberType)
        {
            return phoneNumberType switch
            {
                PhoneNumberType.Work => BusinessPhone,
                PhoneNumberType.Mobile => MobilePhone,
                PhoneNumberType.Home => HomePhone,
                _ => UnknownPhone
            };
        }

        /// <summary>
        /// Unlike GetPhoneType this uses exact string equality and also checks UnknownPhone, so
        /// differently formatted numbers do not match, and an empty string matches any field still
        /// at its empty default.
        /// </summary>
        public bool IsMatchingPhoneNumber(string number)
        {
            return (number == HomePhone) || (number == BusinessPhone) || (number == MobilePhone) || (number == UnknownPhone);
        }

        /// <summary>
        /// Uses whichever name is non-blank and joins both with one space when both are set.
        /// FirstName "First" and LastName "Last" give "First Last", and a blank LastName gives
        /// "First"; a blank FirstName gives LastName as it is, even if that is blank too.
        /// </summary>
        private void UpdateFullName()
        {
            FullName = string.IsNullOrWhiteSpace(FirstName)
                ? LastName
                : string.IsNullOrWhiteSpace(LastName)
                    ? FirstName
                    : $"{FirstName} {LastName}";
        }

        /// <summary>
        /// Names and phones start as empty strings, so a new contact has an empty FullName and an
        /// empty PreferredNumber.
        /// </summary>
        private string _firstName = string.Empty;

        private string _lastName = string.Empty;

        private string _businessPhone = string.Empty;

        private string _mobilePhone = string.Empty;

        private string _homePhone = string.Empty;

        private string _buttonLabel = string.Empty;

        private string _userName = string.Empty;

        private string _fullName = string.Empty;

        private string _unknownPhone = string.Empty;

        private List<string> _boxOnGroupBroadcasts = new List<string>();
        private string _createdBy = string.Empty;

        private string _modifiedBy = string.Empty;

        /// <summary>
        /// The shared lists start empty, so SharedToUserIds and SharedToGroupIds yield nothing on a
        /// new contact.
        /// </summary>
        private List<SharedContactUser> _sharedToUsers = new List<SharedContactUser>();

        private List<SharedContactGroup> _sharedToGroups = new List<SharedContactGroup>();
    }
}
