/*
 * Edits the advanced settings of one cloud dial tone extension button. The constructor loads the
 * ring tone and cadence lists and calls Setup, which copies the button's current values into both
 * the editable properties and the matching _original fields while _isSetup holds off change
 * checks. Each setter that changes a value calls UpdateCanSave, which sets CanSave when any field
 * differs from its original and the label passes a character check. Save sends a DTO built from
 * the edited values to the extension service and, on success, applies this object back to the view
 * model.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using C9CloudHub.Contracts.Services;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace C9CallTypes.CloudDialTone.AdvancedSettings
{
    public class CdtLineAppearanceSettings : Settings
    {
        private readonly ILogService _logService;
        private readonly ICdtManager _cdtManager;
        private KeyValuePair<string, string> _selectedRingToneKv;
        /// <summary>
        /// True only while Setup runs, so the setters' UpdateCanSave calls return early until all
        /// values and originals are in place.
        /// </summary>
        private bool _isSetup;
        private string _label;
        private string _selectedRingTone;
        private string _selectedRingCadence;
        private int _ringToneVolume;
        private bool _priority;
        private bool _iHoldRecall;
        private bool _uHoldRecall;
        private bool _popUp;
        private bool _float;
        private bool _remoteActiveFloat;

        //Original
        private string _originalLabel;
        private string _originalRingtone;
        private string _originalSelectedRingCadence;
        private int _originalRingToneVolume;
        private bool _originalPriority;
        private bool _originalIHoldRecall;
        private bool _originalUHoldRecall;
        private bool _originalPopUp;
        /// <summary>
        /// Baseline that UpdateCanSave compares SelectedRingTone against; Setup takes it after the
        /// ring tone is resolved, so it holds the stored key or the fallback key.
        /// </summary>
        private string _originalSelectedRingTone;
        private bool _originalFloat;
        private bool _originalRemoteActiveFloat;

        public CdtLineAppearanceSettings(CdtExtensionAppearanceModel viewModel,
            ICdtManager cdtManager,
            ICloudHubService cloudHubService,
            ILogService logService)
        {
            _logService = logService;
            _cdtManager = cdtManager;
            ViewModel = viewModel;
            // RingCadences and RingTones must be assigned before Setup, which looks up the stored
            // cadence and ring tone in them.
            RingCadences = RingCadenceExtensions.CadenceOptions;
            RingTones = cdtManager.RingtoneService.ActiveRingtones;
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            Setup();

            // Both commands go through the RingToneVolume setter, so mute (0) and max (100) update
            // CanSave just like a manual change.
            MuteAttributeVolume = new DelegateCommand(() =>
            {
                RingToneVolume = 0;
            });

            MaxAttributeVolume = new DelegateCommand(() =>
            {
                RingToneVolume = 100;
            });
        }

        public ICommand MuteAttributeVolume { get; }
        public ICommand MaxAttributeVolume { get; }
        public CdtExtensionAppearanceModel ViewModel { get; }
        public List<string> RingCadences { get; set; }
        public Dictionary<string, string> RingTones { get; set; }
        public bool ShowLatchingOption { get; set; }

        public override void RevertLabel() { }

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

        /// <summary>
        /// Choosing an entry copies its key into SelectedRingTone; that setter, not this one,
        /// triggers UpdateCanSave.
        /// </summary>
        public KeyValuePair<string, string> SelectedRingToneKV
        {
            get => _selectedRingToneKv;
            set
            {
                if (SetProperty(ref _selectedRingToneKv, value))
                {
                    SelectedRingTone = value.Key;
                }
            }
        }

        public int RingToneVolume
        {
            get => _ringToneVolume;
            set
            {
                if (SetProperty(ref _ringToneVolume, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public string SelectedRingTone
        {
            get => _selectedRingTone;
            set
            {
                if (SetProperty(ref _selectedRingTone, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public string SelectedRingCadence
        {
            get => _selectedRingCadence;
            set
            {
                if (SetProperty(ref _selectedRingCadence, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool Priority
        {
            get => _priority;
            set
            {
                if (SetProperty(ref _priority, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool IHoldRecall
        {
            get => _iHoldRecall;
            set
            {
                if (SetProperty(ref _iHoldRecall, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool UHoldRecall
        {
            get => _uHoldRecall;
            set
            {
                if (SetProperty(ref _uHoldRecall, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool PopUp
        {
            get => _popUp;
            set
            {
                if (SetProperty(ref _popUp, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool Float
        {
            get => _float;
            set
            {
                if (SetProperty(ref _float, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool RemoteActiveFloat
        {
            get => _remoteActiveFloat;
            set
            {
                // The KPI entry is written on every assignment, before the change check, so it is
                // also written by Setup and when the value does not change.
                _logService.Kpi($@"Remote Active Float Toggle {(value ? "On" : "Off")} used");
                if (SetProperty(ref _remoteActiveFloat, value))
                {
                    UpdateCanSave();
                }
            }
        }

        /// <summary>
        /// Set once in Setup from the button's recording option; it takes no part in change
        /// detection or the DTO.
        /// </summary>
        public bool IsRecorded { get; private set; }

        private void Setup()
        {
            _isSetup = true;

            var ringTone = ViewModel.ExtensionViewModel.RingTone;
            var ringCadence = ViewModel.ExtensionViewModel.RingCadence;

            // FirstOrDefault on a dictionary yields a default pair with a null Key when nothing
            // matches, which is how a missing ring tone is detected; First throws if RingTones is
            // empty.
            var rt = RingTones.FirstOrDefault(r => r.Key == ringTone);
            if (rt.Key == null)
            {
                //old nic uses wav file names, use default if not found
                rt = RingTones.First();
            }

            _originalRingtone = rt.Key;
            // Assigning the pair sets SelectedRingTone through its setter, so the next line reads
            // the resolved key as the baseline.
            SelectedRingToneKV = rt;
            _originalSelectedRingTone = SelectedRingTone;
            // Each chained assignment gives the baseline field and the editable property the same
            // value, so no field starts out changed.
            Label = _originalLabel = ViewModel.ButtonLabel;
            // A stored cadence missing from the options falls back to the first option; indexing
            // [0] throws if the list is empty.
            SelectedRingCadence
                = _originalSelectedRingCadence
                = RingCadences.FirstOrDefault(s => s.Equals(ringCadence))
                  ?? RingCadences[0];
            RingToneVolume = _originalRingToneVolume = ViewModel.ExtensionViewModel.RingToneVolume;
            Priority = _originalPriority = ViewModel.ExtensionViewModel.Priority;
            IHoldRecall = _originalIHoldRecall = ViewModel.ExtensionViewModel.IHoldRecallEnabled;
            UHoldRecall = _originalUHoldRecall = ViewModel.ExtensionViewModel.UHoldRecallEnabled;
            PopUp = _originalPopUp = ViewModel.ExtensionViewModel.AllowPopup;
            Float = _originalFloat = ViewModel.AllowFloat;
            RemoteActiveFloat = _originalRemoteActiveFloat = ViewModel.AllowRemoteActiveFloat;
            IsRecorded = ViewModel.ButtonRecordingOption == ButtonRecordingOption.On;
            // The flag is cleared before one full comparison; right after Setup every field equals
            // its original, so CanSave ends false.
            _isSetup = false;

            UpdateCanSave();
        }

        public override async Task Save()
        {
            // Nothing is sent unless UpdateCanSave last found a change with a label that passed
            // the character check.
            if (!CanSave)
            {
                return;
            }

            var extension = ToDto();

            // A false result only logs through the extension view model; the view model keeps its
            // old settings and the edits stay in this object.
            if (!await _cdtManager.ExtensionService.SaveAsync(extension))
            {
                ViewModel.ExtensionViewModel.LogErrorSavingSettings();
            }
            else
            {
                // The flag is raised only around ApplySettings so the extension view model can
                // tell that a volume change during that call comes from these settings.
                ViewModel.ExtensionViewModel.ApplyingVolumeFromAdvSettings = true;
                ViewModel.ApplySettings(this);
                ViewModel.ExtensionViewModel.ApplyingVolumeFromAdvSettings = false;
            }
        }

        /// <summary>
        /// Ids, display name, number, primary and outbound flags and divert fields come unchanged
        /// from the extension view model; the rest come from the edited properties, and a blank or
        /// whitespace-only Label keeps the button's current label.
        /// </summary>
        private CdtUserExtension ToDto()
        {
            return new CdtUserExtension
            {
                Id = ViewModel.ExtensionViewModel.Id,
                UserId = ViewModel.ExtensionViewModel.UserId,
                ExtensionId = ViewModel.ExtensionViewModel.ExtensionId,

                ButtonLabel = string.IsNullOrWhiteSpace(Label) ? ViewModel.ButtonLabel : Label,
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
                Divert = ViewModel.ExtensionViewModel.IsDivertToggleEnabled,
                DivertTarget = ViewModel.ExtensionViewModel.DivertTarget,
                AllowFloat = Float,
                RemoteActiveFloat = RemoteActiveFloat
            };
        }

        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }

            // A blank or whitespace-only label never counts as a change, and the DTO keeps the
            // current label if another field changed.
            var hasChanges = (!string.IsNullOrWhiteSpace(_label) &&
                              !_label.Equals(_originalLabel)) ||
                             SelectedRingTone != _originalSelectedRingTone ||
                             SelectedRingCadence != _originalSelectedRingCadence ||
                             Priority != _originalPriority ||
                             RingToneVolume != _originalRingToneVolume ||
                             IHoldRecall != _originalIHoldRecall ||
                             UHoldRecall != _originalUHoldRecall ||
                             PopUp != _originalPopUp ||
                             Float != _originalFloat ||
                             RemoteActiveFloat != _originalRemoteActiveFloat;

            // CanSave is assigned only when the result differs from its current value.
            if (hasChanges != CanSave)
            {
                CanSave = hasChanges;
            }

            // A change is still blocked when the label fails the character check: for example,
            // volume edited from 50 to 60 with the label untouched gives hasChanges true, and
            // CanSave then equals the check on that unchanged label.
            if (CanSave)
            {
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }
    }
}
