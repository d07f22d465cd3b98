/*
 * Holds an editable copy of one CDT extension button's ringtone, cadence, volume, label and
 * call-handling flags for an advanced-settings view, and writes it back only when something
 * changed. The constructor fills the option lists and then runs Setup. Setup copies the
 * extension's current values into the bindable properties and into matching original fields while
 * _isSetup holds off CanSave checks. Once setup is done, the property setters that change a value
 * call UpdateCanSave, which compares the fields with their originals and checks the label. Save
 * builds a DTO from these values plus unchanged extension data, sends it to the extension service,
 * and on success passes this object to ViewModel.ApplySettings.
 */
using DrameNix.Common.Components.ProtoWrapper;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Constants;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using Prism.Commands;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    //Technically View Model
    public class CdtLineAppearanceSettings : Settings
    {
        readonly ILogService _logService;
        readonly ICdtManager _cdtManager;
        /// <summary>
        /// The ringtone dictionary entry bound to the picker; its key is mirrored into
        /// _selectedRingTone, which is the value compared and saved.
        /// </summary>
        KeyValuePair<string, string> _selectedRingToneKv;
        /// <summary>
        /// True only while Setup runs, so UpdateCanSave returns early instead of comparing against
        /// original fields that are not yet filled in.
        /// </summary>
        bool _isSetup;
        string _label;
        string _selectedRingTone;
        string _selectedRingCadence;
        int _ringToneVolume;
        bool _priority;
        bool _iHoldRecall;
        bool _uHoldRecall;
        bool _popUp;
        bool _float;
        bool _remoteActiveFloat;
        /// <summary>
        /// Snapshot fields taken once in Setup; UpdateCanSave treats a property as changed when it
        /// differs from its snapshot here.
        /// </summary>
        string _originalLabel;
        string _originalRingtone;
        string _originalSelectedRingCadence;
        int _originalRingToneVolume;
        bool _originalPriority;
        bool _originalIHoldRecall;
        bool _originalUHoldRecall;
        bool _originalPopUp;
        string _originalSelectedRingTone;
        bool _originalFloat;
        bool _originalRemoteActiveFloat;

        public CdtLineAppearanceSettings(ICdtExtensionAppearanceModel viewModel, ICdtManager cdtManager,
            ICloudHubService cloudHubService, ILogService logService)
        {
            _logService = logService;
            _cdtManager = cdtManager;
            ViewModel = viewModel;
            RingCadences = RingCadenceExtensions.CadenceOptions;
            RingTones = cdtManager.RingtoneService.ActiveRingtones;
            // The latching option is shown only when the cloud hub service reports at least one
            // device.
            ShowLatchingOption = cloudHubService.GetDevices().Any();

            // Setup reads RingTones and RingCadences, so it must run after the two assignments
            // above.
            Setup();
            // Both commands go through the RingToneVolume setter, so muting (0) or maxing (100) a
            // volume that was 50 enables saving like any other change.
            MuteAttributeVolume = new DelegateCommand(() => RingToneVolume = 0);
            MaxAttributeVolume = new DelegateCommand(() => RingToneVolume = 100);
        }

        public ICommand MuteAttributeVolume { get; }

        public ICommand MaxAttributeVolume { get; }

        public ICdtExtensionAppearanceModel ViewModel { get; }

        public List<string> RingCadences { get; set; }
        
        public Dictionary<string, string> RingTones { get; set; }

        public bool ShowLatchingOption { get; set; }

        public override void RevertLabel()
        {
            //No prefix to strip for this extension type
        }

        public string Label
        {
            get => _label;
            set
            {
                if(SetProperty(ref _label, value)) UpdateCanSave();
            }
        }

        public KeyValuePair<string, string> SelectedRingToneKV
        {
            get => _selectedRingToneKv;
            set
            {
                // This setter does not call UpdateCanSave itself; copying the key into
                // SelectedRingTone triggers that setter, which does.
                if(SetProperty(ref _selectedRingToneKv, value)) SelectedRingTone = value.Key;
            }
        }

        public int RingToneVolume
        {
            get => _ringToneVolume;
            set
            {
                if (SetProperty(ref _ringToneVolume, value)) UpdateCanSave();
            }
        }

        public string SelectedRingTone
        {
            get => _selectedRingTone;
            set
            {
                if(SetProperty(ref _selectedRingTone, value)) UpdateCanSave();
            }
        }

        public string SelectedRingCadence
        {
            get => _selectedRingCadence;
            set
            {
                if(SetProperty(ref _selectedRingCadence, value)) UpdateCanSave();
            }
        }

        public bool Priority
        {
            get => _priority;
            set
            {
                if(SetProperty(ref _priority, value)) UpdateCanSave();
            }
        }

        public bool IHoldRecall
        {
            get => _iHoldRecall;
            set
            {
                if(SetProperty(ref _iHoldRecall, value)) UpdateCanSave();
            }
        }
        
        public bool UHoldRecall
        {
            get => _uHoldRecall;
            set
            {
                if(SetProperty(ref _uHoldRecall, value)) UpdateCanSave();
            }
        }

        public bool PopUp
        {
            get => _popUp;
            set
            {
                if(SetProperty(ref _popUp, value)) UpdateCanSave();
            }
        }
        
        public bool Float
        {
            get => _float;
            set
            {
                if(SetProperty(ref _float, value)) UpdateCanSave();
            }
        }

        public bool RemoteActiveFloat
        {
            get => _remoteActiveFloat;
            set
            {
                // The KPI is logged on every assignment, before SetProperty, so it also fires when
                // the value is unchanged and when Setup assigns the initial value.
                _logService.Kpi("Remote Active Float Toggle "+(value?"On":"Off")+" used");
                if(SetProperty(ref _remoteActiveFloat, value)) UpdateCanSave();
            }
        }

        /// <summary>
        /// Set once in Setup from the recording option, and true only for
        /// ButtonRecordingOption.Always; it is neither compared in UpdateCanSave nor written by
        /// ToDto.
        /// </summary>
        public bool IsRecorded { get; private set; }

        void Setup()
        {
            _isSetup = true;
            var currentRingTone = ViewModel.ExtensionViewModel.RingTone;
            var currentRingCadence = ViewModel.ExtensionViewModel.RingCadence;
            // A ringtone missing from the active list yields a default pair whose Key is null, so
            // the first active ringtone is used instead. For example, if the current tone is not
            // among the active ones, the first entry becomes both the selection and the original,
            // so the substitution does not count as a change. First throws when RingTones is
            // empty.
            var defRing = RingTones.FirstOrDefault(r => r.Key == currentRingTone);
            if (defRing.Key==null) defRing = RingTones.First();
            _originalRingtone = defRing.Key;
            SelectedRingToneKV = defRing;
            // Read back after the KV setter has copied the key, so the original matches exactly
            // what SelectedRingTone now holds.
            _originalSelectedRingTone = SelectedRingTone;

            // Each chained assignment gives the property and its original the same value, so
            // nothing counts as changed right after setup.
            Label = _originalLabel = ((IDialPadItem)ViewModel).ButtonLabel;

            // A stored cadence that is not among the options falls back to the first option.
            SelectedRingCadence = _originalSelectedRingCadence = RingCadences.FirstOrDefault(s=>s.Equals(currentRingCadence)) 
                                                                 ?? RingCadences[0];

            RingToneVolume = _originalRingToneVolume = ViewModel.ExtensionViewModel.RingToneVolume;
            Priority = _originalPriority = ViewModel.ExtensionViewModel.Priority;
            IHoldRecall = _originalIHoldRecall = ViewModel.ExtensionViewModel.IHoldRecallEnabled;
            UHoldRecall = _originalUHoldRecall = ViewModel.ExtensionViewModel.UHoldRecallEnabled;
            PopUp = _originalPopUp = ViewModel.ExtensionViewModel.AllowPopup;
            Float = _originalFloat = ((IDialPadItem) ViewModel).AllowFloat;
            RemoteActiveFloat = _originalRemoteActiveFloat = ((IDialPadItem)ViewModel).AllowRemoteActiveFloat;
            IsRecorded = ((IRecordingOnDemandAware) ViewModel).ButtonRecordingOption == ButtonRecordingOption.Always;
            // _isSetup is cleared before the final call so the comparisons actually run; with
            // every field equal to its original, they yield false.
            _isSetup = false;
            UpdateCanSave();
        }

        public override async Task Save()
        {
            // Nothing is sent when no field differs from its original or when the label fails the
            // character check.
            if (!CanSave) return;

            var cdtUserExtension = ToDto();
            var success = await _cdtManager.ExtensionService.SaveAsync(cdtUserExtension);

            if (!success)
                ViewModel.ExtensionViewModel.LogErrorSavingSettings();
            else
            {
                // The flag is raised only around ApplySettings and lowered right after it returns.
                ViewModel.ExtensionViewModel.ApplyingVolumeFromAdvSettings = true;
                ViewModel.ApplySettings(this);
                ViewModel.ExtensionViewModel.ApplyingVolumeFromAdvSettings = false;
            }
        }

        /// <summary>
        /// Combines the edited values with identity, number, primary/outbound and divert fields
        /// copied unchanged from the extension view model.
        /// </summary>
        DrariRia.Dto.CdtUserExtension ToDto()
        {
            return new DrariRia.Dto.CdtUserExtension
            {
                Id = ViewModel.ExtensionViewModel.Id,
                UserId = ViewModel.ExtensionViewModel.UserId,
                ExtensionId = ViewModel.ExtensionViewModel.ExtensionId,
                ButtonLabel = Label,
                DisplayName = ViewModel.ExtensionViewModel.FirmLineDisplayName,
                ExtensionNumber = ViewModel.ExtensionViewModel.ExtensionNumber,
                IsPrimary = ViewModel.ExtensionViewModel.IsPrimary,
                IsOutbound = ViewModel.ExtensionViewModel.IsOutboundChannel,
                AllowPopUp = PopUp,
                Priority = Priority,
                Ringtone = SelectedRingTone,
                RingToneVolume = RingToneVolume,
                RingCadence = SelectedRingCadence,
                IHoldRecallEnabled = IHoldRecall,
                UHoldRecallEnabled = UHoldRecall,
                Divert = ViewModel.ExtensionViewModel.Divert,
                DivertTarget = ViewModel.ExtensionViewModel.DivertTarget,
                AllowFloat = Float,
                RemoteActiveFloat = RemoteActiveFloat
            };
        }

        /// <summary>
        /// Any single difference makes the settings savable, except the label: a blank or
        /// whitespace label never counts as a change, so clearing it alone leaves saving off. Even
        /// when something changed, the label must still pass IsAlphaNumericWhiteSpaceSpecialChars,
        /// or CanSave ends up false.
        /// </summary>
        void UpdateCanSave()
        {
            if (_isSetup) return;
            var canSave = 
                (!string.IsNullOrWhiteSpace(_label) && !_label.Equals(_originalLabel)) ||
                SelectedRingTone != _originalSelectedRingTone ||
                SelectedRingCadence != _originalSelectedRingCadence ||
                Priority != _originalPriority ||
                RingToneVolume != _originalRingToneVolume ||
                IHoldRecall != _originalIHoldRecall ||
                UHoldRecall != _originalUHoldRecall ||
                PopUp != _originalPopUp ||
                Float != _originalFloat ||
                RemoteActiveFloat != _originalRemoteActiveFloat;
            // CanSave is assigned only when it differs, and can then be turned back off by the
            // label check below.
            if(canSave!=CanSave)
                CanSave  = canSave;
            if (CanSave)
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
        }
    }
}
