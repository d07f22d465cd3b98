/*
 * Strategy for building audio items for an audio profile and keeping them in step with the
 * available input and output devices. Init supplies the profile service and the device manager.
 * The other methods create or sync an item, react to USB changes or a profile switch, and check
 * microphone defaults, passing a SyncResult along.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using MineTra.Contracts;

namespace DrameNix.Common.Components.Audio
{
    public interface IAudioProfileStrategy
    {
        void Init(IAudioProfileService audioProfileService, IAudioDeviceManager audioDeviceManager);

        /// <summary>
        /// syncResult is passed by ref, so the caller's variable is read and may be replaced with
        /// the outcome.
        /// </summary>
        IAudioItem CreateAudioItem(
            IAudioProfile audioProfile,
            AudioDeviceTarget audioDeviceType,
            IList<IWindowAudioDeviceAdapter> inputs,
            IList<IWindowAudioDeviceAdapter> outputs,
            IAudioItem item,
            ref SyncResult syncResult);

        void HandleUsbEventChange(
            IAudioProfile audioProfile,
            IList<IWindowAudioDeviceAdapter> inputs,
            IList<IWindowAudioDeviceAdapter> outputs);

        void SyncAudioItem(
            IAudioProfile audioProfile,
            IList<IWindowAudioDeviceAdapter> inputs,
            IList<IWindowAudioDeviceAdapter> outputs,
            IAudioItem item);

        void SelectedProfileChanged(
            IAudioProfile selectedAudioProfile,
            ObservableCollection<IWindowAudioDeviceAdapter> inputDevices,
            ObservableCollection<IWindowAudioDeviceAdapter> outputDevices);

        /// <summary>
        /// The nullable syncResult defaults to null, so a caller may pass an earlier result or
        /// none; a SyncResult is returned either way.
        /// </summary>
        SyncResult CheckDefaultForMicOutput(IList<IWindowAudioDeviceAdapter> outputDevices, IAudioItem item, SyncResult? syncResult = null);
        SyncResult CheckDefaultForMicInput(IList<IWindowAudioDeviceAdapter> inputDevices, IAudioItem item, SyncResult? syncResult = null);
    }
}
