/*
 * Reports exclusive mode and raises events when exclusivity or device error state changes;
 * OnSetAudioDevices takes a nullable bool, so its input is true, false or null.
 */
using System;

namespace DrameNix.Common.Components.Audio
{
    public interface IDeviceExclusivityService
    {
        bool ExclusiveMode { get; }

        event Action<DeviceExclusivityChangedEventArgs> DeviceExclusivityChanged;
        event Action<DeviceErrorStateChangedEventArgs> DeviceErrorStateChanged;

        void OnSetAudioDevices(bool? exclusiveModeSuccess);

        void OnLogOff();

        void CheckExclusiveDevice();

        void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager);
    }
}
