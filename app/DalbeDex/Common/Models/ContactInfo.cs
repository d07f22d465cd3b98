/*
 * A bindable contact record used for button boards and search results. Phone numbers are kept per
 * type (business, mobile, home and unknown), and the preferred type picks which one
 * PreferredNumber returns. Display text falls back from ButtonLabel to a FullName built from the
 * first and last names. Setters go through Prism's SetProperty and then raise change notifications
 * for dependent computed properties such as Key, Name, ResultHeader and PreferredNumber, so bound
 * views refresh them.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using Prism.Mvvm;
using System.Collections.Generic;
using DrameNix.Common.Components.Core;

namespace DalbeDex.Common.Models
{
    public class ContactInfo : BindableBase, IPbxButtonBoardItem, IPbxButtonBoardPreferredExtension, ISearchResult, IMultiActionSearchToggle
    {
        private long _id;

        private string _firstName;
        private string _lastName;
        private string _homePhone;
        private string _mobilePhone;
        private string _businessPhone;
        private string _defaultOutboundExtension;
        private string _unknownPhone;
        private bool _isFavorite;
        private bool _isFromCallHistory;
        private PhoneNumberType _preferredPhoneType;
        private string _buttonLabel;
        private bool _isOutlook;
        private string _fullName;

        public ContactInfo()
        {
            // Starting with an empty list lets callers add entries to a fresh instance without a
            // null check.
            BoxOnGroupBroadCasts = new List<string>();
        }

        public bool CanSearchResultToggle => false;
        public IList<string> BoxOnGroupBroadCasts { get; set; }

        private LeftRightSearchActions _currentLRSearchAction;

        public LeftRightSearchActions CurrentLRSearchAction
        {
            get => _currentLRSearchAction;
            set => SetProperty(ref _currentLRSearchAction, value);
        }

        public long Id
        {
            get => _id;
            set
            {
                SetProperty(ref _id, value);

                // Key is the string form of Id, so its change is raised too. This happens on every
                // set, even when SetProperty found the value unchanged.
                RaisePropertyChanged(nameof(Key));
            }
        }

        public string ButtonLabel
        {
            get => _buttonLabel;
            set
            {
                // Name is raised only when the label actually changes, since Name prefers a
                // non-empty label over FullName.
                if (SetProperty(ref _buttonLabel, value))
                {
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }
        public string FirstName
        {
            get => _firstName;
            set
            {
                if (SetProperty(ref _firstName, value))
                {
                    // Changing either name part rebuilds FullName, whose setter in turn notifies
                    // Name and ResultHeader.
                    FullName = CreateFullName();
                }
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                if (SetProperty(ref _lastName, value))
                {
                    FullName = CreateFullName();
                }
            }
        }


        public string HomePhone
        {
            get => _homePhone;
            set
            {
                SetProperty(ref _homePhone, value);
                // PreferredNumber may read this phone, so it is re-announced on every set; the
                // mobile and business setters do the same.
                RaisePropertyChanged(nameof(PreferredNumber));
            }
        }

        public string MobilePhone
        {
            get => _mobilePhone;

            set
            {
                SetProperty(ref _mobilePhone, value);
                RaisePropertyChanged(nameof(PreferredNumber));
            }
        }

        public string BusinessPhone
        {
            get => _businessPhone;

            set
            {
                SetProperty(ref _businessPhone, value);
                RaisePropertyChanged(nameof(PreferredNumber));
            }
        }

        public string DefaultOutboundExtension
        {
            get => _defaultOutboundExtension;

            set => SetProperty(ref _defaultOutboundExtension, value);
        }

        public string UnknownPhone
        {
            get => _unknownPhone;
            set => SetProperty(ref _unknownPhone, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        public PhoneNumberType PreferredPhoneType
        {
            get => _preferredPhoneType;
            set
            {
                SetProperty(ref _preferredPhoneType, value);
                // PreferredNumber and HasPreferredPhoneType both depend on the type, so both are
                // announced.
                RaisePropertyChanged(nameof(PreferredNumber));
                RaisePropertyChanged(nameof(HasPreferredPhoneType));
            }
        }

        public string PreferredNumber => GetPhoneNumber(PreferredPhoneType);

        public bool IsFromCallHistory
        {
            get => _isFromCallHistory;
            set => SetProperty(ref _isFromCallHistory, value);
        }

        public PhoneNumberType GetPhoneType(string number)
        {
            // Business is checked before mobile and home, so a number stored under several types
            // reports Business. UnknownPhone is never compared, and no match gives Unknown.
            var result = PhoneNumberType.Unknown;

            if (DrameNix.Common.Models.PhoneStringExtensions.IsSameNumber(BusinessPhone, number))
            {
                result = PhoneNumberType.Business;
            }
            else if (DrameNix.Common.Models.PhoneStringExtensions.IsSameNumber(MobilePhone, number))
            {
                result = PhoneNumberType.Mobile;
            }
            else if (DrameNix.Common.Models.PhoneStringExtensions.IsSameNumber(HomePhone, number))
            {
                result = PhoneNumberType.Home;
            }

            return result;
        }

        public string GetPhoneNumber(PhoneNumberType phoneNumberType)
        {
            string ret;

            // Any type other than Business, Mobile or Home, including Unknown, returns
            // UnknownPhone. For example, PreferredPhoneType Home with HomePhone "555" makes
            // PreferredNumber "555".
            switch (phoneNumberType)
            {
                case PhoneNumberType.Business:
                    ret = BusinessPhone;
                    break;
                case PhoneNumberType.Mobile:
                    ret = MobilePhone;
                    break;
                case PhoneNumberType.Home:
                    ret = HomePhone;
                    break;
                default:
                    ret = UnknownPhone;
                    break;
            }

            return ret;
        }

        public string Key => Id.ToString();
        public string Name => string.IsNullOrEmpty(ButtonLabel) ? FullName : ButtonLabel;

        /// <summary>
        /// Starts with the label and a space, then adds one line per non-empty phone. For example,
        /// label "Ann" with only mobile "555" gives "Ann " followed by a new line reading
        /// "MobilePhone: 555".
        /// </summary>
        public string ToolTip => ButtonLabel + " " +
                                 (string.IsNullOrEmpty(BusinessPhone) ? "" : "\nBusinessPhone: " + BusinessPhone) +
                                 (string.IsNullOrEmpty(MobilePhone) ? "" : "\nMobilePhone: " + MobilePhone) +
                                 (string.IsNullOrEmpty(HomePhone) ? "" : "\nHomePhone: " + HomePhone);

        public bool HasPreferredPhoneType => PreferredPhoneType != PhoneNumberType.Unknown;

        public bool IsMatchingPhoneNumber(string number)
        {
            // Uses plain string equality on all four numbers, UnknownPhone included. GetPhoneType
            // differs: it matches through IsSameNumber and skips UnknownPhone.
            return number == HomePhone || number == BusinessPhone || number == MobilePhone || number == UnknownPhone;
        }

        public int SortPriority => 9;
        public string ResultHeader => string.IsNullOrEmpty(ButtonLabel) ? FullName : ButtonLabel;
        public bool IsSelectable => true;

        public bool IsOutlook
        {
            get => _isOutlook;
            set => SetProperty(ref _isOutlook, value);
        }

        private bool _alwaysBoxOn;
        public bool AlwaysBoxOn
        {
            get => _alwaysBoxOn;
            set => SetProperty(ref _alwaysBoxOn, value);
        }

        public string FullName
        {
            get => _fullName;
            set
            {
                if (SetProperty(ref _fullName, value))
                {
                    // Name and ResultHeader fall back to FullName when ButtonLabel is empty.
                    RaisePropertyChanged(nameof(Name));
                    RaisePropertyChanged(nameof(ResultHeader));
                }
            }
        }

        public string CreateFullName()
        {
            // A blank first name returns LastName as stored, which may itself be blank. For
            // example, "Ann" and "Lee" give "Ann Lee", while "Ann" with a null last name gives
            // "Ann".
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                return LastName;
            }
            if (string.IsNullOrWhiteSpace(LastName))
            {
                return FirstName;
            }
            return FirstName + " " + LastName;
        }

        /// <summary>
        /// Creates a new Object that is a copy of the current instance.
        /// Expected to be shallow copy. 
        /// </summary>
        /// <returns>A new Object that is a copy of this instance.</returns>
        public object Clone()
        {
            // The clone shares the BoxOnGroupBroadCasts list with the original, so an entry added
            // through either one is visible through both.
            return MemberwiseClone();
        }
    }
}
