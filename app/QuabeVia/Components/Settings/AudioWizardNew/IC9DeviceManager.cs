using System.Collections.Generic;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using C9UsbLibrary.Universal;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    /// <summary>
    /// Picks the hub's audio devices out of all Windows audio adapters.
    /// </summary>
    public interface IC9DeviceManager
    {
        /// <summary>
        /// Settable so detection can be updated as devices come and go.
        /// </summary>
        bool CloudHubDetected { get; set; }

        /// <summary>
        /// Maps each audio target to the adapter serving it; targets without an adapter are absent.
        /// </summary>
        Dictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> GetCloudHubAudioDevices(IEnumerable<IWindowAudioDeviceAdapter> devices);
        /// <summary>
        /// Checks a USB device description, while the next method checks an audio adapter.
        /// </summary>
        bool IsCloudHubDevice(DeviceInfo deviceInfo);
        bool IsCloudHubAudioDeviceAdapter(IWindowAudioDeviceAdapter device);

        /// <summary>
        /// Returns the audio devices for the input device given.
        /// </summary>
        /// <param name="inputDevices">Full adapter list for all devices connected.</param>
        /// <returns>A list of audio devices (cloudHDX adapters).</returns>
        Dictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> GetC9InputAudioDevices(IEnumerable<IWindowAudioDeviceAdapter> inputDevices, IAudioDeviceManager audioDeviceManager);

        /// <summary>
        /// Returns the audio devices for the output device given.
        /// </summary>
        /// <param name="outputDevices">Full output adapter list for all devices connected.</param>
        /// <returns>A list of audio devices (cloudHDX adapters).</returns>
        Dictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> GetC9OutputAudioDevices(IEnumerable<IWindowAudioDeviceAdapter> outputDevices, IAudioDeviceManager audioDeviceManager);
    }
}
