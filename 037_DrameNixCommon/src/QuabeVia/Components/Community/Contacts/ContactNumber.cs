/*
 * Holds one phone contact entry as a Prism bindable model: a number, an optional PhoneNumberType
 * and a preferred flag. A change to PhoneType or PhoneNumber recomputes both the display text
 * ContactAsString and IsValid from the current pair, so the order in which the two are set does
 * not matter. PhoneType, PhoneNumber and IsPreferred are the DataMember properties;
 * DuplicatePhoneType and InvalidNumber are plain flags set from outside.
 */
using System.Runtime.Serialization;
using DrameNix.Common.Components.Core;
using Prism.Mvvm;

namespace QuabeVia.Components.Community.Contacts
{
    [DataContract]
    public class ContactNumber : BindableBase, IContactNumber
    {
        private bool               _duplicatePhoneType;
        private bool               _invalidNumberFormat;
        private bool               _isValid;
        private PhoneNumberType?   _phoneType;
        private string             _phoneNumber;
        private string             _contactAsString;
        private bool               _isPreferred;

        /// <summary>
        /// Leaves PhoneType null and IsValid false; ContactAsString stays null, not empty, until a
        /// PhoneType or PhoneNumber setter sees a real change.
        /// </summary>
        public ContactNumber()
        {
            
        }

        /// <summary>
        /// Goes through the setters, so ContactAsString and IsValid are already computed from the
        /// final number and type when construction ends.
        /// </summary>
        public ContactNumber(string number, PhoneNumberType type, bool preferred)
        {
            PhoneNumber = number;
            PhoneType = type;
            IsPreferred = preferred;
        }

        #region public properties

        [DataMember]
        public PhoneNumberType? PhoneType
        {
            get => _phoneType;
            set
            {
                if (SetProperty(ref _phoneType, value))
                {
                    ContactAsString = CreateContactAsString(PhoneType, PhoneNumber);
                    // Unknown still counts as a type here, so a number with PhoneType Unknown is
                    // valid while its ContactAsString is empty.
                    IsValid         = string.IsNullOrWhiteSpace(PhoneNumber) == false && PhoneType.HasValue;
                }
            }
        }

        [DataMember]
        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (SetProperty(ref _phoneNumber, value))
                {
                    ContactAsString = CreateContactAsString(PhoneType, PhoneNumber);
                    IsValid         = string.IsNullOrWhiteSpace(PhoneNumber) == false && PhoneType.HasValue;
                }
            }
        }

        public bool IsValid
        {
            get => _isValid;
            private set => SetProperty(ref _isValid, value);
        }

        [DataMember]
        public bool IsPreferred
        {
            get => _isPreferred;
            set => SetProperty(ref _isPreferred, value);
        }

        public bool DuplicatePhoneType
        {
            get => _duplicatePhoneType;
            set => SetProperty(ref _duplicatePhoneType, value);
        }

        public string ContactAsString
        {
            get => _contactAsString;
            private set => SetProperty(ref _contactAsString, value);
        }

        public bool InvalidNumber
        {
            get => _invalidNumberFormat;
            set => SetProperty(ref _invalidNumberFormat, value);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns empty for a null or Unknown type or a null or empty number; otherwise the number
        /// followed by the enum member name in parentheses, e.g. "123" with type X gives "123 (X)".
        /// </summary>
        private string CreateContactAsString(PhoneNumberType? numberType, string phoneNumber)
        {
            if (numberType.HasValue == false                   ||
                numberType.Value    == PhoneNumberType.Unknown ||
                string.IsNullOrEmpty(phoneNumber))
            {
                return string.Empty;
            }

            return $"{phoneNumber} ({numberType})";
        }

        #endregion
    }
}
