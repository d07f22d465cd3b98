/*
 * Polls audio levels every 30 ms once started and raises an event only when a level changes, one
 * event each for the speaker microphone, the speaker output, the left handset and the right
 * handset microphones. Start marks login as done, starts the timer and checks that the selected
 * audio profile's devices exist. A device-recovered event repeats that check. When the check
 * fails, one AudioDeviceFailed event is published for the first missing device. Stop clears the
 * login flag and halts polling.
 */
namespace QuabeVia.Components.DialBoard
{
    using System;
    using System.Linq;
    using System.Timers;
    using MineTra.Contracts;
    using DrameNix.Common.Components.ApplicationConfiguration;
    using DrameNix.Common.Components.Audio;
    using DrameNix.Common.Components.Gateway;
    using QuabeVia.Events;
    using Prism.Events;

    public class RxTxActivityIndicatorService : IRxTxActivityIndicatorService, IDisposable
    {
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IAudioControl _audioControl;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IAudioService _audioService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// These fields hold the last level that was raised, and they start at 0, so a first
        /// reading of 0 raises no event.
        /// </summary>
        private int _handsetMicLevel;
        private int _handsetMicLevelR;
        private bool _loginCompleted = false;
        private int _speakerMicLevel;
        private int _speakerOutputLevel;
        /// <summary>
        /// A System.Timers.Timer with a 30 ms interval. Elapsed runs on thread-pool threads, so the
        /// level events are raised off the UI thread.
        /// </summary>
        private readonly Timer _timer = new Timer(30);

        public RxTxActivityIndicatorService(IEventAggregator eventAggregator, IAudioControl audioControl,
            IApplicationSettingsCacheService applicationSettingsCacheService, IAudioService audioService, IAudioDeviceManager audioDeviceManager)
        {
            _eventAggregator = eventAggregator;
            // The subscription is made in the constructor, but OnSettingsChanged ignores
            // recoveries until Start has run.
            _eventAggregator.GetEvent<AudioDeviceRecovered>().Subscribe(OnAudioDeviceRecovered);

            _audioControl = audioControl;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _audioService = audioService;
            _audioDeviceManager = audioDeviceManager;

            _timer.Elapsed += OnElapsed;
        }

        public event Action<int> SpeakerMicLevelChanged;
        public event Action<int> SpeakerInputLevelChanged;
        public event Action<int> HandsetMicLevelChanged;
        public event Action<int> HandsetMicLevelChangedR;

        /// <summary>
        /// When GUID mapping is complete, each profile device is matched by Guid. Otherwise it is
        /// matched by device name. A pair counts as present only if both its output and its input
        /// device are found. When the extra device is disabled, rhsdevice is true, so the right
        /// handset never causes a failure.
        /// </summary>
        private void CheckDeviceMapping(out bool sdevice, out bool rdevice, out bool rhsdevice)
        {
            var selectedProfile = _audioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile;
            if (!_audioService.IsGuidMappingIncomplete)
            {
                var inputAudioDevices = _audioControl.GetInputAudioDevices().ToList();
                var outputAudioDevices = _audioControl.GetOutputAudioDevices().ToList();
                sdevice = outputAudioDevices.Any(x => x.Guid == selectedProfile.SpeakerOutputDeviceGuid)
                          && inputAudioDevices.Any(x => x.Guid == selectedProfile.SpeakerInputDeviceGuid);
                rdevice = outputAudioDevices.Any(x => x.Guid == selectedProfile.HandsetOutputDeviceGuid)
                          && inputAudioDevices.Any(x => x.Guid == selectedProfile.HandsetInputDeviceGuid);
                if (selectedProfile.ExtraDeviceEnabled)
                {
                    rhsdevice = outputAudioDevices.Any(x => x.Guid == selectedProfile.HandsetRightOutputDeviceGuid)
                                && inputAudioDevices.Any(x => x.Guid == selectedProfile.HandsetRightInputDeviceGuid);
                }
                else
                {
                    rhsdevice = true;
                }
            }
            else
            {
                var inputAudioDevices = _audioControl.GetInputAudioDeviceNames().ToList();
                var outputAudioDevices = _audioControl.GetOutputAudioDeviceNames().ToList();
                sdevice = outputAudioDevices.Contains(selectedProfile.SpeakerOutputDevice)
                          && inputAudioDevices.Contains(selectedProfile.SpeakerInputDevice);
                rdevice = outputAudioDevices.Contains(selectedProfile.HandsetOutputDevice)
                          && inputAudioDevices.Contains(selectedProfile.HandsetInputDevice);
                if (selectedProfile.ExtraDeviceEnabled)
                {
                    rhsdevice = outputAudioDevices.Contains(selectedProfile.HandsetRightOutputDevice)
                                && inputAudioDevices.Contains(selectedProfile.HandsetRightInputDevice);
                }
                else
                {
                    rhsdevice = true;
                }
            }
        }

