/*
 * Drives a speed-dial button for one contact. It chooses which outbound extension to dial from,
 * opens the advanced settings dialog, and keeps the button in the float page in step with its
 * call's activity state. The constructor picks the extension from the contact, or else the
 * manager's default. RefreshState then reacts to call state changes by adding or removing the
 * button from the float. Connect handles a press: it decides between toggling the audio device,
 * resolving or releasing a pending transfer or conference leg, or invoking the speed dial. In that
 * last case it uses either the open dial pad's extension or the selected one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.Pbx.AdvancedSettings;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.CallManager;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.CallWell;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Contracts.Contacts;
using DrameNix.Contracts.Pagination;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace C9CallTypes.Pbx
{
    public class PbxSpeedDialViewModel : PbxDialPadViewModelBase, IPbxSpeedDialViewModel
    {
        private readonly ILogService _logService;
        private readonly IPbxManager _pbxManager;
        public IContactsRepository ContactsRepository { get; }
        private readonly IDialogService _dialogService;
        private readonly INotificationService _notificationService;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly IUserInfoCacheService _userInfoCacheService;

        private IContactInfo _contact;

        private IExtension _selectedExtension;
        /// <summary>
        /// Last extension seen before a change. The selection command compares against it so that
        /// repeated notifications for the same pick log only once.
        /// </summary>
        private IExtension _previousSelectedExtension;
        /// <summary>
        /// Activity state from the previous RefreshState. The float page is touched only when the
        /// state differs from this value.
        /// </summary>
        private bool _previousCanAddIntoActivity;
        private bool _isBoxedOn;

        public PbxSpeedDialViewModel(ILogService logService, IPbxManager pbxManager, IButtonStore buttonStore,
            ContactInfo contact, IContactsRepository contactsRepository, IDialogService dialogService,
            INotificationService notificationService, IPaginationFloatManager paginationFloatManager, 
            ICloudHubService cloudHubService, IUIClickModeService uiClickModeService, IUserInfoCacheService userInfoCacheService) : base(pbxManager, buttonStore, cloudHubService, uiClickModeService)
        {
            _logService = logService;
            ContactsRepository = contactsRepository;
            _pbxManager = pbxManager;
            _dialogService = dialogService;
            _notificationService = notificationService;
            _paginationFloatManager = paginationFloatManager;
            _userInfoCacheService = userInfoCacheService;

            Contact = contact;
            // Lazy projection over the manager's outbound extensions, so it is re-evaluated on
            // every enumeration.
            OutboundExtensions = PbxManager.OutboundExtensions.Select(x => x.Extension);

            // Must run after Contact is assigned, because the default lookup reads Contact.
            SetDefaultSelectedExtension();

            InvokeAction = Connect;
            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            // The setter has already stored the old value as previous, so a real change to ext
            // logs once. Setting previous to the current selection then keeps a repeated
            // notification for the same ext from logging again.
            SelectedExtensionChanged = new DelegateCommand<IExtension>(ext =>
            {
                if (!object.Equals(ext, _previousSelectedExtension))
                {
                    _previousSelectedExtension = _selectedExtension;
                    _logService.Kpi("Line selection modified", Array.Empty<Loggers>());
                }
            });
            // Speed dials always allow floating, which lets RefreshState move the button in and
            // out of the float page.
            AllowFloat = true;
        }

        public void SetDefaultSelectedExtension()
        {
            // The contact's own extension wins. The manager's default is used only when that
            // lookup returns null.
            SelectedExtension = PbxManager.GetExtensionOfContact(Contact) ?? PbxManager.GetDefaultExtension();
        }

        public ICommand ShowAdvancedSettingsCommand { get; }

        public ICommand SelectedExtensionChanged { get; }

        public IEnumerable<IExtension> OutboundExtensions { get; set; }

        public IContactInfo Contact
        {
            get { return _contact; }
            set
            {
                SetProperty(ref _contact, value);
            }
        }

        public IExtension SelectedExtension
        {
            get { return _selectedExtension; }
            set
            {
                // Records the old value even when SetProperty finds no change and raises nothing.
                _previousSelectedExtension = _selectedExtension;
                SetProperty(ref _selectedExtension, value);
            }
        }

        public override string ButtonLabel
        {
            get
            {
                // Falls back to the contact's full name when the custom label is null or empty.
                return string.IsNullOrEmpty(Contact.ButtonLabel)
                               ? Contact.FullName
                               : Contact.ButtonLabel;
            }
        }

        protected override Task ToggleIsLatching()
        {
            // Speed dials have no latching mode, so any call to this throws.
            throw new NotSupportedException();
        }

        public override string C9RefNum => Contact.Id.ToString();
        public override int SortPriority => 7;

        public void ApplySettings(IContactInfo contact)
        {
            // Reselects only when the contact names a default extension that differs from the
            // current one's Number. For example, "2001" against a selected "2000" triggers it. The
            // reselection reads the Contact property, not this parameter.
            if (!string.IsNullOrEmpty(contact.DefaultOutboundExtension))
            {
                if (contact.DefaultOutboundExtension != SelectedExtension?.Number)
                {
                    SetDefaultSelectedExtension();
                }
            }

            // The button update and label refresh run whether or not the extension changed.
            CloudHubService.UpdateButton(this);
            RaisePropertyChanged(nameof(ButtonLabel));
        }

        public bool IsBoxedOn
        {
            get { return _isBoxedOn; }
            set
            {
                SetProperty(ref _isBoxedOn, value);
            }
        }

        public void RefreshState()
        {
            // With no call, the button is always taken out of the float and the remembered
            // state is reset, so the next call's activity adds it again.
            if (CallModel == null)
            {
                _paginationFloatManager.SetItem(this, false);
                _previousCanAddIntoActivity = false;
            }
            else
            {
                // The chained assignment computes IsInActivities once and stores it both as
                // CanAddIntoActivity and as the remembered state. For example, a previous false
                // and a current true add the button to the float, and a later refresh still at
                // true does nothing.
                bool previousInActivity = _previousCanAddIntoActivity,
                    currentActivity = _previousCanAddIntoActivity = CanAddIntoActivity = CallModel.CallState.IsInActivities();

                if (AllowFloat && previousInActivity != currentActivity)
                {
                    _paginationFloatManager.SetItem(this, currentActivity);
                }
            }
            // Runs in both branches, so the button is updated after every refresh.
            CloudHubService.UpdateButton(this, true);
        }

        private void ShowAdvancedSettings()
        {
            var settings = new PbxSpeedDialSettings(this, CloudHubService, this._userInfoCacheService);
            // The dialog reads its settings object under the "settings" key.
            var param = new DialogParameters
            {
                {"settings", settings}
            };
            _dialogService.ShowDialog("AdvancedSettings", param, null);
        }

        public void LogErrorSavingSettings()
        {
            _logService.Error("Updating Pbx SpeedDial Settings Failed.", Array.Empty<Loggers>());
            _notificationService.Publish("The settings failed to apply. Please try again.", NotificationLevel.Error);
        }

        public bool CanAddIntoActivity { get; private set; }

        protected override void Connect(object o)
        {
            //Preselect device 
            InvokeSource invokeSource = InvokeSource.P2P;

            PhoneNumberType? type = null;
            // Any target other than Microphone or AudioHandsetLeft is treated as the right
            // handset.
            if (o is AudioDeviceTarget target)
            {
                if (target == AudioDeviceTarget.Microphone)
                {
                    PbxManager.AudioDeviceManager.IsMicrophonePreselected = true;
                    _logService.Kpi("Group Button Audio Device Microphone used", Array.Empty<Loggers>());
                }
                else if (target == AudioDeviceTarget.AudioHandsetLeft)
                {
                    PbxManager.AudioDeviceManager.IsLeftHandsetPreselected = true;
                    _logService.Kpi("Group Button Audio Device Left used", Array.Empty<Loggers>());
                }
                else
                {
                    PbxManager.AudioDeviceManager.IsRightHandsetPreselected = true;
                    _logService.Kpi("Audio Device Right used", Array.Empty<Loggers>());
                }

                //If we are already on the call, toggle keypad mode
                if (CallModel != null)
                {
                    PbxManager.ToggleDevice(CallModel, InvokeSource.P2P);
                    return;
                }
            }
            else if (o is PhoneNumberType phoneNumberType)
            {
                type = phoneNumberType;
            }
            else if (o is bool invoked && invoked)
            {
                invokeSource = InvokeSource.DialPad;
            }

            //Transfer / Conference Processing
            if (PbxManager.CallStore.TransferLeg2 != null || PbxManager.CallStore.ConferenceLeg2 != null)
            {
                if (CallModel != null && (CallModel.CallState == CallUiStates.Held || CallModel.CallState == CallUiStates.Ringing))
                {
                    _pbxManager.ResumePbx(CallModel, invokeSource);
                }
                else
                {
                    _pbxManager.ReleasePbx(CallModel, invokeSource);
                }

                return;
            }

            //If the dialpad is opened elsewhere, keep it on where is is opened and ignore the selected extension. For example, speed dial for Line 18 is clicked but dialpad is opened using Line 11;
            //Therefore dialpad needs to stay on Extension 11 instead of Line 18

            if (ButtonStore.GetTraderDialPadService().IsDialPadOpen() &&
                ButtonStore.GetTraderDialPadService().DialPadItem is ICallWellDialToneDialPadItem item &&
                item.DialPadButtonPad.SelectedExtension is IPbxExtensionViewModel ext &&
                ext.ExtensionNumber != SelectedExtension.ExtensionInfo.Extension)
            {
                PbxManager.InvokeSpeedDial(Contact, CallModel, invokeSource, ButtonStore.GetTraderDialPadService().OpenPosition, ext.Extension, type);
                return;
            }

            // Otherwise it dials from the selected extension with no pad position. The number type
            // stays null unless the press carried a PhoneNumberType.
            PbxManager.InvokeSpeedDial(Contact, CallModel, invokeSource, null, SelectedExtension, type);
        }
    }
}
