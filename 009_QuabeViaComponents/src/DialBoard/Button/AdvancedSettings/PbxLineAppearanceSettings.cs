/*
 * Holds the editable advanced settings of a PBX line-appearance button. The constructor copies the
 * extension's stored label, ringtone, cadence, volume, priority, hold-recall and pop-up values
 * into bindable properties and keeps a second copy of each as its original. Every property setter
 * calls UpdateCanSave, which sets CanSave when a value differs from its original and the label
 * passes the character check. Setup raises _isSetup so those setters skip UpdateCanSave until all
 * originals are recorded, then runs it once. Save writes the edited values onto the extension's
 * ExtensionInfo and sends it through the extension cache service, then applies the settings on
 * success or logs the failure.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrariRia.Dto;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.Pbx;
using Prism.Commands;
using System.Windows.Input;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    public class PbxLineAppearanceSettings : Settings
    {
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        /// <summary>
        /// Pair picked in the ringtone list, key first; its key is copied into SelectedRingTone,
        /// which is what change tracking and Save use.
        /// </summary>
        private KeyValuePair<string, string> _selectedRingToneKv;
        /// <summary>
        /// True only while Setup is loading values, so setters do not compute CanSave from
        /// half-loaded state.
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

        /// <summary>
        /// Values read from the extension in Setup; the cadence, volume, priority, hold-recall and
        /// pop-up originals are what UpdateCanSave compares against.
        /// </summary>
        private string _originalLabel;
        private string _originalRingtone;
        private string _originalSelectedRingCadence;
        private int _originalRingToneVolume;
        private bool _originalPriority;
        private bool _originalIHoldRecall;
        private bool _originalUHoldRecall;
        private bool _originalPopUp;

        /// <summary>
        /// Ringtone key as it stood at the end of Setup; UpdateCanSave compares SelectedRingTone
        /// with it.
        /// </summary>
        private string _originalSelectedRingTone;
        /// <summary>
        /// True when the cloud hub reports at least one device, evaluated once in the constructor.
        /// </summary>
        public bool ShowLatchingOption { get; set; }
        public ICommand MuteAttributeVolume { get; }
        public ICommand MaxAttributeVolume { get; }

        public PbxExtensionAppearanceViewModel ViewModel { get; }
        /// <summary>
        /// Cadence options and the ringtone table (key to display text) are taken once here; Setup
        /// falls back to the first entry of each when the extension's stored value is not found.
        /// </summary>
        public List<string> RingCadences { get; set; }
        public Dictionary<string, string> RingTones { get; set; }

        public PbxLineAppearanceSettings(PbxExtensionAppearanceViewModel viewModel, IRingtoneService ringtoneService, IUserPreferenceCacheService userPreferenceCacheService, IExtensionInfoCacheService extensionInfoCacheService, ICloudHubService cloudHubService)
        {
            _userPreferenceCacheService = userPreferenceCacheService;
            _extensionInfoCacheService = extensionInfoCacheService;
            ViewModel = viewModel;
            RingCadences = RingCadenceExtensions.CadenceOptions;
            RingTones = ringtoneService.ActiveRingtones;
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            // Setup must run after RingCadences and RingTones are assigned because it looks the
            // stored values up in them; both need at least one entry for the fallbacks to work.
            Setup();

            // Both commands go through the RingToneVolume setter, so muting to 0 or maxing to 100
            // re-evaluates CanSave like a manual change.
            MuteAttributeVolume = new DelegateCommand(() =>
            {
                RingToneVolume = 0;
            });

            MaxAttributeVolume = new DelegateCommand(() =>
            {
                RingToneVolume = 100;
            });
        }

        public override void RevertLabel()
        {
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

        public KeyValuePair<string, string> SelectedRingToneKV
        {
            get { return _selectedRingToneKv; }
            set
            {
                // Only the copied key reaches UpdateCanSave, through the SelectedRingTone setter;
                // the pair itself does not trigger it.
                if (SetProperty(ref _selectedRingToneKv, value))
                {
                    SelectedRingTone = value.Key;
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

        private void Setup()
        {
            _isSetup = true;

            var ringtoneId = ViewModel.ExtensionViewModel.Extension.Ringtone;
            var ringcadence = ViewModel.ExtensionViewModel.Extension.RingCadence;

            // KeyValuePair is a struct, so a missed lookup yields a pair with a null key rather
            // than null; the null-key test detects that case.
            var ringtone = RingTones.FirstOrDefault(r => r.Key == ringtoneId);
            if (ringtone.Key == null)
            {
                //couldn't find it
                ringtone = RingTones.First();
            }

            _originalRingtone = ringtone.Key;
            // _originalSelectedRingTone is read back after this setter has copied the key into
            // SelectedRingTone, so it equals _originalRingtone.
            SelectedRingToneKV = ringtone;
            _originalSelectedRingTone = SelectedRingTone;

            // The label shown is built by ButtonLabel from the extension's display name and stored
            // as the original label too.
            Label = _originalLabel = ViewModel.ButtonLabel.LineAppearanceButtonLabel(ViewModel.ExtensionViewModel.Extension.DisplayName);

            // A stored cadence that is null or not among the options falls back to
            // RingCadences[0].
            SelectedRingCadence = _originalSelectedRingCadence =
                RingCadences.FirstOrDefault(s => s.Equals(ringcadence)) ?? RingCadences[0];

            RingToneVolume = _originalRingToneVolume = ViewModel.ExtensionViewModel.Extension.RingVolume;
            Priority = _originalPriority = ViewModel.ExtensionViewModel.Extension.Priority;
            IHoldRecall = _originalIHoldRecall = ViewModel.ExtensionViewModel.Extension.IHoldRecallEnabled;
            UHoldRecall = _originalUHoldRecall = ViewModel.ExtensionViewModel.Extension.UHoldRecallEnabled;
            PopUp = _originalPopUp = ViewModel.ExtensionViewModel.Extension.ToastMessageEnabled;

            // Cleared only after every original is recorded; the single UpdateCanSave call then
            // starts from a state where no setting differs from its original.
            _isSetup = false;

            UpdateCanSave();
        }

        public override async Task Save()
        {
            // Nothing is written when no setting changed or the label failed the character check.
            if (!CanSave)
            {
                return;
            }

            var ext = ViewModel.ExtensionViewModel.Extension.ExtensionInfo;
            ext.ButtonLabel = Label;
            ext.Ringtone = SelectedRingTone;
            ext.RingCadence = SelectedRingCadence;
            ext.RingVolume = RingToneVolume;
            ext.Priority = Priority;
            ext.IHoldRecallEnabled = IHoldRecall;
            ext.UHoldRecallEnabled = UHoldRecall;
            // A save always turns button-board floating on, whatever it was before.
            ext.ButtonBoardFloatEnabled = true;
            ext.ToastMessageEnabled = PopUp;

            // The update carries just this one extension; its boolean result picks between
            // applying the settings and logging the error.
            var updated = await _extensionInfoCacheService.UpdateExtensionAsync(new List<ExtensionInfo>() {ViewModel.ExtensionViewModel.Extension.ExtensionInfo});

            if (!updated)
            {
                ViewModel.LogErrorSavingSettings();
            }
            else
            {
                ViewModel.ApplySettings();
            }
        }

        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }

            // Savable when the label is non-blank and differs from the view model's ButtonLabel,
            // or when any other setting differs from its Setup value; for example, moving the
            // volume from 40 to 60 makes the volume clause true, and moving it back to 40 makes it
            // false again.
            var canSave = (!string.IsNullOrWhiteSpace(_label) && !_label.Equals(ViewModel.ButtonLabel))
                          || (SelectedRingTone != _originalSelectedRingTone || SelectedRingCadence != _originalSelectedRingCadence || RingToneVolume != _originalRingToneVolume || Priority != _originalPriority || IHoldRecall != _originalIHoldRecall || UHoldRecall != _originalUHoldRecall || PopUp != _originalPopUp);

            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

            // A detected change is not enough: Label must also pass
            // IsAlphaNumericWhiteSpaceSpecialChars, so the label's characters gate every save,
            // even one that only changes the volume.
            if (CanSave)
            {
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }
    }
}
