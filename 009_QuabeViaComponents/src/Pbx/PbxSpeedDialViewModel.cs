/*
 * Runs a speed-dial button for one PBX contact. It picks an outbound extension for the contact,
 * follows the call bound to the button, and turns a press into a speed dial, a resume, a release
 * or an audio device toggle. The constructor sets the extension list and the default selection,
 * then routes InvokeAction to Connect. RefreshState mirrors the call state into the pagination
 * float and the cloud hub button. ApplySettings reselects the extension when needed and pushes the
 * button again. The SelectedExtension setter and the SelectedExtensionChanged command share
 * _previousSelectedExtension.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Commands;
using Prism.Services.Dialogs;
using C9Logging.Contracts;

namespace QuabeVia.Components.Pbx
{
    public class PbxSpeedDialViewModel : PbxDialPadViewModelBase, IPbxSpeedDialViewModel, ISpeedDialViewModel
    {
        private readonly ILogService _logService;
        private readonly IPbxManager _pbxManager;
        private readonly IDialogService _dialogService;
        private readonly INotificationService _notificationService;
        private readonly IPaginationFloatManager _paginationFloatManager;

        public IContactsRepository ContactsRepository { get; }

        private ContactInfo _contact;
        private IExtension _selectedExtension;
        private IExtension _previousSelectedExtension;

        public PbxSpeedDialViewModel(
            ILogService logService,
            IPbxManager pbxManager,
            IButtonStore buttonStore,
            ContactInfo contact,
            IContactsRepository contactsRepository,
            IDialogService dialogService,
            INotificationService notificationService,
            IPaginationFloatManager paginationFloatManager,
            IUIClickModeService uiClickModeService
        ) : base(pbxManager, buttonStore, uiClickModeService)
        {
            _logService = logService;
            ContactsRepository = contactsRepository;
            _pbxManager = pbxManager;
            _dialogService = dialogService;
            _notificationService = notificationService;
            _paginationFloatManager = paginationFloatManager;
            Contact = contact;
            // Select is deferred, so every enumeration of OutboundExtensions reads the manager's
            // OutboundExtensions again rather than a snapshot taken here.
            OutboundExtensions = PbxManager.OutboundExtensions.Select(x => x.Extension);
            // This must run after Contact is assigned, because the default lookup reads Contact.
            SetDefaultSelectedExtension();
            InvokeAction = Connect;
            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            SelectedExtensionChanged = new DelegateCommand<IExtension>(
                (IExtension ext) =>
                {
                    // The KPI is logged only when the command's extension differs from the
                    // remembered one. The current selection is then remembered, so the same
                    // extension does not log twice. Example: the selection is A, and the setter
                    // switches to B, so previous becomes A. The command with B differs from A, so
                    // it logs and previous becomes B. Repeating the command with B logs nothing.
                    if (!Equals(ext, _previousSelectedExtension))
                    {
                        _previousSelectedExtension = _selectedExtension;
                        _logService.Kpi("Line selection modified");
                    }
                }
            );
            // Without this flag, RefreshState would never add this button to the pagination float
            // or remove it.
            AllowFloat = true;
        }

        public void SetDefaultSelectedExtension()
        {
            // The contact's own extension takes priority, and the default extension is used only
            // when the lookup returns null. If both are null, SelectedExtension becomes null.
            SelectedExtension = PbxManager.GetExtensionOfContact(Contact) ?? PbxManager.GetDefaultExtension();
        }

        public ICommand ShowAdvancedSettingsCommand { get; }
        public ICommand SelectedExtensionChanged { get; }
        public IEnumerable<IExtension> OutboundExtensions { get; set; }

        public ContactInfo Contact
        {
            get => _contact;
            set => SetProperty(ref _contact, value);
        }

        public IExtension SelectedExtension
        {
            get => _selectedExtension;
            set
            {
                // The old value is remembered even when the new value is equal. In that case
                // SetProperty raises nothing, and previous ends up equal to the current selection.
                _previousSelectedExtension = _selectedExtension;
                SetProperty(ref _selectedExtension, value);
            }
        }

        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            // The cache is synced with the service before it is handed back, so callers receive an
            // item that is already populated.
            var cachedSpeedDial = new PbxSpeedDialCloudHubButtonCache(this);
            cachedSpeedDial.Sync(cloudHubService);
            return cachedSpeedDial;
        }

        public override string ButtonLabel
        {
            get
            {
                // A null or empty custom label falls back to the contact's full name.
                if (!string.IsNullOrEmpty(Contact.ButtonLabel))
                {
                    return Contact.ButtonLabel;
                }

                return Contact.FullName;
            }
        }
        
        public override string C9RefNum => Contact.Id.ToString();
        public override int SortPriority => 7;

        public void ApplySettings(ContactInfo contact)
        {
            // The extension is reselected only when the incoming contact names a non-empty default
            // that differs from the current number. The lookup uses the Contact property, not the
            // parameter. Example: an incoming "201" against a selected "200" triggers a reselect.
            // A null selection also compares as different.
            if (!string.IsNullOrEmpty(contact.DefaultOutboundExtension))
            {
                if (contact.DefaultOutboundExtension != SelectedExtension?.Number)
                {
                    SetDefaultSelectedExtension();
                }
            }

            // The cloud hub button is updated on every apply, whether or not a reselection
            // happened.
            PbxManager.CloudHubService.UpdateButton(this, false);

            // ButtonLabel is computed from Contact, so it raises no change event of its own and
            // has to be notified here.
            RaisePropertyChanged(nameof(ButtonLabel));
        }

        private bool _isBoxedOn;

        public bool IsBoxedOn
        {
            get => _isBoxedOn;
            set => SetProperty(ref _isBoxedOn, value);
        }

        public void RefreshState()
        {
            // With no call the float entry is always cleared and the remembered state is
            // reset, so the next call compares against a cleared value.
            if (CallModel == null)
            {
                _paginationFloatManager.SetItem(this, false);
                _previousCanAddIntoActivity = false;
            }
            else
            {
                // The old value is captured before the chained assignment below overwrites
                // _previousCanAddIntoActivity.
                var previous = _previousCanAddIntoActivity;
                // One evaluation sets both the public flag and the remembered value. Example:
                // previous is false and the state is in activities, so both become true and the
                // float is set to true. The next refresh with the same state makes no SetItem
                // call.
                var newCanHold = CanAddIntoActivity = _previousCanAddIntoActivity = CallModel.CallState.IsInActivities();
                if (AllowFloat && previous != newCanHold)
                {
                    _paginationFloatManager.SetItem(this, newCanHold);
                }
            }

            // The button is pushed on every refresh, with or without a call.
            PbxManager.CloudHubService.UpdateButton(this, true);
        }

        private void ShowAdvancedSettings()
        {
            var speedDialSettings = new PbxSpeedDialSettings(this, PbxManager.CloudHubService);
            // The settings object goes under the key "settings". The callback is null, so no
            // dialog result is handled here.
            _dialogService.ShowDialog("AdvancedSettings",
                new DialogParameters { { "settings", speedDialSettings } }, null);
        }

        public void LogErrorSavingSettings()
        {
            _logService.Error("Updating Pbx SpeedDial Settings Failed.");
            // The failure is logged and also shown to the user as an error notification.
            _notificationService.Publish("The settings failed to apply. Please try again.", NotificationLevel.Error);
        }
        
        /// <summary>
        /// This holds the last in-activities result, so RefreshState touches the float only on a
        /// change.
        /// </summary>
        private bool _previousCanAddIntoActivity;

        public bool CanAddIntoActivity { get; private set; }

        protected override void Connect(object o)
        {
            // The type of the argument picks the mode. Arguments of other types, and false, keep
            // Touch and no number type.
            var invokeSource = InvokeSource.Touch;
            PhoneNumberType? selectedNumberType = null;
            switch (o)
            {
                // Choosing a device sets that device's preselection flag. With a live call, the
                // device is toggled with the Touch source and nothing is dialed. With no call,
                // control falls through to the dialing path, where the preselection still applies.
                case AudioDeviceTarget audioDeviceTarget:
                    switch (audioDeviceTarget)
                    {
                        case AudioDeviceTarget.Microphone:
                            PbxManager.AudioDeviceManager.IsMicrophonePreselected = true;
                            _logService.Kpi("Group Button Audio Device Microphone used");
                            break;
                        case AudioDeviceTarget.LeftHandset:
                            PbxManager.AudioDeviceManager.IsLeftHandsetPreselected = true;
                            _logService.Kpi("Group Button Audio Device Left used");
                            break;
                        default:
                            PbxManager.AudioDeviceManager.IsRightHandsetPreselected = true;
                            _logService.Kpi("Audio Device Right used");
                            break;
                    }

                    if (CallModel != null)
                    {
                        PbxManager.ToggleDevice(
                            CallModel,
                            InvokeSource.Touch
                        );
                        return;
                    }
                    break;
                case PhoneNumberType type:
                    selectedNumberType = type;
                    break;
                // Only a boxed true switches the source to Sidekick.
                case bool fromSidekick when fromSidekick:
                    invokeSource = InvokeSource.Sidekick;
                    break;
            }

            // While a second transfer or conference leg exists, a press never dials. A call that
            // is on hold, paused or shared is resumed, and any other case is released.
            if (PbxManager.CallStore.TransferLeg2 != null || PbxManager.CallStore.ConferenceLeg2 != null)
            {
                if (CallModel != null)
                {
                    if (CallModel.CallState == CallUiStates.OnHoldPaused || CallModel.CallState == CallUiStates.OnHoldShared)
                    {
                        _pbxManager.ResumePbx(CallModel, invokeSource);
                        return;
                    }
                }

                _pbxManager.ReleasePbx(CallModel, invokeSource);

                return;
            }

            // If the DialBoard Dialog is open and the dial pad extension is not the same as this
            // Then use the extension in the dial pad extension instead.
            // Otherwise use the SpeedDials own extension.
            var dialPadExtension =
                (ButtonStore.GetTraderDialPadService().DialPadItem as CallWellDialToneDialPadItem)?.DialPadButtonPad
                .SelectedExtension as PbxExtensionViewModel;
            
            // The dial pad's extension wins only when the pad is open, its item holds a
            // PbxExtensionViewModel, and that extension's number differs from this button's.
            // Example: with 200 selected and 201 on the open pad, the dial uses 201 and the pad's
            // OpenPosition.
            if (ButtonStore.GetTraderDialPadService().IsDialPadOpen() && dialPadExtension != null && dialPadExtension.ExtensionNumber != SelectedExtension.ExtensionInfo.Extension)
            {
                PbxManager.InvokeSpeedDial(Contact, CallModel,
                    invokeSource, ButtonStore.GetTraderDialPadService().OpenPosition, dialPadExtension.Extension,
                    selectedNumberType);
            }
            else
            {
                // In the fallback the position is null and the button's own selected extension is
                // used.
                PbxManager.InvokeSpeedDial(Contact, CallModel,
                    invokeSource, null, SelectedExtension,
                    selectedNumberType);
            }
        }
    }
}
