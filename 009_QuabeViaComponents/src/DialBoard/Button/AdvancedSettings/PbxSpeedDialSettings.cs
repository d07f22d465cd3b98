/*
 * Holds the editable settings of a PBX speed-dial button tied to a contact: the label, which of
 * the contact's phone numbers is the default, and which outbound extension dials it. Setup builds
 * the number list from the contact's business, home and mobile phones, loads the outbound
 * extensions from the PBX manager, and picks the contact's stored extension or else the manager's
 * default, all while _isSetup holds back UpdateCanSave. Afterwards each setter reruns
 * UpdateCanSave against the contact's stored values. Save writes the choices onto the contact and
 * sends it through the contacts repository, then applies or logs the outcome.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.Pbx;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    public class PbxSpeedDialSettings : Settings
    {
        private string _label;
        private ContactInfo _contact;
        /// <summary>
        /// Only extensions flagged IsOutboundChannel are offered.
        /// </summary>
        private List<IExtension> _extensions;
        private IExtension _selectedExtension;
        private bool _isSetup;
        private ObservableCollection<IContactNumber> _contactNumbers;
        private IContactNumber _defaultContactNumber;
        public bool ShowLatchingOption { get; set; }

        public PbxSpeedDialSettings(PbxSpeedDialViewModel viewModel, ICloudHubService cloudHubService)
        {
            ViewModel = viewModel;
            // True when the cloud hub lists any device.
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            Setup();
        }

        public PbxSpeedDialViewModel ViewModel { get; private set; }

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
            set => SetProperty(ref _contactNumbers, value);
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

        public List<IExtension> Extensions
        {
            get => _extensions;
            set => SetProperty(ref _extensions, value);
        }

        public IExtension SelectedExtension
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

        private void Setup()
        {
            _isSetup = true;

            // The numbers are built first, so DefaultContactNumber is assigned while _isSetup
            // still suppresses UpdateCanSave.
            SetupContactNumbers(ViewModel.Contact);
            Label = ViewModel.ButtonLabel;
            // Kept for the comparisons in UpdateCanSave and as the object Save edits and sends.
            _contact = ViewModel.Contact;

            Extensions = ViewModel.PbxManager.Extensions.Where(e => e.Extension.IsOutboundChannel)
                .Select(e => e.Extension).ToList();

            // Falls back to the PBX manager's default extension when the contact's stored outbound
            // extension is empty or not among the outbound ones.
            SelectedExtension = Extensions.FirstOrDefault(e => e.Number == _contact.DefaultOutboundExtension) ??
                                ViewModel.PbxManager.GetDefaultExtension();

            _isSetup = false;

            UpdateCanSave();
        }

        private void SetupContactNumbers(ContactInfo contact)
        {
            // Numbers are added in business, home, mobile order, each only when non-empty, and
            // flagged preferred when its type matches the contact's PreferredPhoneType.
            ContactNumbers = new ObservableCollection<IContactNumber>();

            if (!string.IsNullOrEmpty(contact.BusinessPhone))
            {
                ContactNumbers.Add(new ContactNumber(contact.BusinessPhone, PhoneNumberType.Business,
                    contact.PreferredPhoneType == PhoneNumberType.Business));
            }

            if (!string.IsNullOrEmpty(contact.HomePhone))
            {
                ContactNumbers.Add(new ContactNumber(contact.HomePhone, PhoneNumberType.Home,
                    contact.PreferredPhoneType == PhoneNumberType.Home));
            }


            if (!string.IsNullOrEmpty(contact.MobilePhone))
            {
                ContactNumbers.Add(new ContactNumber(contact.MobilePhone, PhoneNumberType.Mobile,
                    contact.PreferredPhoneType == PhoneNumberType.Mobile));
            }


            // Null when no listed number is preferred, which includes a contact with no phone
            // numbers at all.
            DefaultContactNumber = ContactNumbers.FirstOrDefault(x => x.IsPreferred);
        }

        public override async Task Save()
        {
            if (!CanSave)
            {
                return;
            }

            var contact = _contact;
            contact.ButtonLabel = Label;
            contact.DefaultOutboundExtension = SelectedExtension.Number;
            // A null phone type is saved as the enum's default value.
            // With no default contact number, the stored preferred type is kept.
            contact.PreferredPhoneType = DefaultContactNumber?.PhoneType.GetValueOrDefault() ?? contact.PreferredPhoneType;

            // A true result applies the edited contact to the view model; false only logs the
            // error.
            var result = await ViewModel.ContactsRepository.UpdateContactAsync(contact, false, true);
            if (result)
            {
                ViewModel.ApplySettings(contact);
            }
            else
            {
                ViewModel.LogErrorSavingSettings();
            }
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

            // A change counts when the label is non-empty and differs from the view model's, when
            // the default number's type differs from the stored preferred type, or when the
            // selected extension differs from the stored one, with an empty stored extension
            // standing for the PBX default. For example, a contact with no stored extension and
            // the default extension selected gives no change on that clause, while picking any
            // other outbound extension gives one.
            var canSave = (!string.IsNullOrEmpty(Label) && !Label.Equals(ViewModel.ButtonLabel))
                          || (DefaultContactNumber?.PhoneType != _contact.PreferredPhoneType)
                          || (SelectedExtension.Number != (string.IsNullOrEmpty(_contact.DefaultOutboundExtension)
                                 ? ViewModel.PbxManager.GetDefaultExtension().Number
                                 : _contact.DefaultOutboundExtension));

            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

            // Even with a change, the label must pass the character check before CanSave stays
            // true.
            if (CanSave)
            {
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }
    }
}
