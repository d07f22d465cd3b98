/*
 * Edits how a contact's speed dial button behaves: its label, preferred phone number, default
 * outbound extension, always-box-on flag and the group broadcasts it joins. Setup loads these from
 * the view model's ContactInfo and the button store's groups. Setters, and SelectGroupCommand for
 * group ticks, call UpdateCanSave. UpdateCanSave compares the current choices against the contact
 * and the view model's label. Save writes the choices into that same ContactInfo instance, calls
 * UpdateContactAsync, restores the old field values when the update does not succeed, and only on
 * success calls ViewModel.ApplySettings.
 */
using DalbeDex.Common.Models;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Constants;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Community.Contacts;
using Prism.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Components.RestCall;
using QuabeVia.Components.DynamicIntercom;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    //Technically View Model
    public class CdtSpeedDialSettings : Settings
    {
        readonly ILogService _logService;
        readonly IButtonStore _buttonStore;
        string _label;
        /// <summary>
        /// Captured in Setup; Save modifies this instance in place, and UpdateCanSave compares
        /// against it.
        /// </summary>
        ContactInfo _contact;
        List<ICdtExtensionViewModel> _extensions;
        ICdtExtensionViewModel _selectedExtension;
        bool _isSetup;
        ObservableCollection<IContactNumber> _contactNumbers;
        IContactNumber _defaultContactNumber;
        bool _boxOn;

        public CdtSpeedDialSettings(ILogService logService, ICdtSpeedDialViewModel viewModel, ICloudHubService cloudHubService, IButtonStore buttonStore)
        {
            _logService = logService;
            _buttonStore = buttonStore;
            ViewModel = viewModel;
            // The latching option is shown only when the cloud hub service reports at least one
            // device.
            ShowLatchingOption = cloudHubService.GetDevices().Any();


            Setup();
            // Group selections are plain flags on GroupBroadCastTemp items, so the view runs this
            // command to recompute CanSave after a group is toggled.
            SelectGroupCommand = new DelegateCommand(UpdateCanSave);
        }

        public bool ShowLatchingOption { get; set; }

        ObservableCollection<GroupBroadCastTemp> _groups;

        public ObservableCollection<GroupBroadCastTemp> Groups
        {
            get => _groups;
            set
            {
                // Assigning the same collection again raises no change notification.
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
                if (SetProperty(ref _boxOn, value)) UpdateCanSave();
            }
        }

        public string Label
        {
            get => _label;
            set
            {
                if(SetProperty(ref _label, value))
                    UpdateCanSave();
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
                if(SetProperty(ref _defaultContactNumber, value))
                    UpdateCanSave();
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
                if(SetProperty(ref _selectedExtension, value))
                    UpdateCanSave();
            }
        }

        public ICommand SelectGroupCommand { get; private set; }

        void Setup()
        {
            _isSetup = true;
            // The contact numbers are built while _isSetup is true, so setting
            // DefaultContactNumber there does not run UpdateCanSave.
            SetupContactNumbers(ViewModel.Contact);

            Label = ViewModel.ButtonLabel;
            _contact = ViewModel.Contact;
            Extensions = ViewModel.CdtManager.Extensions.ToList();
            // The extension is matched by the contact's stored outbound number, which is why
            // _contact must be set first; with no match, the manager's primary extension is
            // chosen.
            SelectedExtension = Extensions.FirstOrDefault(e => e.ExtensionNumber == _contact.DefaultOutboundExtension)
                                ?? ViewModel.CdtManager.GetPrimaryExtension();

            // _isSetup is cleared only here because UpdateCanSave reads Groups, which is still
            // null until the next line.
            _isSetup = false;
            Groups = new ObservableCollection<GroupBroadCastTemp>(_buttonStore.Groups.Select(g => new GroupBroadCastTemp(g)));
            foreach (var group in Groups)
            {
                // A group starts ticked when its C9RefNum is already in the contact's box-on list.
                group.IsSelected = ViewModel.Contact.BoxOnGroupBroadCasts.Contains(group.GroupDialPadItem.C9RefNum);
            }
            BoxOn = ViewModel.Contact.AlwaysBoxOn;
            // Needed when AlwaysBoxOn is false: assigning false to BoxOn changes nothing, so its
            // setter would not call UpdateCanSave.
            UpdateCanSave();
        }

        void SetupContactNumbers(ContactInfo contact)
        {
            ContactNumbers = new ObservableCollection<IContactNumber>();
            // Numbers are listed in the order Work, Home, Mobile, skipping empty ones, and each is
            // flagged preferred when its type matches the contact's preferred type.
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

            // No default is selected when no listed number is marked preferred, for example when
            // the preferred type has no number or the contact has no numbers at all.
            DefaultContactNumber = ContactNumbers.FirstOrDefault(x => x.IsPreferred);
        }

        public override async Task Save()
        {
            if (!CanSave) return;
            // This is the same ContactInfo instance held by the view model. Its fields are changed
            // before the update call and put back if the update fails.
            var contact = _contact;
            // Snapshot of every field Save is about to overwrite, used by the finally block to
            // restore them.
            var oldLabel = contact.ButtonLabel;
            var oldExtension = contact.DefaultOutboundExtension;
            var oldPhoneType = contact.PreferredPhoneType;
            var oldGroups = contact.BoxOnGroupBroadCasts;
            var oldBoxOn = contact.AlwaysBoxOn;
            contact.ButtonLabel = Label;
            contact.DefaultOutboundExtension = SelectedExtension.ExtensionNumber;
            // Without a default number, the preferred type is left as it was; a null PhoneType
            // becomes the enum's default value.
            contact.PreferredPhoneType = DefaultContactNumber == null ? contact.PreferredPhoneType : DefaultContactNumber.PhoneType.GetValueOrDefault();
            contact.BoxOnGroupBroadCasts = Groups.Where(g => g.IsSelected).Select(g => g.GroupDialPadItem.C9RefNum).ToList();
            // The comparison runs before AlwaysBoxOn is overwritten, so the KPI is logged only for
            // a real change.
            if (BoxOn != contact.AlwaysBoxOn)
            {
                _logService.Kpi($"User set speed dial Always Box-On to {BoxOn} for contact {contact.Id}");
            }

            contact.AlwaysBoxOn = BoxOn;
            // success starts false, so if UpdateContactAsync throws, the finally block still
            // restores the old fields before the exception propagates.
            var success = false;
            try
            {
                success = await ViewModel.CdtManager.ContactsRepository.UpdateContactAsync(contact);
            }
            finally
            {
                if (!success)
                {
                    contact.ButtonLabel = oldLabel;
                    contact.DefaultOutboundExtension = oldExtension;
                    contact.PreferredPhoneType = oldPhoneType;
                    contact.BoxOnGroupBroadCasts = oldGroups;
                    contact.AlwaysBoxOn = oldBoxOn;
                }
            }

            // Settings are applied to the view model only after the repository reports success.
            if (success)
            ViewModel.ApplySettings(contact);
        }

        public override void RevertLabel()
        {
            //No prefix needed
        }

        /// <summary>
        /// Groups count as unchanged only when the selected and saved lists have the same length
        /// and ContainsAllItems matches them, so order does not matter. Because &amp;&amp; binds
        /// tighter than ||, the label counts as changed only when it is non-empty and differs from
        /// ViewModel.ButtonLabel. The other terms compare against the contact's stored values.
        /// </summary>
        void UpdateCanSave()
        {
            if (_isSetup) return;
            var selectedGroups = Groups.Where(g => g.IsSelected).Select(g => g.GroupDialPadItem.C9RefNum).ToList();
            var savedGroups = ViewModel.Contact.BoxOnGroupBroadCasts.ToList();
            var sameGroups = selectedGroups.Count == savedGroups.Count && LinqExtras.ContainsAllItems(selectedGroups, savedGroups, null);
            var canSave = 
                (
                !string.IsNullOrEmpty(Label) &&
                !Label.Equals(ViewModel.ButtonLabel) ||
                DefaultContactNumber?.PhoneType != _contact.PreferredPhoneType ||
                SelectedExtension?.ExtensionNumber != _contact.DefaultOutboundExtension ||
                    BoxOn != _contact.AlwaysBoxOn ||
                !sameGroups
                );
            // CanSave is assigned only when it differs, then turned off again if the label fails
            // the character check.
            if(canSave!=CanSave)
            CanSave = canSave;
            if (CanSave)
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
        }
    }
}
