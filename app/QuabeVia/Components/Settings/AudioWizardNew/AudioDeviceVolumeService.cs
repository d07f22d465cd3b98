/*
 * Tracks live audio levels for the microphone and the left and right handsets and publishes them
 * as the bindable MicVolume, LhsVolume and RhsVolume values. The level source depends on VDI mode.
 * When VDI is on, ReportUpdated events from the audio control are converted by UpdateVolume.
 * Otherwise a background loop polls the device manager every 30 ms. Both paths end in
 * UpdateCallWellVolumeMeter, and the VDI handler, the polling loop and OnLogoff all read the
 * device manager, so InitAudioDeviceManager has to run before OnLogOn. The settings and call-well
 * flags are written only inside actions queued on the dispatcher.
 */
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using Prism.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class AudioDeviceVolumeService : BindableBase, IAudioDeviceVolumeService
    {
        private readonly ILogService _logService;
        private readonly IAudioControl _audioControl;
        private readonly ITaskFactory _taskFactory;
        private readonly IDispatcherProvider _dispatcherProvider;
        /// <summary>
        /// Belongs to the polling loop started by StartLocalMonitoring. It is null before the first
        /// start and after StopLocalMonitoring.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private DrameNix.Common.Components.Audio.IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// Together with _micCallWellExist, this decides whether the microphone output level is
        /// shown or forced to 0. All four flags decide whether VDI level reporting runs for each
        /// device.
        /// </summary>
        private bool _isAudioSettingsOpen;
        private bool _micCallWellExist;
        private bool _lhsCallWellExist;
        private bool _rhsCallWellExist;

        private int _micVolume;
        private int _lhsVolume;
        private int _rhsVolume;
        private readonly IVdiModeService _vdiModeService;
        /// <summary>
        /// Threshold at or below which GetHandsetInputLevel treats a handset level as silent.
        /// </summary>
        public readonly int VolumeDisplayEpsilon = 5;

        public AudioDeviceVolumeService(ILogService logService,
                                        IAudioControl audioControl,
                                        ITaskFactory taskFactory,
                                        IDispatcherProvider dispatcherProvider,
                                        IVdiModeService vdiModeService)
        {
            _logService = logService;
            _audioControl = audioControl;
            _taskFactory = taskFactory;
            _dispatcherProvider = dispatcherProvider;
            _vdiModeService = vdiModeService;
        }

        /// <summary>
        /// In VDI mode, reporting for each device runs while the settings view is open or that
        /// device's call well exists.
        /// </summary>
        public void TrackCallWellVolume(bool micExist, bool lhsExist, bool rhsExist)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _micCallWellExist = micExist;
                _lhsCallWellExist = lhsExist;
                _rhsCallWellExist = rhsExist;

                if (_vdiModeService.VdiMode == VdiMode.On)
                {
                    UpdateVdiMonitoring(_isAudioSettingsOpen || _micCallWellExist, AudioDeviceTarget.Microphone);
                    UpdateVdiMonitoring(_isAudioSettingsOpen || _lhsCallWellExist, AudioDeviceTarget.LeftHandset);
                    UpdateVdiMonitoring(_isAudioSettingsOpen || _rhsCallWellExist, AudioDeviceTarget.RightHandset);

                    // Clears the microphone output level at once, because UpdateVolume only
                    // applies the same rule when the next report arrives.
                    if (!_isAudioSettingsOpen && !_micCallWellExist)
                    {
                        _audioDeviceManager.Microphone.OutputLevel = 0;
                    }
                }
            }));
        }

        /// <summary>
        /// Local monitoring on the audio control is started or stopped in both VDI and non-VDI
        /// mode. Only the per-device reporting depends on VDI.
        /// </summary>
        public void TrackAudioSettingsVolume(bool settingOpen)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _isAudioSettingsOpen = settingOpen;
                if (_isAudioSettingsOpen)
                {
                    _audioControl.StartLocalMonitoring();
                }
                else
                {
                    _audioControl.StopShoutdownLocalMonitoring();
                }

                if (_vdiModeService.VdiMode == VdiMode.On)
                {
                    UpdateVdiMonitoring(_isAudioSettingsOpen || _micCallWellExist, AudioDeviceTarget.Microphone);
                    UpdateVdiMonitoring(_isAudioSettingsOpen || _lhsCallWellExist, AudioDeviceTarget.LeftHandset);
                    UpdateVdiMonitoring(_isAudioSettingsOpen || _rhsCallWellExist, AudioDeviceTarget.RightHandset);

                    if (!_isAudioSettingsOpen && !_micCallWellExist)
                    {
                        _audioDeviceManager.Microphone.OutputLevel = 0;
                    }
                }
            }));
        }

        /// <summary>
        /// Undoes OnLogOn: it detaches the VDI handler or cancels the polling loop, then clears all
        /// flags and zeroes the published volumes.
        /// </summary>
        public void OnLogoff()
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _isAudioSettingsOpen = false;
                _lhsCallWellExist = false;
                _rhsCallWellExist = false;
                _micCallWellExist = false;

                if (_vdiModeService.VdiMode == VdiMode.On)
                {
                    // Matches the subscription added in OnLogOn, so no further reports update the
                    // levels.
                    _audioControl.ReportUpdated -= UpdateVolume;
                    UpdateVdiMonitoring(false, AudioDeviceTarget.Microphone);
                    UpdateVdiMonitoring(false, AudioDeviceTarget.LeftHandset);
                    UpdateVdiMonitoring(false, AudioDeviceTarget.RightHandset);
                }
                else
                {
                    StopLocalMonitoring();
                }

                MicVolume = 0;
                LhsVolume = 0;
                RhsVolume = 0;

                _audioDeviceManager.Microphone.OutputLevel = 0;
            }));

        }

        /// <summary>
        /// Runs on the caller's thread, not on the dispatcher. In VDI mode each call adds another
        /// ReportUpdated subscription. Outside VDI mode, a repeated call replaces the running loop.
        /// </summary>
        public void OnLogOn()
        {
            _logService.Info("Audio wizard update level worker starting");

            if (_vdiModeService.VdiMode == VdiMode.On)
            {
                _audioControl.ReportUpdated += UpdateVolume;
            }
            else
            {
                StartLocalMonitoring();
            }
        }

        /// <summary>
        /// Prism's SetProperty raises PropertyChanged only when the value actually changes.
        /// </summary>
        public int MicVolume
        {
            get => _micVolume;
            set => SetProperty(ref _micVolume, value);
        }

        public int LhsVolume
        {
            get => _lhsVolume;
            set => SetProperty(ref _lhsVolume, value);
        }

        public int RhsVolume
        {
            get => _rhsVolume;
            set => SetProperty(ref _rhsVolume, value);
        }

        /// <summary>
        /// Cancels and disposes any earlier loop's source first, so only one loop keeps running.
        /// </summary>
        private void StartLocalMonitoring()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            // The loop checks its own captured source rather than the field. This keeps it from
            // dereferencing a null field after StopLocalMonitoring, and it still ends when a newer
            // start cancels this source.
            var localTokenSource = _cancellationTokenSource;

            _taskFactory.StartNew(async () =>
            {
                try
                {
                    while (!localTokenSource.IsCancellationRequested)
                    {
                        if (localTokenSource.IsCancellationRequested)
                        {
                            break;
                        }

                        // Each pass refreshes all three devices before publishing, so the meters
                        // show levels from the same pass.
                        _audioDeviceManager.Microphone.UpdateInputOutputLevel();
                        _audioDeviceManager.LeftHandset.UpdateInputOutputLevel();
                        _audioDeviceManager.RightHandset.UpdateInputOutputLevel();

                        UpdateCallWellVolumeMeter();

                        // Cancelling during this wait throws TaskCanceledException, which ends the
                        // loop quietly.
                        await Task.Delay(30, localTokenSource.Token);
                    }
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Any other exception ends the loop after logging, and nothing restarts it
                    // until the next StartLocalMonitoring call.
                    _logService.Error(ex, "Audio wizard update level task error");
                }
            });
        }

        /// <summary>
        /// Setting the field to null makes a later StartLocalMonitoring skip its cancel and dispose
        /// calls.
        /// </summary>
        private void StopLocalMonitoring()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;

            _audioControl.StopShoutdownLocalMonitoring();
            _audioDeviceManager.Microphone.OutputLevel = 0;
        }

        private void UpdateVdiMonitoring(bool start, AudioDeviceTarget deviceTarget)
        {
            _audioControl.StartStopReportAudioLevel(start, deviceTarget);
        }

        /// <summary>
        /// AudioLvL1 feeds the microphone, AudioLvL2 the left handset and AudioLvL3 the right
        /// handset. Each raw value is converted twice, with the flag true for the input level and
        /// false for the output level.
        /// </summary>
        private void UpdateVolume(IMediaReportAck report)
        {
            _audioDeviceManager.Microphone.InputLevel = AudioHelper.CalculateLevel(true, WebRtcEngineDevice.Shoutdown, report.AudioLvL1);

            _audioDeviceManager.Microphone.OutputLevel =
                !_isAudioSettingsOpen && !_micCallWellExist
                    ? 0
                    : AudioHelper.CalculateLevel(false, WebRtcEngineDevice.Shoutdown, report.AudioLvL1);

            _audioDeviceManager.LeftHandset.InputLevel = AudioHelper.CalculateLevel(true, WebRtcEngineDevice.RingdownLhs, report.AudioLvL2);
            _audioDeviceManager.LeftHandset.OutputLevel = AudioHelper.CalculateLevel(false, WebRtcEngineDevice.RingdownLhs, report.AudioLvL2);
            _audioDeviceManager.RightHandset.InputLevel = AudioHelper.CalculateLevel(true, WebRtcEngineDevice.RingdownRhs, report.AudioLvL3);
            _audioDeviceManager.RightHandset.OutputLevel = AudioHelper.CalculateLevel(false, WebRtcEngineDevice.RingdownRhs, report.AudioLvL3);

            UpdateCallWellVolumeMeter();
        }

        /// <summary>
        /// The microphone meter uses its input level directly, while each handset meter combines
        /// input and output through GetHandsetInputLevel.
        /// </summary>
        private void UpdateCallWellVolumeMeter()
        {
            MicVolume = _audioDeviceManager.Microphone.InputLevel;
            LhsVolume = GetHandsetInputLevel(_audioDeviceManager.LeftHandset);
            RhsVolume = GetHandsetInputLevel(_audioDeviceManager.RightHandset);
        }

        /// <summary>
        /// With the threshold of 5: input 3 and output 40 gives 40; input 20 and output 2 gives 20;
        /// input 20 and output 40 gives their average, 30. If both are at or below 5, the output
        /// level is returned, so input 3 and output 4 gives 4.
        /// </summary>
        private int GetHandsetInputLevel(IAudioItem handset)
        {
            int volume;
            if (handset.InputLevel <= VolumeDisplayEpsilon || handset.OutputLevel <= VolumeDisplayEpsilon)
            {
                volume = handset.InputLevel <= VolumeDisplayEpsilon ? handset.OutputLevel : handset.InputLevel;
            }
            else
            {
                volume = (handset.InputLevel + handset.OutputLevel) / 2;
            }

            return volume;
        }

        /// <summary>
        /// Stores the manager reference that every level read and write in this class goes through.
        /// </summary>
        public void InitAudioDeviceManager(DrameNix.Common.Components.Audio.IAudioDeviceManager audioDeviceManager)
        {
            _audioDeviceManager = audioDeviceManager;
        }
    }
}
