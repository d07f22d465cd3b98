/*
 * Edits a contact's speed dial button: its label, preferred phone number, outbound extension,
 * Always Box-On and the groups it is boxed on for. Setup fills the editable properties from the
 * view model's contact, and UpdateCanSave compares them with that contact after each change. Save
 * edits a JSON copy of the contact, sends the contact edit only when the current user created the
 * contact, always sends the speed dial edit, copies back to the original contact the fields of
 * whichever call succeeded, and hands the contact to the view model.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.Group.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Contracts.Contacts;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Extensions;
using Newtonsoft.Json;
using Prism.Commands;
using C9CloudHub.Contracts.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.CloudDialTone.Contracts.Services;

namespace C9CallTypes.CloudDialTone.AdvancedSettings
{
    public class CdtSpeedDialSettings : Settings
    {
        private readonly ILogService _logService;
        private readonly IGroupStore _groupStore;
        private readonly IUserInfoCacheService _userInfoCacheService;

        public CdtSpeedDialSettings(
            ILogService logService,
            ICdtSpeedDialViewModel viewModel,
            ICloudHubService cloudHubService,
            IGroupStore groupStore,
            IUserInfoCacheService userInfoCacheService)
        {
            _logService = logService;
            _groupStore = groupStore;
            _userInfoCacheService = userInfoCacheService;
            ViewModel = viewModel;
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            Setup();
            // Created after Setup; group check boxes re-run UpdateCanSave through this command,
            // because toggling a group's IsSelected does not pass through any setter of this
            // class.
            SelectGroupCommand = new DelegateCommand(UpdateCanSave);
        }

        public bool ShowLatchingOption { get; set; }

        public ObservableCollection<GroupBroadCastTemp> Groups
        {
            get => _groups;
            set
            {
                // Equals on these collections compares references, so only assigning a different
                // collection instance raises the change notification.
                if (Equals(value, _groups)) return;
                _groups = value;
                RaisePropertyChanged();
            }
        }

        public ICdtSpeedDialViewModel ViewModel { get; private set; }

        public bool BoxOn
        {
            get => _boxOn;
            set
            {
                if (SetProperty(ref _boxOn, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public string Label
        {
            get => _label;
            set
            {
                if (SetProperty(ref _label, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public ObservableCollection<IContactNumber> ContactNumbers
        {
            get => _contactNumbers;
            set =>
                SetProperty(ref _contactNumbers, value);
        }

        public IContactNumber DefaultContactNumber
        {
            get => _defaultContactNumber;
            set
            {
                if (SetProperty(ref _defaultContactNumber, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public List<ICdtExtensionViewModel> Extensions
        {
            get => _extensions;
            set => SetProperty(ref _extensions, value);
        }

        public ICdtExtensionViewModel SelectedExtension
        {
            get => _selectedExtension;
            set
            {
                if (SetProperty(ref _selectedExtension, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public ICommand SelectGroupCommand { get; private set; }
        /// <summary>
        /// Decides in Save whether the contact edit is sent at all; Setup sets it when the
        /// contact's creator matches the cached user name.
        /// </summary>
        public bool IsContactOwned
        {
            get => _isContactOwned;
            private set => SetProperty(ref _isContactOwned, value);
        }

        private bool _isSetup;
        private ObservableCollection<IContactNumber> _contactNumbers;
        private IContactNumber _defaultContactNumber;
        private bool _boxOn;
        private ObservableCollection<GroupBroadCastTemp> _groups;
        private IContactInfo _contact;
        private List<ICdtExtensionViewModel> _extensions;
        private ICdtExtensionViewModel _selectedExtension;
        private string _label;
        private bool _isContactOwned;

        private void Setup()
        {
            // _isSetup covers only the steps before Groups exists; UpdateCanSave enumerates
            // Groups, so the setters called here must not reach it while Groups is still null.
            _isSetup = true;
            SetupContactNumbers(ViewModel.Contact);
            Label = ViewModel.ButtonLabel;
            _contact = ViewModel.Contact;
            IsContactOwned = _contact.CreatedBy == _userInfoCacheService.Value.UserName;
            Extensions = ViewModel.CdtManager.Extensions.ToList();
            // Picks the extension whose number matches the contact's default outbound extension,
            // otherwise the manager's primary extension.
            SelectedExtension = Extensions.FirstOrDefault(e => e.ExtensionNumber == _contact.DefaultOutboundExtension) ??
                               ViewModel.CdtManager.GetPrimaryExtension();
            _isSetup = false;
            // Groups and BoxOn are set after _isSetup is cleared; BoxOn's setter may already run
            // UpdateCanSave, which works because Groups is built first.
            Groups = new ObservableCollection<GroupBroadCastTemp>(
              _groupStore.Groups
                .Select(g => new GroupBroadCastTemp(g))
            );
            foreach (var group in Groups)
            {
                // A group starts selected when its C9RefNum is in the contact's saved box-on group
                // list.
                group.IsSelected =
                    ViewModel.Contact.BoxOnGroupBroadcasts.Contains(group.GroupDialPadItem.C9RefNum);
            }
            BoxOn = ViewModel.Contact.AlwaysBoxOn;
            UpdateCanSave();
        }
        private void SetupContactNumbers(IContactInfo contact)
        {
            // Numbers are listed as business, home, then mobile, skipping empty ones; each is
            // flagged preferred when its type equals the contact's preferred phone type.
            ContactNumbers = new ObservableCollection<IContactNumber>();

            if (!string.IsNullOrEmpty(contact.BusinessPhone))
            {
                ContactNumbers.Add(new ContactNumber(contact.BusinessPhone, PhoneNumberType.Business, contact.PreferredPhoneType == PhoneNumberType.Business));
            }

            if (!string.IsNullOrEmpty(contact.HomePhone))
            {
                ContactNumbers.Add(new ContactNumber(contact.HomePhone, PhoneNumberType.Home, contact.PreferredPhoneType == PhoneNumberType.Home));
            }

            if (!string.IsNullOrEmpty(contact.MobilePhone))
            {
                ContactNumbers.Add(new ContactNumber(contact.MobilePhone, PhoneNumberType.Mobile, contact.PreferredPhoneType == PhoneNumberType.Mobile));
            }

            // No number is selected when none listed is flagged preferred, for example when the
            // preferred type's number is empty.
            DefaultContactNumber = ContactNumbers.FirstOrDefault(x => x.IsPreferred);
        }

        public override async Task Save()
        {
            if (!CanSave)
            {
                return;
            }

            // The JSON round trip gives a separate ContactInfo to edit, so _contact changes only
            // after a repository call reports success.
            var contactJson = JsonConvert.SerializeObject(_contact);
            var contactToSave = JsonConvert.DeserializeObject<ContactInfo>(contactJson);

            // A blank label keeps the copy's existing label; with no selected extension the
            // default outbound extension becomes null, and with no selected number the preferred
            // phone type is kept.
            contactToSave.ButtonLabel = string.IsNullOrWhiteSpace(Label) ? contactToSave.ButtonLabel : Label;
            contactToSave.DefaultOutboundExtension = SelectedExtension?.ExtensionNumber;
            contactToSave.PreferredPhoneType = DefaultContactNumber?.PhoneType ?? contactToSave.PreferredPhoneType;
            // The saved group list is rebuilt from the selected groups, in the order of Groups.
            contactToSave.BoxOnGroupBroadcasts =
              Groups
                .Where(g => g.IsSelected)
                .Select(g => g.GroupDialPadItem.C9RefNum)
                .ToList();

            // The KPI is logged only when Always Box-On differs from the contact's stored value.
            if (BoxOn != contactToSave.AlwaysBoxOn)
            {
                _logService.Kpi($@"User set speed dial Always Box-On to {BoxOn} for contact {_contact.Id}");
            }
            contactToSave.AlwaysBoxOn = BoxOn;

            // When the user did not create the contact, EditContact is skipped and counts as
            // failed, so PreferredPhoneType is not copied back.
            var editSuccess = IsContactOwned;

            if (editSuccess)
            {
                editSuccess =
                  await ViewModel.CdtManager.ContactsRepository.EditContact(contactToSave, true);
            }

            if (editSuccess)
            {
                // We need to set this here so that when the forced call to Refresh after
                // this contact change is complete, the prosigns will properly show the
                // updated outbound extension.
                _contact.PreferredPhoneType = contactToSave.PreferredPhoneType;
            }

            // The speed dial edit is sent whatever the contact edit's outcome; only on its success
            // are the four speed dial fields copied to _contact.
            var isSuccess =
              await ViewModel.CdtManager.ContactsRepository.EditContactSpeedDial(contactToSave);

            if (isSuccess)
            {
                _contact.AlwaysBoxOn = contactToSave.AlwaysBoxOn;
                _contact.BoxOnGroupBroadcasts = contactToSave.BoxOnGroupBroadcasts;
                _contact.ButtonLabel = contactToSave.ButtonLabel;
                _contact.DefaultOutboundExtension = contactToSave.DefaultOutboundExtension;
            }

            // Runs even after failures, with _contact holding only the fields whose save
            // succeeded.
            ViewModel.ApplySettings(_contact);
        }

        public override void RevertLabel()
        {
        }

        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }

            // A change is found when the selected and saved group lists differ in count or when
            // ContainsAllItems is false for the saved list against the selection.
            var selectedGroupIds =
              Groups
                .Where(g => g.IsSelected)
                .Select(g => g.GroupDialPadItem.C9RefNum)
                .ToList();

            var originalGroups = ViewModel.Contact.BoxOnGroupBroadcasts.ToList();
            var boxOnGroupsChanged = selectedGroupIds.Count != originalGroups.Count ||
                                     !selectedGroupIds.ContainsAllItems(originalGroups);

            // && binds tighter than ||, so the label clause is one term: a non-empty label that
            // differs from the button's label. The other terms compare with the contact itself,
            // not with snapshots taken in Setup.
            var canSave = !string.IsNullOrEmpty(Label) && !Label.Equals(ViewModel.ButtonLabel)
                          || DefaultContactNumber?.PhoneType != _contact.PreferredPhoneType
                          || SelectedExtension?.ExtensionNumber != _contact.DefaultOutboundExtension
                          || BoxOn != _contact.AlwaysBoxOn
                          || boxOnGroupsChanged;

            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

            // As in the change test, a pending change is withdrawn when the label fails the
            // character check.
            if (CanSave)
            {
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }
    }
}
