/*
 * Edits the advanced settings of a shout button: label, float, pop-up, priority, latching, auto
 * connect, speaker position and preferred audio device. Each setter recomputes CanSave by
 * comparing every field with the ShoutDownViewModel, except during Setup, which fills all fields
 * from the view model and then evaluates once. Save sends only the changed fields as a protobuf
 * PUT and asks for confirmation before auto connect is turned off. On success it applies the
 * result to the view model. A declined confirmation sets a flag that makes the next CanClose read
 * return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState.CloudHub;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Events;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using C9Logging.Contracts;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;

namespace C9CallTypes.ShoutDown.AdvancedSettings
{
    internal class ShoutSettings : Settings
    {
        #region Fields

        private readonly ILogService _logService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IDialogService _dialogService;
        private ShoutDownViewModel _viewModel;
        private string _label;
        private bool _float;
        private bool _popup;
        private bool _priority;
        private PositionalAudio _positionalAudio;
        /// <summary>
        /// _isSetup makes UpdateCanSave do nothing while Setup assigns the initial values, so no
        /// partial comparison against the view model takes place.
        /// </summary>
        private bool _isSetup;
        private bool _autoConnect;
        /// <summary>
        /// Set when the user declines to disable auto connect, and cleared by the next read of
        /// CanClose.
        /// </summary>
        private bool _autoConnectCancelled;
        private bool _isLatching;
        private AudioDeviceAvailable _audioDeviceSelected;

        #endregion

        #region Constructor

        public ShoutSettings(ShoutDownViewModel viewModel, ICloudHubService cloudHubService, IDialogService dialogService,
            ILogService logService)
        {
            _cloudHubService = cloudHubService;
            _dialogService = dialogService;
            _logService = logService;
            // ViewModel must be assigned before Setup, because UpdateCanSave reads the view
            // model's current values.
            ViewModel = viewModel;
            // The latching option is shown only when the cloud hub reports at least one device.
            ShowLatchingOption = _cloudHubService.GetDevices().Any();
            Setup(viewModel.ButtonLabel, viewModel.AllowFloat, viewModel.AllowPopupNotification, viewModel.Priority,
                viewModel.AutoConnect, viewModel.PositionalAudio, viewModel.IsLatching, viewModel.InitiallyRecorded, 
                viewModel.AudioDeviceSelected);
        }

        #endregion

        #region Properties

        public bool ShowLatchingOption { get; set; }

        public string Label
        {
            get { return _label; }
            set
            {
                if (SetProperty(ref _label, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool Float
        {
            get { return _float; }
            set
            {
                if (SetProperty(ref _float, value))
                {
                    UpdateCanSave();
                }
            }
        }

        /// <summary>
        /// Taken from the view model's InitiallyRecorded during Setup. It cannot be set from
        /// outside and takes no part in the CanSave comparison.
        /// </summary>
        public bool IsRecorded { get; private set; }

        public bool PopUp
        {
            get { return _popup; }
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
            get { return _priority; }
            set
            {
                if (SetProperty(ref _priority, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool AutoConnect
        {
            get { return _autoConnect; }
            set
            {
                if (SetProperty(ref _autoConnect, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public PositionalAudio PositionalAudio
        {
            get { return _positionalAudio; }
            set
            {
                if (SetProperty(ref _positionalAudio, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public AudioDeviceAvailable AudioDeviceSelected
        {
            get => _audioDeviceSelected;
            set
            {
                if (SetProperty(ref _audioDeviceSelected, value))
                {
                    // IsAudioDeviceSelectedDefault is derived from this field, so bindings to it
                    // are told to refresh whenever the selection changes.
                    RaisePropertyChanged(nameof(IsAudioDeviceSelectedDefault));
                    UpdateCanSave();
                }
            }
        }

        public bool IsAudioDeviceSelectedDefault => AudioDeviceSelected == AudioDeviceAvailable.Default;

        public bool IsLatching
        {
            get { return _isLatching; }
            set
            {
                if (SetProperty(ref _isLatching, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public ShoutDownViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                SetProperty(ref _viewModel, value);
            }
        }

        #endregion Properties

        #region Public Methods

        public override async Task Save()
        {
            if (!CanSave) return;

            var speakerPositionUpdate = PositionalAudio != ViewModel.PositionalAudio;
            // Only Id is always filled. Each block below copies a field only when it differs from
            // the view model, so the request carries just the changes. For example, changing only
            // Priority sends Id and Priority.
            var persistSettings = new userButtonArr
            {
                Id = ViewModel.Button.Id
            };

            // A blank label is never sent, which matches UpdateCanSave, where a blank label does
            // not count as a change.
            if( !string.IsNullOrWhiteSpace(Label) && Label != ViewModel.ButtonLabel )
            {
                persistSettings.ButtonLabel = Label;
            }

            if (speakerPositionUpdate)
            {
                // The enum's numeric value is what goes out as SpeakerPosition.
                persistSettings.SpeakerPosition = (int) PositionalAudio;
            }

            if (Float != ViewModel.AllowFloat)
            {
                persistSettings.AllowFloat = Float;
            }

            if (PopUp != ViewModel.AllowPopupNotification)
            {
                persistSettings.AllowPopUp = PopUp;
            }

            if (Priority != ViewModel.Priority)
            {
                persistSettings.Priority = Priority;
            }

            if (IsLatching != ViewModel.IsLatching)
            {
                persistSettings.IsLatching = IsLatching;
            }

            if (AudioDeviceSelected != ViewModel.AudioDeviceSelected)
            {
                persistSettings.AudioDevicePreferred = AudioDeviceSelected.ToAudioDevicePreferred();
                // A KPI entry records the newly preferred device together with the button's
                // reference number.
                _logService.Kpi($"User selected {AudioDeviceSelected.ToLongString()} device as preferred for shout button {ViewModel.Button.C9RefNum}");
            }

            var queryString = new Dictionary<string, string>
            {
                {"action","user"},
                {"cmd","V3Button"}
            };

            // Confirmation is asked only when auto connect goes from on to off. Any answer other
            // than true, including a dismissed dialog, sets the cancel flag and returns before
            // anything is sent, so CanClose reports false once.
            if (AutoConnect != ViewModel.AutoConnect && !AutoConnect)
            {
                var canDisable =
                    _dialogService.ShowDialog("Auto Connect",
                        "Do you wish to disable auto connect feature?", DialogType.YesNo);

                if (canDisable != true)
                {
                    _autoConnectCancelled = true;
                    return;
                }
            }

            // LogSettingsResult runs for every response. On failure nothing else happens here, and
            // the view model keeps its old values.
            var response = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(queryString, persistSettings);
            ViewModel.LogSettingsResult(response);
            if (response.IsSuccessStatusCode)
            {
                ViewModel.ApplySettings(this);
            }
        }

        public override void RevertLabel()
        {
            Label = ViewModel.ButtonLabel;
        }

        /// <summary>
        /// Reading CanClose consumes the cancel flag. After a declined confirmation the first read
        /// returns false and resets the flag; later reads return true.
        /// </summary>
        public override bool CanClose
        {
            get
            {
                if (_autoConnectCancelled)
                {
                    _autoConnectCancelled = false;
                    return false;
                }

                return true;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void Setup(string label, bool shouldFloat, bool popup, bool priority, bool autoConnect,
            PositionalAudio positionalAudio, bool isLatching, bool isRecorded, AudioDeviceAvailable audioDeviceAvailable)
        {
            _isSetup = true;
            Label = label;
            Float = shouldFloat;
            PopUp = popup;
            Priority = priority;
            IsLatching = isLatching;
            AutoConnect = autoConnect;
            PositionalAudio = positionalAudio;
            IsRecorded = isRecorded;
            AudioDeviceSelected = audioDeviceAvailable;
            _isSetup = false;
            UpdateCanSave();
        }

        private void UpdateCanSave()
        {
            if (_isSetup) return;

            // Worked example: the view model has AutoConnect true and the user clears it. The auto
            // connect clause makes canSave true even though every other field is unchanged.
            var canSave = (!string.IsNullOrWhiteSpace(_label) && !_label.Equals(ViewModel.ButtonLabel))
                          || _float != ViewModel.AllowFloat
                          || _popup != ViewModel.AllowPopupNotification
                          || _priority != ViewModel.Priority
                          || _isLatching != ViewModel.IsLatching
                          || _autoConnect != ViewModel.AutoConnect
                          || _positionalAudio != ViewModel.PositionalAudio
                          || _audioDeviceSelected != ViewModel.AudioDeviceSelected;

            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

            // The character check on Label runs after any change, so an invalid label blocks
            // saving even when only a toggle changed.
            if (CanSave)
            {
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }

        #endregion Private Methods
    }
}
