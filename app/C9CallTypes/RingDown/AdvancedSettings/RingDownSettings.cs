/*
 * Holds an editable copy of a ring-down button's settings. Setup seeds the copy from the view
 * model. Each bindable setter then re-runs UpdateCanSave, which compares the edited values with
 * the view model (or with the ringtone and cadence snapshots taken in Setup) and sets CanSave.
 * Save sends a PUT carrying only the fields that differ and hands this object back to the view
 * model when the call succeeds. ViewModel must be assigned before Setup, because Setup reads every
 * value from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.RingDown.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using Prism.Commands;
using Prism.Mvvm;

namespace C9CallTypes.RingDown.AdvancedSettings
{

    public class RingDownSettings : Settings
    {
        private readonly ILogService _logService;
        private string _group;
        private string _label;
        private float _ringToneVolume;
        private bool _autoSignal;
        private bool _float;
        private bool _popup;
        private bool _priority;
        /// <summary>
        /// True only while Setup runs, so that the property setters it triggers skip UpdateCanSave
        /// until all fields are seeded.
        /// </summary>
        private bool _isSetup;
        private bool _privacy;
        private string _ringTone;
        private string _ringCadence;
        private KeyValuePair<string, string> _ringTonePair;
        /// <summary>
        /// Snapshots taken in Setup. Change detection for ringtone and cadence compares against
        /// these rather than against the view model.
        /// </summary>
        private string _originalRingTone;
        private string _originalRingCadence;

        public RingDownSettings(RingDownViewModel viewModel, ILogService logService, ICloudHubService cloudHubService)
        {
            _logService = logService;
            ViewModel = viewModel;

            // The latching option is shown only when the cloud hub reports at least one device.
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            Setup();

            MuteAttributeVolume = new DelegateCommand(() => { RingToneVolume = 0; });
            // The two volume commands set fixed endpoints of 0 and 50. Each goes through the
            // RingToneVolume setter, so CanSave is recomputed.
            MaxAttributeVolume = new DelegateCommand(() => { RingToneVolume = 50; });
        }

        public bool ShowLatchingOption { get; set; }
        public ICommand MuteAttributeVolume { get; }
        public ICommand MaxAttributeVolume { get; }
        public RingDownViewModel ViewModel { get; }

        public string Label
        {
            get => _label;
            set { if (SetProperty(ref _label, value)) { UpdateCanSave(); } }
        }

        public string RingTone
        {
            get => _ringTone;
            set { if (SetProperty(ref _ringTone, value)) { UpdateCanSave(); } }
        }

        public string RingCadence
        {
            get => _ringCadence;
            set { if (SetProperty(ref _ringCadence, value)) { UpdateCanSave(); } }
        }

        public KeyValuePair<string, string> SelectedRingTonePair
        {
            get => _ringTonePair;
            // Picking a pair pushes its key into RingTone, and that setter is what triggers
            // UpdateCanSave.
            set { if (SetProperty(ref _ringTonePair, value)) { RingTone = value.Key; } }
        }

        public float RingToneVolume
        {
            get => _ringToneVolume;
            set { if (SetProperty(ref _ringToneVolume, value)) { UpdateCanSave(); } }
        }

        public bool AutoSignal
        {
            get => _autoSignal;
            set { if (SetProperty(ref _autoSignal, value)) { UpdateCanSave(); } }
        }

        public bool Float
        {
            get => _float;
            set { if (SetProperty(ref _float, value)) { UpdateCanSave(); } }
        }

        public bool PopUp
        {
            get => _popup;
            set { if (SetProperty(ref _popup, value)) { UpdateCanSave(); } }
        }

        public bool Priority
        {
            get => _priority;
            set { if (SetProperty(ref _priority, value)) { UpdateCanSave(); } }
        }

        public string Group
        {
            get => _group;
            // Has no UpdateCanSave call, so a change here never affects CanSave.
            private set => SetProperty(ref _group, value);
        }

        public bool IsRecorded { get; private set; }

        private void Setup()
        {
            _isSetup = true;
            Label = ViewModel.ButtonLabel;
            RingToneVolume = (float)ViewModel.RingToneVolume;
            AutoSignal = ViewModel.AutoSignal;
            Float = ViewModel.AllowFloat;
            PopUp = ViewModel.AllowPopupNotification;
            Priority = ViewModel.Priority;
            // Uses the view model's ringtone, or the service default when it is null. First throws
            // InvalidOperationException if no RingTones key matches.
            SelectedRingTonePair = ViewModel.RingdownAttributeService.RingTones.First(r => r.Key == (ViewModel.RingTone ?? ViewModel.RingdownAttributeService.DefaultRingTone));
            _originalRingTone = RingTone;
            var cadence = ViewModel.RingCadence ?? ViewModel.RingdownAttributeService.DefaultRingCadence;
            // Chained assignment, so the edited cadence and its snapshot start out identical.
            RingCadence = _originalRingCadence = cadence;
            IsRecorded = ViewModel.ButtonRecordingOption == ButtonRecordingOption.On;
            _isSetup = false;
            // One recompute after seeding. CanSave starts false unless the view model's own values
            // already differ, for example a null view-model RingTone compared against the default
            // tone.
            UpdateCanSave();
        }

        public override async Task Save()
        {
            if (!CanSave)
                return;

            // The DTO carries only the button Id plus each field that differs. Volume must differ
            // by more than 0.5 to be sent: 30.4 against 30 is omitted, while 31 against 30 is
            // included.
            var dto = new userButtonArr() { Id = ViewModel.Button.Id };
            if (!string.IsNullOrWhiteSpace(Label) && Label != ViewModel.ButtonLabel) { dto.ButtonLabel = Label; }
            if (Math.Abs(RingToneVolume - ViewModel.RingToneVolume) > 0.5) { dto.RingToneVolume = RingToneVolume; }
            if (AutoSignal != ViewModel.AutoSignal) { dto.AutoSignal = AutoSignal; }
            if (Float != ViewModel.AllowFloat) { dto.AllowFloat = Float; }
            if (PopUp != ViewModel.AllowPopupNotification) { dto.AllowPopUp = PopUp; }
            if (Priority != ViewModel.Priority) { dto.Priority = Priority; }
            // Compared with the view model's stored value rather than the Setup snapshot. When
            // that stored value is null, the defaulted tone chosen in Setup counts as a difference
            // and is sent.
            if (RingTone != ViewModel.RingTone)
            {
                dto.RingTone = RingTone;
                _logService.Kpi("Ringdown ringtone updated");
            }

            if (RingCadence != ViewModel.RingCadence) 
            {
                dto.RingCadence = RingCadence;
                _logService.Kpi("Ringdown ring cadence updated");
            }

            var query = new Dictionary<string, string> { { "action", "user" }, { "cmd", "V3Button" } };
            // The PUT response is deserialized as a userButtonArrList.
            var result = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(query, dto) ;

            // The result is logged whatever its status.
            ViewModel.LogSettingsResult(result);

            if (result.IsSuccessStatusCode)
            {
                // The view model takes the new values only on success. On failure, this object
                // keeps the edited values and CanSave stays as it was.
                ViewModel.ApplySettings(this);
            }
        }

        public override void RevertLabel()
        {
            // Resetting through the setter makes UpdateCanSave drop the label from the change set.
            Label = ViewModel.ButtonLabel;
        }

        private void UpdateCanSave()
        {
            if (_isSetup)
                return;

            // The label counts as changed only when it is non-empty and differs from the saved
            // label. Because && binds tighter than ||, _label.Equals is reached only when Label is
            // non-null.
            var hasChanges = Label?.Length > 0 && !_label.Equals(ViewModel.ButtonLabel)  ||
                             (Math.Abs(RingToneVolume - ViewModel.RingToneVolume) > 0.5) ||
                             AutoSignal != ViewModel.AutoSignal ||
                             Float != ViewModel.AllowFloat ||
                             PopUp != ViewModel.AllowPopupNotification ||
                             Priority != ViewModel.Priority ||
                             RingTone != _originalRingTone ||
                             RingCadence != _originalRingCadence;

            // CanSave is written only when its value actually changes.
            if (hasChanges != CanSave)
                CanSave = hasChanges;

            // Even with changes present, saving also requires the label to pass
            // IsAlphaNumericWhiteSpaceSpecialChars.
            if (CanSave)
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
        }
    }
}
