/*
 * Declares exclusive-mode tracking for audio devices. ExclusiveMode reads the current state, two
 * events report exclusivity and error-state changes, and OnSetAudioDevices takes a nullable
 * success flag.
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
