/*
 * Hands out audio items by device target, saves the microphone and both handset choices, and
 * raises OnDeviceChanged with a bool when devices change.
 */
using System;
using System.Threading.Tasks;
using MineTra.Contracts;

namespace DrameNix.Common.Components.Audio
{
    public interface IAudioItemFactory
    {
        IAudioItem Get(AudioDeviceTarget deviceType);
        void NotifyDeviceChanged(bool forceUserPrefSave);
        void SyncDeviceInputOutput(IAudioItem audioItem);
        event Action<bool> OnDeviceChanged;
        Task<bool> SaveAsync(IAudioItem microphone, IAudioItem leftHandset, IAudioItem rightHandset, bool forceUserPrefSave = true);

        void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager);
    }
}
