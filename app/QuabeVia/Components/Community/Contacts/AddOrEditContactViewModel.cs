/*
 * Backs a create-or-edit contact form. OnLoaded fills the form either empty (new contact,
 * optionally seeded by SetHistoryContact from call history) or from a stored contact picked by
 * ContactId. It takes a Json.NET snapshot of the view model at load. CanSave and Prompt compare
 * later snapshots with that one to detect edits. Saving maps the form into a ContactInfo and sends
 * it to the community contact service as an add or an edit, then closes through OnClosed.
 * CanUnload and OnUnload reset the shared state so the same instance can be loaded again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Community;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Events;
using DrameNix.Common.Services;
using DrameNix.Common.Wpf.Command;
using DrameNix.Contracts;
using DrameNix.Contracts.Contacts;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Search;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.Community.Contacts
{
	[DataContract]
	public class AddOrEditContactViewModel : BindableBase, IAddOrEditContactViewModel, IMessageDialogViewModel, IClosable
	{
		private readonly IContactsRepository _contactsRepository;
		private readonly ICallHistoryService _callHistoryService;
		private readonly ICommunityContactService _communityContactService;
		private readonly ISearchHelper _searchHelper;
		private readonly ILogService _logService;
		private readonly IPaginationService _paginationService;
		private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManager;
		private readonly IDialogService _dialogService;
		private readonly IUserInfoCacheService _userInfoCacheService;

		/// <summary>
		/// Null selects create mode in OnLoaded; a value selects edit mode and must name a contact
		/// the repository can return. CanUnload resets it to null.
		/// </summary>
		public long? ContactId { get; set; }

		private ObservableCollection<IConnectionPage> _availablePages;
		private string _pageTitle;
		/// <summary>
		/// Starts as an empty collection so that CanSave and RefreshCanDelete can enumerate it
		/// before the first load.
		/// </summary>
		private ObservableCollection<IContactNumber> _contactNumbers = new ObservableCollection<IContactNumber>();
		private bool _isNewContact;

		private string _firstName;

		private string _lastName;
		private string _confirmButtonText = string.Empty;
		/// <summary>
		/// JSON snapshot taken at the end of OnLoaded. Saving is enabled only while the current
		/// snapshot differs from it, and Prompt skips its dialog while the two are equal.
		/// </summary>
		private string _dataOnLoad;
		private bool _canDelete;
		private string _preferredLine;
		/// <summary>
		/// Set after a successful save so that CanUnload closes without the unsaved-changes prompt;
		/// OnLoaded clears it again.
		/// </summary>
		private bool _isSaved;
		private IConnectionPage _selectedPage;

		/// <summary>
		/// Last phrase that was filtered. A new phrase that extends it refines the list already
		/// shown instead of rescanning every target.
		/// </summary>
		private string _previousSearchText = string.Empty;
		private ObservableCollection<IShareContactTarget> _shareContactTargetsSelected;
		/// <summary>
		/// Full list of share targets, copied from the service only in create mode and emptied in
		/// OnUnload, so repeated loads do not duplicate entries.
		/// </summary>
		private readonly List<IShareContactTarget> _shareContactTargetsUnderlying = new List<IShareContactTarget>();
		private ObservableCollection<IShareContactTarget> _shareContactTargetsAvailable = new ObservableCollection<IShareContactTarget>();
		private IList<string> _outboundExtensions;
		private ContactShareTarget? _sharedWith;

		/// <summary>
		/// The select command can run only on a target whose IsSelectable is true, and running it
		/// only clears that flag. The remove command sets the flag back and takes the target out of
		/// the selected collection.
		/// </summary>
		public AddOrEditContactViewModel(IContactsRepository contactsRepository, ICallHistoryService callHistoryService, IPaginationService paginationService, ISpeedDialExtensionManagerFactory speedDialExtensionManager, IDialogService dialogService, ICommunityContactService communityContactService, IUserInfoCacheService userInfoCacheService, ILogService logService, ISearchHelper searchHelper)
		{
			_dialogService = dialogService;
			_communityContactService = communityContactService;
			_userInfoCacheService = userInfoCacheService;
			_logService = logService;
			_searchHelper = searchHelper;
			_callHistoryService = callHistoryService;
			CancelCommand = new RelayCommand<ICommand>(Cancel);
			ClearAllCommand = new DelegateCommand(ClearAll);
			SaveCommand = new RelayCommand(SaveAsync, CanSave);
			AddContactNumberCommand = new RelayCommand(AddContactNumber);
			DeleteContactNumberCommand = new DelegateCommand<IContactNumber>(DeleteContactNumber);
			_contactsRepository = contactsRepository;
			_paginationService = paginationService;
			_speedDialExtensionManager = speedDialExtensionManager;
			CloseCommand = new DelegateCommand<object>(CloseDialog);
			SearchTargetCommand = new DelegateCommand<string>(SearchShareTargets);
			SelectShareContactTargetCommand = new DelegateCommand<IShareContactTarget>(
				target => { target.IsSelectable = false; },
				x => x.IsSelectable);
			RemoveItemCommand = new DelegateCommand<IShareContactTarget>(target =>
				{
					target.IsSelectable = true;
					ShareContactTargetsSelected.Remove(target);
				});
		}

		/// <summary>
		/// Fixed order in which the three sharing modes are offered.
		/// </summary>
		public IEnumerable<ContactShareTarget> VisibilityModesForSharing
		{
			get
			{
				yield return ContactShareTarget.Nobody;
				yield return ContactShareTarget.AllFirmUsers;
				yield return ContactShareTarget.SpecifiedUsersAndGroups;
			}
		}

		[DataMember]
		public ContactShareTarget? SharedWith
		{
			get { return _sharedWith; }
			set { SetProperty(ref _sharedWith, value); }
		}

		/// <summary>
		/// Phrases shorter than two characters clear the results. Example: "jo" then "joh" filters
		/// the current results, because "joh" starts with "jo". "jx" after "jo" filters the full
		/// list again. Header rows in the current results drop out in ApplySearchFilter because
		/// they are neither groups nor users.
		/// </summary>
		private void SearchShareTargets(string searchText)
		{
			if (string.IsNullOrWhiteSpace(searchText) || searchText.Length < 2)
			{
				ShareContactTargetsAvailable.Clear();
				_previousSearchText = string.Empty;
				return;
			}

			var currentSearchPhrase = _searchHelper.ApplyFilterRules(searchText);

			var filteredTargetsAvailable = !string.IsNullOrWhiteSpace(_previousSearchText) &&
				currentSearchPhrase.StartsWith(_previousSearchText) ?
				ApplySearchFilter(ShareContactTargetsAvailable.ToList(), currentSearchPhrase) :
				ApplySearchFilter(_shareContactTargetsUnderlying, currentSearchPhrase);

			// An empty result is shown as a single header row, so the list never appears blank
			// after a search.
			ShareContactTargetsAvailable = filteredTargetsAvailable.Count > 0 ?
				new ObservableCollection<IShareContactTarget>(filteredTargetsAvailable) :
				new ObservableCollection<IShareContactTarget>(new List<IShareContactTarget>(1)
				{
					new ShareContactTargetChippedSearchHeader
					{
						Name = "NO MATCHES FOUND"
					}
				});

			_previousSearchText = currentSearchPhrase;
		}

		/// <summary>
		/// Case-insensitive substring match on Name. Groups come first, then users, and each
		/// non-empty section gets its own header row. Example: groups "Sales" and users "Sal Smith"
		/// and "Ann" with phrase "sal" give GROUPS, Sales, INDIVIDUALS, Sal Smith. Capacity is
		/// reserved for both headers.
		/// </summary>
		private static List<IShareContactTarget> ApplySearchFilter(List<IShareContactTarget> targets, string searchPhrase)
		{
			var groupTargets = targets
				.OfType<SharedContactGroup>()
				.Where(x => x.Name.IndexOf(searchPhrase, StringComparison.InvariantCultureIgnoreCase) >= 0)
				.ToList();

			var userTargets = targets
				.OfType<SharedContactUser>()
				.Where(x => x.Name.IndexOf(searchPhrase, StringComparison.InvariantCultureIgnoreCase) >= 0)
				.ToList();

			var resultTargets = new List<IShareContactTarget>(2 + groupTargets.Count + userTargets.Count);

			if (groupTargets.Count > 0)
			{
				resultTargets.Add(new ShareContactTargetChippedSearchHeader { Name = "GROUPS" });
				resultTargets.AddRange(groupTargets);
			}

			if (userTargets.Count > 0)
			{
				resultTargets.Add(new ShareContactTargetChippedSearchHeader { Name = "INDIVIDUALS" });
				resultTargets.AddRange(userTargets);
			}

			return resultTargets;
		}

		/// <summary>
		/// SaveAsync executes this with null after a successful save.
		/// </summary>
		private void CloseDialog(object source)
		{
			OnClosed?.Invoke(source);
		}

		/// <summary>
		/// Besides returning the result, ValidateNumbers writes the duplicate and invalid flags
		/// onto each number, so every evaluation refreshes those marks. When the preferred number
		/// is invalid, all numbers are checked and ValidateNumbers returns true, which keeps save
		/// disabled. A null SharedWith, names failing the character check, or a snapshot equal to
		/// the load snapshot also disable it.
		/// </summary>
		private bool CanSave()
		{
			var isPreferredInvalid = ValidatePreferredContact();
			var contactNumbersToValidate = isPreferredInvalid
				? ContactNumbers.ToList()
				: ContactNumbers.Where(x => x.IsValid).ToList();

			return FirstName?.IsAlphaNumericWhiteSpaceSpecialChars() == true
					   && LastName?.IsAlphaNumericWhiteSpaceSpecialChars() == true
					   && ContactNumbers.All(x => x.IsValid)
					   && SharedWith != null
					   && string.CompareOrdinal(GetCurrentSaveBlob(), _dataOnLoad) != 0
					   && !ValidateNumbers(contactNumbersToValidate, isPreferredInvalid);
		}

		/// <summary>
		/// Async void, so failures cannot reach the caller. Any exception is logged as a warning
		/// and the form stays open, with _isSaved unchanged.
		/// </summary>
		private async void SaveAsync()
		{
			try
			{
				// the preferred phone is invalid, save all the numbers
				var isPreferredInvalid = ValidatePreferredContact();
				var contactNumbersToSave = isPreferredInvalid
					? ContactNumbers.ToList()
					: ContactNumbers.Where(x => x.IsValid).ToList();

				// Checked again here because the command may run after the state that enabled it
				// has changed.
				if (!CanSave())
				{
					return;
				}

				var contactToSave = MapContactInfo(new ContactInfo(), contactNumbersToSave);

				// A contact opened from call history is created as a new contact. Call history is
				// then told the saved name and preferred number.
				if (IsNewContact || IsHistoryContact)
				{
					MapSharedWith(contactToSave);
					await _communityContactService.AddContact(contactToSave, false, SelectedPage);

					if (IsHistoryContact)
					{
						_callHistoryService.OnContactChanged(contactToSave.FirstName, contactToSave.LastName, contactToSave.PreferredNumber);
					}
				}
				else
				{
					// Edit path: ContactId must have a value here, since Value is read without a
					// check.
					var existingContact = _contactsRepository.GetContact(ContactId.Value);
					// When the stored contact is shared with anyone, the user must confirm,
					// because the edit reaches every recipient. A cancelled or closed dialog
					// (false or null) returns before _isSaved is set. The form
					// then stays open and the unsaved-changes prompt still applies.
					if ((existingContact.SharedToGroupIds.Any() || existingContact.SharedToUserIds.Any() || existingContact.FirmShared)
						&& _dialogService.ShowDialog($"Confirm editing contact information for \"{existingContact.FullName}\"", "Changing this contact’s information will update it for everyone it’s currently shared with. Are you sure you want to continue?", DialogType.OkCancel) != true)
					{
						return;
					}

					// Id and DataVersion come from the stored contact. Sharing is copied from it
					// through MapSharedWith, so the form's sharing choices do not change an
					// existing contact's sharing.
					contactToSave.Id = existingContact.Id;
					contactToSave.DataVersion = existingContact.DataVersion;
					MapSharedWith(contactToSave, existingContact as ContactInfo);
					await _communityContactService.EditContact(contactToSave, false);
				}
				// Set before closing so that the CanUnload check during close does not ask about
				// unsaved changes.
				_isSaved = true;
				CloseCommand.Execute(null);
			}
			catch (Exception ex)
			{
				_logService.Warn(ex);
			}
		}

		/// <summary>
		/// The old speed dial is removed from both the extension manager and the pagination service
		/// by its reference number. A new one is added only when a page is selected.
		/// </summary>
		private async System.Threading.Tasks.Task UpdateSpeedDialPosition(ISpeedDialViewModel oldSpeedDial, ContactInfo contact)
		{
			if(oldSpeedDial != null)
			{
				_speedDialExtensionManager.RemoveSpeedDial(oldSpeedDial.C9RefNum);
				await _paginationService.RemoveSpeedDial(oldSpeedDial.C9RefNum);
			}

			if(SelectedPage?.Page != null)
			{
				var viewModel = _speedDialExtensionManager.AddSpeedDial(contact.Id);
				await _paginationService.AddItem(viewModel, SelectedPage.Page);
			}
		}

		/// <summary>
		/// A number is a duplicate when another entry in the same list has the same PhoneType. It
		/// is invalid when it is blank, when it contains any character outside digits, the listed
		/// punctuation, space and p/w (either case), or when it is the preferred number while that
		/// one is invalid. Example: "+1 (555) 010-2000" passes and "555-abc" fails. The result is
		/// always true when preferredInvalid is set.
		/// </summary>
		private bool ValidateNumbers(List<IContactNumber> contactNumbersToValidate, bool preferredInvalid)
		{
			foreach (var contactNumber in contactNumbersToValidate)
			{
				contactNumber.DuplicatePhoneType = contactNumbersToValidate.Any(x =>
					x != contactNumber && x.PhoneType == contactNumber.PhoneType);

				contactNumber.InvalidNumber = (contactNumber.IsPreferred && preferredInvalid) ||
					string.IsNullOrWhiteSpace(contactNumber.PhoneNumber) ||
					Regex.IsMatch(contactNumber.PhoneNumber, @"[^-._+(){}[\]#| ,pwPW0-9]");
			}

			return !preferredInvalid ? contactNumbersToValidate.Any(x => x.InvalidNumber || x.DuplicatePhoneType) : true;
		}

		/// <summary>
		/// False when no number is marked preferred; true only when a preferred number exists and
		/// reports itself invalid.
		/// </summary>
		private bool ValidatePreferredContact()
		{
			var preferred = ContactNumbers.FirstOrDefault(x => x.IsPreferred);
			return preferred != null && !preferred.IsValid;
		}

		/// <summary>
		/// Without a source, each flag is tested separately with a bitwise AND, so selected users
		/// and groups are copied only when SharedWith contains that flag. FirmShared requires
		/// exactly AllFirmUsers. SharedWith.Value requires a non-null mode, which CanSave already
		/// enforces.
		/// </summary>
		private void MapSharedWith(ContactInfo target, ContactInfo source = null)
		{
			bool sharedWithUsers = (SharedWith & ContactShareTarget.SpecifiedUsers) == ContactShareTarget.SpecifiedUsers,
				sharedWithGroups = (SharedWith & ContactShareTarget.SpecifiedGroups) == ContactShareTarget.SpecifiedGroups;

			if (source == null)
			{
				target.SharedToUsers = sharedWithUsers ? ShareContactTargetsSelected.OfType<SharedContactUser>().ToList() : new List<SharedContactUser>();
				target.SharedToGroups = sharedWithGroups ? ShareContactTargetsSelected.OfType<SharedContactGroup>().ToList() : new List<SharedContactGroup>();
				target.FirmShared = SharedWith.Value == ContactShareTarget.AllFirmUsers;
			}
			else
			{
				target.SharedToUsers = source.SharedToUsers;
				target.SharedToGroups = source.SharedToGroups;
				target.FirmShared = source.FirmShared;
			}
		}

		/// <summary>
		/// Each phone field takes the first number of its type; missing types become empty strings.
		/// With no preferred number the preferred type falls back to Work, while a preferred number
		/// must carry a PhoneType for Value to succeed. CreatedBy comes from the cached user info.
		/// </summary>
		private ContactInfo MapContactInfo(ContactInfo contact, IList<IContactNumber> contactNumbersToSave)
		{
			contact.DefaultOutboundExtension = PreferredLine;
			contact.CreatedBy = _userInfoCacheService.Value.UserName;
			contact.FirstName = FirstName;
			contact.LastName = LastName;
			contact.BusinessPhone = contactNumbersToSave.FirstOrDefault(x => x.PhoneType == PhoneNumberType.Work)?.PhoneNumber ?? string.Empty;
			contact.MobilePhone = contactNumbersToSave.FirstOrDefault(x => x.PhoneType == PhoneNumberType.Mobile)?.PhoneNumber ?? string.Empty;
			contact.HomePhone = contactNumbersToSave.FirstOrDefault(x => x.PhoneType == PhoneNumberType.Home)?.PhoneNumber ?? string.Empty;
			contact.PreferredPhoneType = contactNumbersToSave.FirstOrDefault(x => x.IsPreferred)?.PhoneType.Value ?? PhoneNumberType.Work;
			return contact;
		}

		/// <summary>
		/// The command argument is ignored; closing always reports CloseSource.Cancel.
		/// </summary>
		private void Cancel(ICommand navigateToMyConnectionsCommand)
		{
			OnClosed?.Invoke(CloseSource.Cancel);
		}

		/// <summary>
		/// Returns true when nothing changed since load or when the user answers OK. Cancel or a
		/// closed dialog returns false.
		/// </summary>
		private bool Prompt()
		{
			if (_dataOnLoad == GetCurrentSaveBlob()) //no changes made
			{
				return true;
			}
			else if (_dialogService.ShowDialog("Unsaved changes", "Unsaved changes will be lost. Do you wish to proceed?", DialogType.OkCancel) == true)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// A history contact keeps the numbers it was seeded with. Otherwise the list becomes one
		/// empty number marked preferred. Names, sharing, line and page are always cleared.
		/// </summary>
		private void ClearAll()
		{
			//for History add contact ClearAll should not have default values
			if (!IsHistoryContact)
				ContactNumbers = new ObservableCollection<IContactNumber>()
				{
					new ContactNumber
					{
						IsPreferred = true
					}
				};

			ShareContactTargetsSelected = new ObservableCollection<IShareContactTarget>();
			FirstName = string.Empty;
			LastName = string.Empty;
			CanDelete = false;
			SharedWith = null;
			PreferredLine = null;
			SelectedPage = null;
		}

		private void DeleteContactNumber(IContactNumber contactNumber)
		{
			ContactNumbers.Remove(contactNumber);
			RefreshCanDelete();
		}

		/// <summary>
		/// Deleting is allowed only while more than one number remains. If the preferred number was
		/// removed, the first remaining one becomes preferred. Example: deleting the preferred Work
		/// number from Work and Mobile leaves Mobile alone, preferred, with CanDelete false.
		/// </summary>
		private void RefreshCanDelete()
		{
			CanDelete = ContactNumbers.Count > 1;

			if (ContactNumbers.Any() && !ContactNumbers.Any(x => x.IsPreferred))
			{
				ContactNumbers.First().IsPreferred = true;
			}
		}

		/// <summary>
		/// At most three numbers, one per phone type offered in PhoneTypes; RefreshCanDelete runs
		/// even when the cap blocks the add.
		/// </summary>
		private void AddContactNumber()
		{
			if (ContactNumbers.Count < 3)
			{
				ContactNumbers.Add(new ContactNumber());
			}
			RefreshCanDelete();
		}

		public ICommand CancelCommand { get; }
		public ICommand ClearAllCommand { get; }
		public ICommand SaveCommand { get; }
		public ICommand AddContactNumberCommand { get; }
		public ICommand DeleteContactNumberCommand { get; }
		public string PageTitle
		{
			get => _pageTitle;
			set => SetProperty(ref _pageTitle, value);
		}

		/// <summary>
		/// Filled in OnLoaded with Work, Home and Mobile, in that order.
		/// </summary>
		public IList<PhoneNumberType> PhoneTypes { get; set; }

		public string ConfirmButtonText
		{
			get => _confirmButtonText;
			private set => SetProperty(ref _confirmButtonText, value);
		}

		public bool CanDelete
		{
			get => _canDelete;
			private set => SetProperty(ref _canDelete, value);
		}

		public ObservableCollection<IConnectionPage> AvailablePages
		{
			get => _availablePages;
			private set => SetProperty(ref _availablePages, value);
		}

		[DataMember]
		public string PreferredLine
		{
			get => _preferredLine;
			set => SetProperty(ref _preferredLine, value);
		}
		[DataMember]
		public string FirstName
		{
			get => _firstName;
			set => SetProperty(ref _firstName, value);
		}

		[DataMember]
		public string LastName
		{
			get => _lastName;
			set => SetProperty(ref _lastName, value);
		}

		[DataMember]
		public ObservableCollection<IContactNumber> ContactNumbers
		{
			get => _contactNumbers;
			set => SetProperty(ref _contactNumbers, value);
		}

		[DataMember]
		public IConnectionPage SelectedPage
		{
			get => _selectedPage;
			set => SetProperty(ref _selectedPage, value);
		}

		public ICommand AddShareContactTargetCommand { get; }
		public ICommand SearchTargetCommand { get; }
		public ICommand SelectShareContactTargetCommand { get; }
		public ICommand RemoveItemCommand { get; }

		[DataMember]
		public ObservableCollection<IShareContactTarget> ShareContactTargetsAvailable
		{
			get => _shareContactTargetsAvailable;
			set => SetProperty(ref _shareContactTargetsAvailable, value);
		}

		[DataMember]
		public ObservableCollection<IShareContactTarget> ShareContactTargetsSelected
		{
			get => _shareContactTargetsSelected;
			set => SetProperty(ref _shareContactTargetsSelected, value);
		}

		public IList<string> OutboundExtensions
		{
			get => _outboundExtensions;
			set => SetProperty(ref _outboundExtensions, value);
		}

		public bool IsNewContact
		{
			get => _isNewContact;
			private set => SetProperty(ref _isNewContact, value);
		}

		public bool IsHistoryContact { get; private set; }
		public ICommand CloseCommand { get; }

		public void OnLoad()
		{
			OnLoaded();
		}

		/// <summary>
		/// Emptying the underlying list here keeps the AddRange in the next create-mode load from
		/// doubling every share target.
		/// </summary>
		public void OnUnload(object obj)
		{
			_shareContactTargetsUnderlying.Clear();
		}

		/// <summary>
		/// Blocks unloading only when nothing was saved and the user declines the prompt. Otherwise
		/// it resets the history flag, ContactId and the form, so the next load starts fresh.
		/// </summary>
		public bool CanUnload()
		{
			if (!_isSaved && !Prompt())
			{
				return false;
			}
			IsHistoryContact = false;
			ContactId = null;
			ClearAll();
			return true;
		}

		private void OnLoaded()
		{
			//new contact
			if (!ContactId.HasValue)
			{
				//set create bindings
				IsNewContact = true;
				PageTitle = "Create Contact";
				ConfirmButtonText = "CREATE";
				// Names are captured before ClearAll blanks them, then restored only for a history
				// contact, whose numbers ClearAll already leaves in place.
				var historyFirstName = FirstName;
				var historyLastName = LastName;
				ClearAll();
				if (IsHistoryContact)
				{
					FirstName = historyFirstName;
					LastName = historyLastName;
				}
				// Share targets are loaded only in create mode; edit mode keeps the stored
				// contact's sharing.
				_shareContactTargetsUnderlying.AddRange(_communityContactService.ShareContactTargetsAvailable);
			}
			//edit contact
			else
			{
				//set edit bindings
				IsNewContact = false;
				PageTitle = "Edit Contact";
				ConfirmButtonText = "SAVE";
				// SetupContact replaces the numbers and names with the stored values.
				var contact = _contactsRepository.GetContact(ContactId.Value);
				SetupContact(contact);
			}

			//same
			SetupPages();
			PhoneTypes = new List<PhoneNumberType>()
			{
				PhoneNumberType.Work,
				PhoneNumberType.Home,
				PhoneNumberType.Mobile,
			};

			OutboundExtensions = _speedDialExtensionManager.GetOutBoundExtensions().ToList();
			RefreshCanDelete();
			// The snapshot is taken last, after every property has been filled, so the loading
			// steps themselves never count as unsaved changes.
			_dataOnLoad = GetCurrentSaveBlob();
			_isSaved = false;
		}

		/// <summary>
		/// Editing a contact
		/// </summary>
		private void SetupContact(IContactInfo contact)
		{
			// Phone number types work/home/mobile and order of preference should be saved
			SetupContactNumbers(contact);
			FirstName = contact.FirstName;
			LastName = contact.LastName;
		}

		/// <summary>
		/// Opening Add Contact form from the History
		/// </summary>
		public void SetHistoryContact(ContactInfo contact)
		{
			IsHistoryContact = true;
			SetupContact(contact);
		}

		/// <summary>
		/// Numbers are added in the order Work, Home, Mobile, and empty fields are skipped. Each
		/// number is marked preferred when its type equals the contact's preferred type. Example:
		/// an empty business phone, home "555" and mobile "777" with Mobile preferred give Home,
		/// then Mobile (preferred).
		/// </summary>
		private void SetupContactNumbers(IContactInfo contact)
		{
			ContactNumbers = new ObservableCollection<IContactNumber>();

			if (!string.IsNullOrEmpty(contact.BusinessPhone))
			{
				ContactNumbers.Add(new ContactNumber(
					contact.BusinessPhone,
					PhoneNumberType.Work,
					contact.PreferredPhoneType == PhoneNumberType.Work));
			}

			if (!string.IsNullOrEmpty(contact.HomePhone))
			{
				ContactNumbers.Add(new ContactNumber(
					contact.HomePhone,
					PhoneNumberType.Home,
					contact.PreferredPhoneType == PhoneNumberType.Home));
			}

			if (!string.IsNullOrEmpty(contact.MobilePhone))
			{
				ContactNumbers.Add(new ContactNumber(
					contact.MobilePhone,
					PhoneNumberType.Mobile,
					contact.PreferredPhoneType == PhoneNumberType.Mobile));
			}
		}


		/// <summary>
		/// Get the save blob of New/Edit page
		/// </summary>
		private string GetCurrentSaveBlob()
		{
			// The same settings are used for every snapshot, so the load snapshot and later
			// snapshots are compared on equal terms, ordinally in CanSave and with == in Prompt.
			var format = new JsonSerializerSettings
			{
				ContractResolver = new NullToEmptyStringResolver()
			};
			return JsonConvert.SerializeObject(this, format);
		}


		private void SetupPages()
		{
			AvailablePages = new ObservableCollection<IConnectionPage>(
				_paginationService.GetSelectablePages());
		}

		/// <summary>
		/// Raised with CloseSource.Cancel by Cancel, or with the command argument by CloseCommand,
		/// which is null after a save.
		/// </summary>
		public event Action<object> OnClosed;
	}
}