        /// <summary>
        /// Stops the timer if it is running, and detaches the handler before disposing it.
        /// </summary>
        public void Dispose()
        {
            if (_timer.Enabled)
            {
                _timer.Stop();
            }
            _timer.Elapsed -= OnElapsed;
            _timer.Dispose();
        }

        private void OnAudioDeviceRecovered(WebRtcEngineDevice device)
        {
            OnSettingsChanged();
        }

        /// <summary>
        /// Each level is raised only when it is non-negative and differs from the stored value. For
        /// example, readings of 12, 12 and then 15 raise one event with 15, while a negative
        /// reading is skipped and the last value is kept.
        /// </summary>
        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            // Speaker
            var speakerMicLevel = _audioDeviceManager.Microphone?.IsUsed == true
                ? _audioControl.GetAudioInputLevel(WebRtcEngineDevice.Primary)
                : 0;
            if (speakerMicLevel >= 0 && _speakerMicLevel != speakerMicLevel)
            {
                _speakerMicLevel = speakerMicLevel;
                SpeakerMicLevelChanged?.Invoke(_speakerMicLevel);
            }

            // The output level is read whether or not any device is in use. It is raised through
            // SpeakerInputLevelChanged.
            var speakerOutputLevel = _audioControl.GetAudioOutputLevel(WebRtcEngineDevice.Primary);
            if (speakerOutputLevel >= 0 && _speakerOutputLevel != speakerOutputLevel)
            {
                _speakerOutputLevel = speakerOutputLevel;
                SpeakerInputLevelChanged?.Invoke(_speakerOutputLevel);
            }

            // Handset
            var handsetMicLevel = _audioDeviceManager.LeftHandset?.IsUsed == true
                ? _audioControl.GetAudioInputLevel(WebRtcEngineDevice.Left)
                : 0;

            if (handsetMicLevel >= 0 && _handsetMicLevel != handsetMicLevel)
            {
                _handsetMicLevel = handsetMicLevel;
                HandsetMicLevelChanged?.Invoke(_handsetMicLevel);
            }
            // Right Handset
            var handsetMicLevelR = _audioDeviceManager.RightHandset?.IsUsed == true
                ? _audioControl.GetAudioInputLevel(WebRtcEngineDevice.Right)
                : 0;

            if (handsetMicLevelR >= 0 && _handsetMicLevelR != handsetMicLevelR)
            {
                _handsetMicLevelR = handsetMicLevelR;
                HandsetMicLevelChangedR?.Invoke(_handsetMicLevelR);
            }
        }

        /// <summary>
        /// Before login completes this does nothing. After that, it starts the timer when all three
        /// device checks pass. Otherwise it publishes a failure for only one device, checking
        /// Primary first, then Left, then Right.
        /// </summary>
        private void OnSettingsChanged()
        {
            if (!_loginCompleted)
            {
                return;
            }

            CheckDeviceMapping(out var sdevice, out var rdevice, out var rhsdevice);

            if (sdevice && rdevice && rhsdevice)
            {
                _timer.Start();
            }
            else
            {
                if (!sdevice)
                {
                    _eventAggregator.GetEvent<AudioDeviceFailed>().Publish(WebRtcEngineDevice.Primary);
                }
                else if (!rdevice)
                {
                    _eventAggregator.GetEvent<AudioDeviceFailed>().Publish(WebRtcEngineDevice.Left);
                }
                else
                {
                    _eventAggregator.GetEvent<AudioDeviceFailed>().Publish(WebRtcEngineDevice.Right);
                }
            }
        }

        /// <summary>
        /// The flag is set before OnSettingsChanged so that the check is not skipped. The timer is
        /// started before that check runs.
        /// </summary>
        public void Start()
        {
            _loginCompleted = true;
            _timer.Start();
            OnSettingsChanged();
        }

        /// <summary>
        /// Clearing the flag makes later device-recovered events do nothing until Start runs again.
        /// </summary>
        public void Stop()
        {
            _loginCompleted = false;
            _timer.Stop();
        }
    }
}
