/*
 * Plays a sound file on a device chosen by index; GetIndex and GetIndexByGuid map a device name or
 * GUID to the index that SoundLocation takes. Volume is nullable.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Components.Ringer
{
    public interface IAudioPlayer
    {
        string Filename { get; }
        int DevIndex { get; }
        bool Playing { get; }
        List<string> AudioDeviceNames { get; }
        void SoundLocation(string filename, int devIndex);
        int GetIndex(string deviceName);
        int GetIndexByGuid(string deviceGuid);
        void Play();
        void PlayLooping();
        void Stop();
        float? Volume { get; }
    }
}
