/*
 * Edits a PBX contact's speed-dial settings: the button label, the outbound extension and the
 * preferred phone number. The constructor runs Setup, which loads values from the view model while
 * _isSetup silences UpdateCanSave, and then computes CanSave once. Each later change to Label,
 * SelectedExtension or DefaultContactNumber re-runs UpdateCanSave. Save edits a JSON copy of the
 * contact, writes the full contact only when the current user created it, then always writes the
 * speed-dial entry, and copies back only the values whose write succeeded before applying them to
 * the view model.
 */
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Community;
using DrameNix.Contracts.Contacts;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace C9CallTypes.Pbx.AdvancedSettings
{
    public class PbxSpeedDialSettings : Settings
    {
        private readonly IUserInfoCacheService _userInfoCacheService;
        public PbxSpeedDialSettings(PbxSpeedDialViewModel viewModel,
            ICloudHubService cloudHubService,
            IUserInfoCacheService userInfoCacheService)
        {
            _userInfoCacheService = userInfoCacheService;
            ViewModel = viewModel;
            // This is computed once at construction: true when the cloud hub reports at least one
            // device.
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            Setup();
        }


        public bool ShowLatchingOption { get; set; }
        public PbxSpeedDialViewModel ViewModel { get; private set; }

        private string _label;
        public string Label
        {
            get { return _label; }
            set { if (SetProperty(ref _label, value)) { UpdateCanSave(); } }
        }


        private DrameNix.Contracts.Contacts.IContactInfo _contact;

        private List<IExtension> _extensions;
        public List<IExtension> Extensions
        {
            get { return _extensions; }
            set { SetProperty(ref _extensions, value); }
        }

        private IExtension _selectedExtension;
        public IExtension SelectedExtension
        {
            get { return _selectedExtension; }
            set { if (SetProperty(ref _selectedExtension, value)) { UpdateCanSave(); } }
        }

        private bool _isSetup;

        private ObservableCollection<IContactNumber> _contactNumbers;

        public ObservableCollection<IContactNumber> ContactNumbers
        {
            get { return _contactNumbers; }
            set { SetProperty(ref _contactNumbers, value); }
        }

        private IContactNumber _defaultContactNumber;

        public IContactNumber DefaultContactNumber
        {
            get { return _defaultContactNumber; }
            set { if (SetProperty(ref _defaultContactNumber, value)) { UpdateCanSave(); } }
        }

        private bool _isContactOwned;

        public bool IsContactOwned
        {
            get { return _isContactOwned; }
            private set { SetProperty(ref _isContactOwned, value); }
        }


        private void Setup()
        {
            // The setters below call UpdateCanSave, which reads _contact and SelectedExtension.
            // SetupContactNumbers runs before _contact is assigned, so without this guard those
            // calls would dereference null.
            _isSetup = true;
            SetupContactNumbers(ViewModel.Contact);
            Label = ViewModel.ButtonLabel;
            _contact = ViewModel.Contact;

            // Ownership is an exact, case-sensitive match of the contact's creator against the
            // cached user name; it decides whether Save may edit the full contact.
            IsContactOwned = _contact.CreatedBy == _userInfoCacheService.Value.UserName;

            // Only extensions flagged as outbound channels are offered.
            Extensions = ViewModel.PbxManager.Extensions
                .Where(e => e.Extension.IsOutboundChannel)
                .Select(e => e.Extension)
                .ToList();
            // Falls back to the PBX default extension when the stored extension is empty or is not
            // among the outbound ones.
            SelectedExtension = Extensions.FirstOrDefault(e => e.Number == _contact.DefaultOutboundExtension) ??
                                ViewModel.PbxManager.GetDefaultExtension();

            _isSetup = false;
            UpdateCanSave();
        }


        /// <summary>
        /// Numbers are added in Work, Home, Mobile order, and empty ones are skipped. The default
        /// is the first number marked preferred, so if the preferred type is Home but HomePhone is
        /// empty, DefaultContactNumber is null.
        /// </summary>
        private void SetupContactNumbers(IContactInfo contact)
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
                ContactNumbers.Add(new ContactNumber(contact.MobilePhone, PhoneNumberType.Mobile, contact.PreferredPhoneType == PhoneNumberType.Mobile));
            }
            DefaultContactNumber = ContactNumbers.FirstOrDefault(x => x.IsPreferred);
        }

        public override async Task Save()
        {
            if (!CanSave)
            {
                return;
            }

            // The JSON round trip yields a separate concrete ContactInfo, so a failed write leaves
            // _contact unchanged; fields are copied back only after their write succeeds.
            var serializeObject = JsonConvert.SerializeObject(_contact);
            var contactToSave = JsonConvert.DeserializeObject<ContactInfo>(serializeObject);
            // A blank label keeps the label already stored on the contact.
            contactToSave.ButtonLabel = string.IsNullOrWhiteSpace(Label) ? contactToSave.ButtonLabel : Label;
            contactToSave.DefaultOutboundExtension = SelectedExtension.Number;
            // With no default contact number, the stored preferred type is kept.
            contactToSave.PreferredPhoneType = DefaultContactNumber?.PhoneType ?? contactToSave.PreferredPhoneType;

            var isSaveContactOk = true;
            // For non-owners the contact edit is skipped and isSaveContactOk stays true, so only
            // the speed-dial result decides logging. The preferred phone type is written back only
            // when the owner's contact edit succeeds.
            if (IsContactOwned)
            {
                isSaveContactOk = await ViewModel.ContactsRepository.EditContact(contactToSave, true);
                if (isSaveContactOk)
                {
                    _contact.PreferredPhoneType = contactToSave.PreferredPhoneType;
                }
            }

            // The speed-dial write runs even if the contact write failed, so one part can succeed
            // while the other is logged as an error.
            var isSaveSpeedDialContactOk = await ViewModel.ContactsRepository.EditContactSpeedDial(contactToSave);
            if (isSaveSpeedDialContactOk)
            {
                _contact.ButtonLabel = contactToSave.ButtonLabel;
                _contact.DefaultOutboundExtension = contactToSave.DefaultOutboundExtension;
                ViewModel.ApplySettings(_contact);
            }

            if (!isSaveContactOk || !isSaveSpeedDialContactOk)
            {
                ViewModel.LogErrorSavingSettings();
            }
        }

        public override void RevertLabel()
        {
            // do nothing
        }


        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }
            // Saving is allowed if any of three things holds: the label is non-empty and differs
            // from the view model's label, the default number's type differs from the stored
            // preferred type, or the selected extension differs from the stored one. A null
            // DefaultContactNumber makes the phone-type test true. An empty stored extension is
            // compared as the PBX default: with the stored value "" and a default of "201",
            // selecting "201" counts as unchanged.
            var canSave = !(string.IsNullOrEmpty(Label) || Label.Equals(ViewModel.ButtonLabel)) ||
                          (DefaultContactNumber?.PhoneType != _contact.PreferredPhoneType) ||
                          SelectedExtension.Number != (string.IsNullOrEmpty(_contact.DefaultOutboundExtension) ? ViewModel.PbxManager.GetDefaultExtension().Number : _contact.DefaultOutboundExtension);

            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

            // Even when only the extension or number changed, a label that fails the character
            // check blocks saving.
            if (CanSave)
            {
                // Validate characters.
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }

        }
    }


}
