/*
 * Applies audio profiles to the device manager, which each device-facing method receives as a
 * parameter along with the current input and output adapter lists. Initialize and
 * InitializeDevices report outcomes as a SyncResult flag set, and AudioProfileStore holds the
 * profiles themselves.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Components.Audio
{
    public interface IAudioProfileService
    {
        bool IsViewOpen { get; set; }
        IAudioProfileStore AudioProfileStore { get; }

        void Login();
        void LogOff();
        void OnAudioWizardClosed(IAudioDeviceManager audioDeviceManager);

        SyncResult Initialize(IAudioDeviceManager audioDeviceManager, IList<IWindowAudioDeviceAdapter> inputDevices,
            IList<IWindowAudioDeviceAdapter> outputDevices);

        void
            SyncAudioItem(IAudioItem microphone, IList<IWindowAudioDeviceAdapter> inputDevices,
                IList<IWindowAudioDeviceAdapter> outputDevices);

        void HandleUsbEventChange(IAudioProfile audioProfile, IAudioDeviceManager audioDeviceManager,
            IList<IWindowAudioDeviceAdapter> inputs, IList<IWindowAudioDeviceAdapter> outputs);

        SyncResult InitializeDevices(IAudioDeviceManager audioDeviceManager,
            IList<IWindowAudioDeviceAdapter> inputDevices, IList<IWindowAudioDeviceAdapter> outputDevices);

        /// <summary>
        /// The C9 adapters arrive keyed by AudioDeviceTarget, in one input and one output
        /// dictionary.
        /// </summary>
        void SetC9Devices(IAudioDeviceManager audioDeviceManager, IDictionary<MineTra.Contracts.AudioDeviceTarget,
            IWindowAudioDeviceAdapter> c9Inputs,
            IDictionary<MineTra.Contracts.AudioDeviceTarget, IWindowAudioDeviceAdapter> c9Outputs);

        void AddNewProfile(string name);

        void SaveProfile();

        void UpdateSelectedProfileName(string name);

        /// <summary>
        /// Unlike IAudioProfileStore.DeleteProfile, this overload also takes the device manager.
        /// </summary>
        void DeleteProfile(IAudioProfile audioProfile, IAudioDeviceManager audioDeviceManager);
    }
}
