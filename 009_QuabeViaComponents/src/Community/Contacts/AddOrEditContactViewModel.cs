/*
 * Backs a form that creates or edits a contact: first and last name, up to three typed phone
 * numbers with one marked preferred, an outbound line and an optional speed-dial page. OnLoaded
 * fills the form, blank or from the repository, and then snapshots the serialized form state.
 * CanSave enables saving only when the names and at least one number are acceptable and the
 * current state differs from that snapshot. SaveAsync flags bad numbers, maps the form onto a
 * ContactInfo and adds or updates it, with speed-dial and call-history side effects. OnUnloaded
 * asks before discarding unsaved edits, then resets the form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Contracts.DirectoryServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Controls.AutoComplete;
using DrameNix.Common.Events;
using DrameNix.Common.Services;
using QuabeVia.Components.ExtensionAppearances;
using Newtonsoft.Json;
using Prism.Commands;

namespace QuabeVia.Components.Community.Contacts
{
	/// <summary>
	/// With [DataContract], Json.NET serializes only [DataMember] properties, so the change
	/// snapshot covers preferred line, names, numbers and selected page, but not commands or flags.
	/// </summary>
	[DataContract]
	public class AddOrEditContactViewModel : DirtySelectableViewModelBase, IAddOrEditContactViewModel
	{
		private readonly System.Windows.Threading.Dispatcher _dispatcher;
		private string _pageTitle;
		private string _firstName;
		private string _lastName;
		/// <summary>
		/// JSON snapshot taken at the end of OnLoaded; CanSave and Prompt compare the current state
		/// against it to detect edits.
		/// </summary>
		private string _dataOnLoad;
		private bool _canDelete;
		private string _preferredLine;
		
		private ObservableCollection<IContactNumber> _contactNumbers;
		
		private readonly IContactsRepository _contactRepository;
		private readonly ICallHistoryService _callHistoryService;
		
		private ObservableCollection<IConnectionPage> _availablePages;
		
		private bool _isNewContact;
		private readonly IPaginationService _paginationService;
		private IConnectionPage _selectedPage;
		private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManager;
		private readonly IDialogService _dialogService;
		/// <summary>
		/// Set after a successful save so OnUnloaded skips the unsaved-changes prompt; reset to
		/// false at the end of OnLoaded.
		/// </summary>
		private bool _isSaved;

		/// <summary>
		/// Null means a new contact; a value selects the stored contact to edit and is read by
		/// OnLoaded, MapContactInfo and the speed-dial lookup in SaveAsync. OnUnloaded clears it.
		/// </summary>
		public long? ContactId { get; set; }	

		public string PageTitle
		{
			get { return _pageTitle; }
			set { SetProperty(ref _pageTitle, value); }
		}

		public System.Windows.Input.ICommand CancelCommand { get; }

		public System.Windows.Input.ICommand ClearAllCommand { get; }

		public System.Windows.Input.ICommand SaveCommand { get; }
		
		public bool CanDelete
		{
			get { return _canDelete; }
			private set { SetProperty(ref _canDelete, value); }
		}

		public ObservableCollection<IConnectionPage> AvailablePages
		{
			get { return _availablePages; }
			private set { SetProperty(ref _availablePages, value); }
		}

		[DataMember]
		public string PreferredLine
		{
			get { return _preferredLine; }
			set { SetProperty(ref _preferredLine, value); }
		}

		[DataMember]
		public string FirstName
		{
			get { return _firstName; }
			set { SetProperty(ref _firstName, value); }
		}

		[DataMember]
		public string LastName
		{
			get { return _lastName; }
			set { SetProperty(ref _lastName, value); }
		}

		[DataMember]
		public ObservableCollection<IContactNumber> ContactNumbers
		{
			get { return _contactNumbers; }
			set { SetProperty(ref _contactNumbers, value); }
		}

		public System.Windows.Input.ICommand AddContactNumberCommand { get; }

		public System.Windows.Input.ICommand DeleteContactNumberCommand { get; }

		[DataMember]
		public IConnectionPage SelectedPage
		{
			get { return _selectedPage; }
			set { SetProperty(ref _selectedPage, value); }
		}

		public IList<PhoneNumberType> PhoneTypes { get; set; }

		public IEnumerable<string> OutboundExtensions { get; set; }

		public bool IsNewContact
		{
			get { return _isNewContact; }
			private set { SetProperty(ref _isNewContact, value); }
		}

		public AddOrEditContactViewModel(IContactsRepository contactRepository, 
			ICallHistoryService callHistoryService,
			IPaginationService paginationService,
			ISpeedDialExtensionManagerFactory speedDialExtensionManager,
			IDialogService dialogService)
		{
			_dialogService = dialogService;
			_callHistoryService = callHistoryService;
			_dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			// Cancel and Save get a navigation command as their parameter and execute it with true
			// to leave the form.
			CancelCommand = new RelayCommand<System.Windows.Input.ICommand>(Cancel);
			ClearAllCommand = new DelegateCommand(ClearAll);
			// The command runs SaveAsync without waiting on it, and CanSave is its can-execute
			// check.
			SaveCommand = new RelayCommand<System.Windows.Input.ICommand>(async c => await SaveAsync(c), CanSave);
			AddContactNumberCommand = new RelayCommand(AddContactNumber);
			DeleteContactNumberCommand = new DelegateCommand<IContactNumber>(DeleteContactNumber);

			_contactRepository = contactRepository;
			_paginationService = paginationService;
			_speedDialExtensionManager = speedDialExtensionManager;
		}
		
		/// <summary>
		/// Set by SetHistoryContact; such a contact is saved through the add path and is also
		/// reported to the call history service.
		/// </summary>
		public bool IsHistoryContact { get; private set; }

		private bool CanSave(System.Windows.Input.ICommand command)
		{
			// Both names must pass IsAlphaNumericWhiteSpaceSpecialChars (a null name fails), and
			// at least one number must have a type and a non-blank value. The serialized form must
			// also differ from the load snapshot, so typing a name and then restoring it disables
			// Save again.
			if (FirstName?.IsAlphaNumericWhiteSpaceSpecialChars() == true && LastName?.IsAlphaNumericWhiteSpaceSpecialChars() == true && ContactNumbers.Any(x => x.IsValid))
			{
				return string.CompareOrdinal(GetCurrentSaveBlob(), _dataOnLoad) != 0;
			}

			return false;
		}

		private async Task SaveAsync(System.Windows.Input.ICommand navigateToMyConnectionsCommand)
		{
			// If the preferred number is invalid, every row is validated so each one gets its
			// flags, and the save stops. Otherwise only valid rows are kept, so blank or untyped
			// rows are dropped rather than blocking the save.
			var preferredInvalid = ValidatePreferredContact();
			var contactNumbersToValidate = preferredInvalid ? ContactNumbers.ToList() : ContactNumbers.Where(x => x.IsValid).ToList();
			if (ValidateNumbers(contactNumbersToValidate, preferredInvalid)) return;

			var contactToSave = MapContactInfo(contactNumbersToValidate);

			if (IsNewContact || IsHistoryContact)
			{
				// Choosing a page is what makes a new contact a speed dial; the id returned by
				// AddContactAsync is needed before the speed dial can be created.
				var isSpeedDial = SelectedPage != null;
				contactToSave = await _contactRepository.AddContactAsync(contactToSave, false, isSpeedDial);
				if (isSpeedDial)
				{
					await AddSpeedDial(contactToSave.Id);
				}
				
				if (IsHistoryContact)
				{
					_callHistoryService.OnContactChanged(contactToSave.FirstName, contactToSave.LastName, contactToSave.PreferredNumber);
				}
			}
			else
			{
				// Finds the speed dial bound to this contact, if there is one, so the repository
				// is told about it and its settings are refreshed from the saved contact.
				var speedDial = _speedDialExtensionManager.SpeedDials.FirstOrDefault(x => x.Contact.Id == ContactId);
				await _contactRepository.UpdateContactAsync(contactToSave, false, speedDial != null);
				speedDial?.ApplySettings(contactToSave);
			}
			// Marking the form saved before navigating lets OnUnloaded skip the unsaved-changes
			// prompt.
			_isSaved = true;
			navigateToMyConnectionsCommand.Execute(true);
		}

		/// <summary>
		/// Creates the speed dial through the manager, then places it on the chosen page; it is
		/// only called when SelectedPage is non-null.
		/// </summary>
		private async Task AddSpeedDial(long id)
		{
			var speedDial = _speedDialExtensionManager.AddSpeedDial(id);
			await _paginationService.AddItem(speedDial, SelectedPage.Page);
		}

		/// <summary>
		/// Returns true when the save must stop. A number is invalid when it is the failed
		/// preferred one, when it is blank, or when it contains any character other than digits,
		/// space, the listed punctuation or p, w, P, W. For example, "555 12x4" is invalid because
		/// of the x, and two Cell rows are both flagged as duplicates.
		/// </summary>
		private bool ValidateNumbers(List<IContactNumber> contactNumbersToValidate, bool preferredInvalid)
		{
			foreach (var contactNumber in contactNumbersToValidate)
			{
				contactNumber.DuplicatePhoneType = contactNumbersToValidate.Any(x => x != contactNumber && x.PhoneType == contactNumber.PhoneType);
				contactNumber.InvalidNumber = contactNumber.IsPreferred && preferredInvalid || string.IsNullOrWhiteSpace(contactNumber.PhoneNumber) || Regex.IsMatch(contactNumber.PhoneNumber, "[^-._+(){}[\\]#| ,pwPW0-9]");
			}

			return preferredInvalid || contactNumbersToValidate.Any(x => x.InvalidNumber || x.DuplicatePhoneType);
		}

		/// <summary>
		/// True only when a preferred number exists but lacks a type or a non-blank value; with no
		/// preferred number it returns false.
		/// </summary>
		private bool ValidatePreferredContact()
		{
			var preferred = ContactNumbers.FirstOrDefault(x => x.IsPreferred);
			return preferred != null && !preferred.IsValid;
		}

		/// <summary>
		/// Editing starts from the stored contact, so fields this form does not show are kept.
		/// PreferredLine becomes the default outbound extension only for a new contact.
		/// </summary>
		private ContactInfo MapContactInfo(IList<IContactNumber> contactNumbersToSave)
		{
			ContactInfo contact;
			if (ContactId.HasValue)
			{
				contact = _contactRepository.GetContact(ContactId.Value);
			}
			else
			{
				contact = new ContactInfo
				{
					DefaultOutboundExtension = PreferredLine
				};
			}

			contact.FirstName = FirstName;
			contact.LastName = LastName;
			// Each phone field takes the first number of its type, or null when none is present,
			// so removing a row clears that field on save.
			contact.BusinessPhone = contactNumbersToSave.FirstOrDefault(x => x.PhoneType == PhoneNumberType.Work)?.PhoneNumber;
			contact.MobilePhone = contactNumbersToSave.FirstOrDefault(x => x.PhoneType == PhoneNumberType.Cell)?.PhoneNumber;
			contact.HomePhone = contactNumbersToSave.FirstOrDefault(x => x.PhoneType == PhoneNumberType.Home)?.PhoneNumber;
			// Throws if no number in the list is preferred, and .Value throws if the preferred
			// number has no type.
			contact.PreferredPhoneType = contactNumbersToSave.First(x => x.IsPreferred).PhoneType.Value;

			return contact;
		}
		
		private static void Cancel(System.Windows.Input.ICommand navigateToMyConnectionsCommand)
		{
			navigateToMyConnectionsCommand?.Execute(true);
		}

		/// <summary>
		/// True when the form matches the load snapshot or the user answers Yes; any other dialog
		/// result gives false.
		/// </summary>
		private bool Prompt()
		{
			if (_dataOnLoad == GetCurrentSaveBlob()) return true;
			
			return _dialogService.ShowDialog("Unsaved changes", "Unsaved changes will be lost. Do you wish to proceed?", DialogType.YesNo) == true;
		}

		private void ClearAll()
		{
			// Resets to one empty number marked preferred, so there is always a row to fill in.
			ContactNumbers = new ObservableCollection<IContactNumber>
			{
				new ContactNumber{ IsPreferred = true}
			};
			FirstName = string.Empty;
			LastName = string.Empty;
			CanDelete = false;
			PreferredLine = null;
			SelectedPage = null;
		}

		private void DeleteContactNumber(IContactNumber contactNumber)
		{
			ContactNumbers.Remove(contactNumber);
			
			RefreshCanDelete();
		}

		private void RefreshCanDelete()
		{
			// Deleting is allowed only while more than one number remains. If the preferred number
			// was removed, the first remaining one becomes preferred; for example, deleting a
			// preferred Cell from [Work, Cell] makes Work preferred.
			CanDelete = ContactNumbers.Count > 1;
			if (ContactNumbers.Any() && !ContactNumbers.Any(x => x.IsPreferred))
			{
				ContactNumbers.First().IsPreferred = true;
			}
		}

		private void AddContactNumber()
		{
			// Capped at three rows, one per offered phone type; CanDelete is refreshed even when
			// nothing is added.
			if (ContactNumbers.Count < 3)
			{
				ContactNumbers.Add(new ContactNumber());
			}

			RefreshCanDelete();
		}

		public override void OnLoaded()
		{
			// Default title, replaced below for an existing contact.
			PageTitle = "Add Contact";
			if (!ContactId.HasValue)
			{
				IsNewContact = true;
				ClearAll();
			}
			else
			{
				IsNewContact = false;
				PageTitle = "Edit Contact";
				var contact = _contactRepository.GetContact(ContactId.Value);
				SetupContact(contact);
			}

			SetupPages();
			PhoneTypes = new List<PhoneNumberType>
			{
				PhoneNumberType.Work,
				PhoneNumberType.Home,
				PhoneNumberType.Cell
			};
			OutboundExtensions = _speedDialExtensionManager.GetOutBoundExtensions();
			RefreshCanDelete();
			// Snapshot is taken after the numbers and the preferred flag are settled, so a freshly
			// loaded form compares equal and Save starts disabled.
			_dataOnLoad = GetCurrentSaveBlob();
			base.OnLoaded();
			// Cleared after base.OnLoaded so a save from an earlier visit does not suppress the
			// prompt.
			_isSaved = false;
		}

		private void SetupContact(ContactInfo contact)
		{
			SetupContactNumbers(contact);
			FirstName = contact.FirstName;
			LastName = contact.LastName;
		}

		/// <summary>
		/// Fills the form from a call-history contact and flags it so SaveAsync adds it and
		/// notifies call history; a null contact is ignored.
		/// </summary>
		public void SetHistoryContact(ContactInfo contact)
		{
			if (contact == null) return;
			IsHistoryContact = true;
			SetupContact(contact);
		}

		/// <summary>
		/// Builds rows in Work, Home, Cell order and skips empty fields. The row matching
		/// PreferredPhoneType is marked preferred, and a contact without numbers yields an empty
		/// list.
		/// </summary>
		private void SetupContactNumbers(ContactInfo contact)
		{
			ContactNumbers = new ObservableCollection<IContactNumber>();

			if (!string.IsNullOrEmpty(contact.BusinessPhone))
			{
				ContactNumbers.Add(new ContactNumber(contact.BusinessPhone, PhoneNumberType.Work, contact.PreferredPhoneType == PhoneNumberType.Work));
			}

			if (!string.IsNullOrEmpty(contact.HomePhone))
			{
				ContactNumbers.Add(new ContactNumber(contact.HomePhone, PhoneNumberType.Home, contact.PreferredPhoneType == PhoneNumberType.Home));
			}

			if (!string.IsNullOrEmpty(contact.MobilePhone))
			{
				ContactNumbers.Add(new ContactNumber(contact.MobilePhone, PhoneNumberType.Cell, contact.PreferredPhoneType == PhoneNumberType.Cell));
			}
		}

		/// <summary>
		/// Serializes the [DataMember] state through NullToEmptyStringResolver; the result is
		/// compared with _dataOnLoad.
		/// </summary>
		private string GetCurrentSaveBlob()
		{
			var settings = new JsonSerializerSettings
			{
				ContractResolver = new NullToEmptyStringResolver()
			};

			return JsonConvert.SerializeObject(this, settings);
		}

		private void SetupPages()
		{
			AvailablePages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
		}

		public override bool OnUnloaded()
		{
			// With unsaved edits that the user declines to discard, returns false and leaves the
			// form untouched. Otherwise it clears the history flag, ContactId and the fields
			// before calling the base.
			if (!_isSaved)
			{
				if (!Prompt()) return false;
			}
			IsHistoryContact = false;
			ContactId = null;
			ClearAll();
			
			return base.OnUnloaded();
		}
	}
}
