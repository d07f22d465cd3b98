// Written from its callers (CloudHubModule registers it for ICloudHubDeviceService; the device
// controller, the CloudHub service, the audio device manager and the VDI service call it): it keeps
// whether the hub and its two CloudSet handsets are attached and hands the hub's connect and
// disconnect on to the audio device manager that registers with it.
using C9CloudHub.Contracts;
using DrameNix.Common.Components.Audio;
using ICloudHubDeviceService = C9CloudHub.Contracts.Audio.ICloudHubDeviceService;

namespace C9CloudHub.Audio
{
    public class CloudHubDeviceService : ICloudHubDeviceService
    {
        private IAudioDeviceManager _audioDeviceManager;
        private bool _cloudHubDetected;
        private bool _isLeftCloudSetConnected;
        private bool _isRightCloudSetConnected;

        public void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager)
        {
            _audioDeviceManager = audioDeviceManager;
        }

        public void ConnectCloudHub(
            CloudHubDeviceConnectMode connectMode,
            bool onLogin,
            bool isLeftCloudSetConnected,
            bool isRightCloudSetConnected)
        {
            _cloudHubDetected = true;
            _isLeftCloudSetConnected = isLeftCloudSetConnected;
            _isRightCloudSetConnected = isRightCloudSetConnected;
            _audioDeviceManager?.OnConnectCloudhub(onLogin);
        }

        public void DisconnectCloudHub()
        {
            _cloudHubDetected = false;
            _isLeftCloudSetConnected = false;
            _isRightCloudSetConnected = false;
            _audioDeviceManager?.OnDisconnectCloudhub();
        }

        public void LogOff()
        {
            _cloudHubDetected = false;
            _isLeftCloudSetConnected = false;
            _isRightCloudSetConnected = false;
        }

        public bool CloudHubDetected()
        {
            return _cloudHubDetected;
        }

        public void UpdateLeftCloudSetPlugStatus(bool pinPressed)
        {
            UpdateCloudSetPlugStatus(ref _isLeftCloudSetConnected, pinPressed);
        }

        public void UpdateRightCloudSetPlugStatus(bool pinPressed)
        {
            UpdateCloudSetPlugStatus(ref _isRightCloudSetConnected, pinPressed);
        }

        public SyncResult SetDeviceInput(IWindowAudioDeviceAdapter cloudHubMicInput, IAudioItem microphone, SyncResult? syncResult = null)
        {
            var result = syncResult ?? SyncResult.None;
            if (cloudHubMicInput == null)
            {
                return result | SyncResult.InputNotAvailable;
            }

            microphone.Input = cloudHubMicInput;
            return result | SyncResult.InputCloudHub;
        }

        public SyncResult SetDeviceOutput(IWindowAudioDeviceAdapter cloudHubMicOutput, IAudioItem microphone, SyncResult? syncResult = null)
        {
            var result = syncResult ?? SyncResult.None;
            if (cloudHubMicOutput == null)
            {
                return result | SyncResult.OutputNotAvailable;
            }

            microphone.Output = cloudHubMicOutput;
            return result | SyncResult.OutputCloudHub;
        }

        /// <summary>
        /// A handset plugged in or pulled out while the hub is attached changes the audio devices
        /// the system lists, so the audio device manager refreshes them.
        /// </summary>
        private void UpdateCloudSetPlugStatus(ref bool isConnected, bool pinPressed)
        {
            if (isConnected == pinPressed)
            {
                return;
            }

            isConnected = pinPressed;
            if (_cloudHubDetected)
            {
                _audioDeviceManager?.RefreshDeviceOnCloudHubConnect();
            }
        }
    }
}
