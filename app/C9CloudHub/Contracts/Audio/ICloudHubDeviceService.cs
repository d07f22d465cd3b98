/*
 * Declares a service contract that connects and disconnects the hub, reports whether a hub is
 * detected, takes separate left and right plug-state updates, and accepts an audio device manager.
 * The connect call takes a connection mode, a login flag and both plug states at once. Two methods
 * assign Windows audio adapters as input or output.
 */
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Notifications;
using C9UsbLibrary;
using static DrameNix.Common.Components.Audio.IWindowAudioDeviceAdapter;

namespace C9CloudHub.Contracts.Audio
{
    public interface ICloudHubDeviceService
    {
        void LogOff();
        void DisconnectCloudHub();
        bool CloudHubDetected();
        void UpdateLeftCloudSetPlugStatus(bool pinPressed);
        void UpdateRightCloudSetPlugStatus(bool pinPressed);
        void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager);
        void ConnectCloudHub(
            CloudHubDeviceConnectMode connectMode,
            bool onLogin,
            bool isLeftCloudSetConnected,
            bool isRightCloudSetConnected);
        /// <summary>
        /// The syncResult parameter is optional and defaults to null. The return type is the same
        /// SyncResult type, so the result of one call can be passed into the next.
        /// </summary>
        SyncResult SetDeviceInput(IWindowAudioDeviceAdapter cloudHubMicInput, IAudioItem microphone, SyncResult? syncResult = null);
        SyncResult SetDeviceOutput(IWindowAudioDeviceAdapter cloudHubMicOutput, IAudioItem microphone, SyncResult? syncResult = null);
    }
}
