/*
 * Holds the editable settings of a ringdown button: label, ringtone and cadence, ring volume,
 * auto-signal, float, pop-up and priority, plus a recording flag. Setup copies these from the view
 * model while _isSetup is raised, and each setter then reruns UpdateCanSave. UpdateCanSave
 * compares most values with the view model itself, but compares ringtone and cadence with the
 * copies kept at Setup. Save builds a userButtonArr holding the button id and only the fields that
 * changed, sends it with a protobuf PUT, logs the result, and on a success status hands itself to
 * the view model to apply.
 */
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    public class RingDownSettings : Settings
    {
        /// <summary>
        /// Used to record a KPI event when a save changes the ringtone or cadence.
        /// </summary>
        private readonly ILogService _logService;
        public bool ShowLatchingOption { get; set; }
        public ICommand MuteAttributeVolume { get; }
        public ICommand MaxAttributeVolume { get; }
        private string _group;
        private string _label;
        private float _ringToneVolume;
        private bool _autoSignal;
        private bool _float;
        private bool _popup;
        private bool _priority;
        private bool _isSetup;
        private bool _privacy;
        private string _ringTone;
        private string _ringCadence;
        private KeyValuePair<string, string> _ringTonePair;

        /// <summary>
        /// Ringtone and cadence as resolved in Setup, defaults included, so a button whose stored
        /// value is null but resolved to the default does not count as changed.
        /// </summary>
        private string _originalRingTone;
        private string _originalRingCadence;

        public RingDownViewModel ViewModel { get; }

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

        public string RingTone
        {
            get => _ringTone;
            set
            {
                if (SetProperty(ref _ringTone, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public string RingCadence
        {
            get => _ringCadence;
            set
            {
                if (SetProperty(ref _ringCadence, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public KeyValuePair<string, string> SelectedRingTonePair
        {
            get { return _ringTonePair; }
            set
            {
                // Only RingTone, set from the pair's key, reaches UpdateCanSave; the pair itself
                // does not.
                if (SetProperty(ref _ringTonePair, value))
                {
                    RingTone = value.Key;
                }
            }
        }

        /// <summary>
        /// A float, so change checks on it use a 0.5 tolerance instead of equality.
        /// </summary>
        public float RingToneVolume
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

        public bool AutoSignal
        {
            get => _autoSignal;
            set
            {
                if (SetProperty(ref _autoSignal, value))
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

        public bool PopUp
        {
            get => _popup;
            set
            {
                if (SetProperty(ref _popup, value))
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

        public string Group
        {
            get => _group;
            private set => SetProperty(ref _group, value);
        }

        public bool IsRecorded { get; private set; }

        public RingDownSettings(RingDownViewModel viewModel, ILogService logService, ICloudHubService cloudHubService)
        {
            _logService = logService;
            ViewModel = viewModel;
            // True when the cloud hub lists any device.
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            Setup();
            // Mute sets the volume to 0 and max sets it to 50, both through the setter so that
            // CanSave is re-evaluated.
            MuteAttributeVolume = new DelegateCommand(() =>
            {
                RingToneVolume = 0;
            });

            MaxAttributeVolume = new DelegateCommand(() =>
            {
                RingToneVolume = 50;
            });
        }

        private void Setup()
        {
            _isSetup = true;

            Label = ViewModel.ButtonLabel;
            RingToneVolume = ViewModel.RingToneVolume;
            AutoSignal = ViewModel.AutoSignal;
            Float = ViewModel.AllowFloat;
            PopUp = ViewModel.AllowPopupNotification;
            Priority = ViewModel.Priority;
            // The view model's ringtone key, or the service default when it is null, must be
            // present in RingTones, because First throws when no pair matches.
            SelectedRingTonePair = ViewModel.RingdownAttributeService.RingTones.First(r => r.Key == (ViewModel.RingTone ?? ViewModel.RingdownAttributeService.DefaultRingTone));
            // Read after the pair's setter has copied its key into RingTone.
            _originalRingTone = RingTone;
            RingCadence = _originalRingCadence = ViewModel.RingCadence ?? ViewModel.RingdownAttributeService.DefaultRingCadence;
            // True only for RecordLocal; every other recording option gives false.
            IsRecorded = ViewModel.ButtonRecordingOption == ButtonRecordingOption.RecordLocal;

            _isSetup = false;

            UpdateCanSave();
        }

        public override async Task Save()
        {
            if (!CanSave)
            {
                return;
            }

            // Only fields that differ from the view model are assigned below; the others are left
            // unassigned on the message.
            var button = new userButtonArr { Id = ViewModel.Button.Id };
            if (Label != ViewModel.ButtonLabel)
            {
                button.ButtonLabel = Label;
            }

            // Volume counts as changed only when it moves by more than 0.5; for example, 30 to
            // 30.4 is not sent, while 30 to 31 is.
            if (Math.Abs(RingToneVolume - ViewModel.RingToneVolume) > 0.5)
            {
                button.RingToneVolume = RingToneVolume;
            }

            if (AutoSignal != ViewModel.AutoSignal)
            {
                button.AutoSignal = AutoSignal;
            }

            if (Float != ViewModel.AllowFloat)
            {
                button.AllowFloat = Float;
            }

            if (PopUp != ViewModel.AllowPopupNotification)
            {
                button.AllowPopUp = PopUp;
            }

            if (Priority != ViewModel.Priority)
            {
                button.Priority = Priority;
            }

            // Compared with the view model's raw value, so when its stored ringtone is null and
            // Setup resolved the default, any save also sends that default.
            if (RingTone != ViewModel.RingTone)
            {
                button.RingTone = RingTone;
                _logService.Kpi("Ringdown ringtone updated");
            }

            if (RingCadence != ViewModel.RingCadence)
            {
                button.RingCadence = RingCadence;
                _logService.Kpi("Ringdown ring cadence updated");
            }

            var path = new Dictionary<string, string> { { "action", "user" }, { "cmd", "V3Button" } };
            var result = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(path, button);

            // The result is logged whatever its status; settings are applied only on a success
            // status code.
            ViewModel.LogSettingsResult(result);
            if (result.IsSuccessStatusCode)
            {
                ViewModel.ApplySettings(this);
            }
        }

        public override void RevertLabel()
        {
            // Going through the setter reruns UpdateCanSave, which clears the label's part in any
            // pending change.
            Label = ViewModel.ButtonLabel;
        }

        private void UpdateCanSave()
        {
            if (_isSetup)
            {
                return;
            }

            // A label change needs a non-empty label that differs from the view model's; volume
            // moving by more than 0.5, auto-signal, float, pop-up or priority differing from the
            // view model, or ringtone or cadence differing from the Setup values each count as
            // well.
            var canSave = (!string.IsNullOrEmpty(Label) && !_label.Equals(ViewModel.ButtonLabel))
                  || (Math.Abs(RingToneVolume - ViewModel.RingToneVolume) > 0.5 || AutoSignal != ViewModel.AutoSignal ||
                      Float != ViewModel.AllowFloat || PopUp != ViewModel.AllowPopupNotification ||
                      Priority != ViewModel.Priority || RingTone != _originalRingTone) || RingCadence != _originalRingCadence;

            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

            // Any detected change is still vetoed when the label fails the character check.
            if (CanSave)
            {
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }
    }
}
