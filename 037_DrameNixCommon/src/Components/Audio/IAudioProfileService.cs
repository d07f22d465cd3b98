/*
 * Declares the service that ties the saved profiles in IAudioProfileStore to the live
 * IAudioDeviceManager. Most operations receive the manager and the current Windows input and
 * output lists as arguments, so the results depend on the lists each caller passes.
 */
using System.Collections.Generic;
using MineTra.Contracts;

namespace DrameNix.Common.Components.Audio
{
    public interface IAudioProfileService
    {
        bool IsViewOpen { get; set; }
        IAudioProfileStore AudioProfileStore { get; }
        void Login();
        void LogOff();
        void OnAudioWizardClosed(IAudioDeviceManager audioDeviceManager);
        /// <summary>
        /// Initialize and InitializeDevices report what they did as SyncResult flags. For example,
        /// InputCloudHub (4) | OutputCloudHub (8) gives 12, which is CloudHubDefaulted.
        /// </summary>
        SyncResult Initialize(IAudioDeviceManager audioDeviceManager, IList<WindowAudioDeviceAdapter> inputDevices, IList<WindowAudioDeviceAdapter> outputDevices);
        void SyncAudioItem(IAudioItem microphone, IList<WindowAudioDeviceAdapter> inputDevices, IList<WindowAudioDeviceAdapter> outputDevices);
        void HandleUsbEventChange(IAudioProfile audioProfile, IAudioDeviceManager audioDeviceManager, IList<WindowAudioDeviceAdapter> inputs, IList<WindowAudioDeviceAdapter> outputs);
        SyncResult InitializeDevices(IAudioDeviceManager audioDeviceManager, IList<WindowAudioDeviceAdapter> inputDevices, IList<WindowAudioDeviceAdapter> outputDevices);
        /// <summary>
        /// Takes one map of adapters per AudioDeviceTarget for inputs and another for outputs. A
        /// target absent from a map gets no device for that direction from this call.
        /// </summary>
        void SetC9Devices(IAudioDeviceManager audioDeviceManager, IDictionary<AudioDeviceTarget,WindowAudioDeviceAdapter> c9Inputs, IDictionary<AudioDeviceTarget, WindowAudioDeviceAdapter> c9Outputs );
        void AddNewProfile(string name);
        void SaveProfile();
        void UpdateSelectedProfileName(string name);
        void DeleteProfile(IAudioProfile audioProfile, IAudioDeviceManager audioDeviceManager);
    }
}
