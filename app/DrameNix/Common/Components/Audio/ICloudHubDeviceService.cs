/*
 * Declares CloudHub device handling: connect and disconnect, plug status for the left and right
 * cloud sets, and setting a microphone item's input and output from CloudHub adapters.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace DrameNix.Common.Components.Audio
{
    public interface ICloudHubDeviceService
    {
        void LogOff();
        void DisconnectCloudHub();
        bool CloudHubDetected();
        void UpdateLeftCloudSetPlugStatus(bool pinPressed);
        void UpdateRightCloudSetPlugStatus(bool pinPressed);
        void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager);
        void ConnectCloudHub(CloudHubDeviceConnectMode connectMode, bool onLogin, bool isLeftCloudSetConnected, bool isRightCloudSetConnected);
        /// <summary>
        /// syncResult is optional and defaults to null. The returned SyncResult is a flags value,
        /// which callers can combine with others using bitwise or.
        /// </summary>
        SyncResult SetDeviceInput(WindowAudioDeviceAdapter cloudHubMicInput, IAudioItem microphone, SyncResult? syncResult = null);
        SyncResult SetDeviceOutput(WindowAudioDeviceAdapter cloudHubMicOutput, IAudioItem microphone, SyncResult? syncResult = null);
    }
}
