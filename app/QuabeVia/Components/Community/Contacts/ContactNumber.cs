/*
 * Holds one editable phone row: a number, an optional type and a preferred flag. It keeps a
 * display string and a validity flag in step whenever the number or type changes.
 * DuplicatePhoneType and InvalidNumber are plain settable flags left to the owning form's
 * validation.
 */
using DalbeDex.Common.Models;
using Prism.Mvvm;
using System;
using System.Runtime.Serialization;
using DrameNix.Common.Components.Core;

namespace QuabeVia.Components.Community.Contacts
{
	[DataContract]
	public class ContactNumber : BindableBase, IContactNumber
	{
		public ContactNumber() { }

		public ContactNumber(string number, PhoneNumberType type, bool preferred)
		{
			PhoneNumber = number;
			PhoneType = type;
			IsPreferred = preferred;
		}

		private bool _duplicatePhoneType;
		private bool _invalidNumberFormat;
		private bool _isValid;
		private PhoneNumberType? _phoneType;
		private string _phoneNumber;
		private string _contactAsString;
		private bool _isPreferred;

        [DataMember]
		public PhoneNumberType? PhoneType
		{
			get { return _phoneType; }
			set
			{
				// Derived values are recomputed only when the value actually changes. A row is
				// valid when it has a type and a non-blank number.
				if (SetProperty(ref _phoneType, value))
				{
					ContactAsString = CreateContactAsString(PhoneType, PhoneNumber);
					IsValid = !string.IsNullOrWhiteSpace(PhoneNumber) && PhoneType.HasValue;
				}
			}
		}

        [DataMember]
		public string PhoneNumber
		{
			get { return _phoneNumber; }
			set
			{
				if (SetProperty(ref _phoneNumber, value))
				{
					ContactAsString = CreateContactAsString(PhoneType, PhoneNumber);
					IsValid = !string.IsNullOrWhiteSpace(PhoneNumber) && PhoneType.HasValue;
				}
			}
		}

		public bool IsValid
		{
			get { return _isValid; }
			private set { SetProperty(ref _isValid, value); }
		}

        [DataMember]
		public bool IsPreferred
		{
			get { return _isPreferred; }
			set { SetProperty(ref _isPreferred, value); }
		}

		public bool DuplicatePhoneType
		{
			get { return _duplicatePhoneType; }
			set { SetProperty(ref _duplicatePhoneType, value); }
		}

		public string ContactAsString
		{
			get { return _contactAsString; }
			private set { SetProperty(ref _contactAsString, value); }
		}

		public bool InvalidNumber
		{
			get { return _invalidNumberFormat; }
			set { SetProperty(ref _invalidNumberFormat, value); }
		}

		private string CreateContactAsString(PhoneNumberType? numberType, string phoneNumber)
		{
			// Empty when the type is missing, is Route, or the number is empty; otherwise the
			// number followed by the enum name in brackets, for example "0123" with Cell gives
			// "0123 (Cell)".
			return !numberType.HasValue || numberType == PhoneNumberType.Route || String.IsNullOrEmpty(phoneNumber) ? string.Empty : $"{phoneNumber} ({numberType})";
		}
	}
}
