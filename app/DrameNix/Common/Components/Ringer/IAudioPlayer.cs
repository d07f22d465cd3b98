/*
 * Plays a sound file on an output device chosen by index, which can be looked up by device name or
 * GUID. Playback runs once or looping, and the volume is nullable.
 */
using System.Collections.Generic;
using NAudio.Wave;

namespace DrameNix.Common.Components.Ringer
{
    public interface IAudioPlayer
    {
        void SoundLocation(string filename, int devIndex);

        int GetIndex(string deviceName);

        int GetIndexByGuid(string deviceGuid);

        void Play();

        void PlayLooping();

        void Stop();

        bool Playing { get; }

        /// <summary>
        /// The device info is NAudio's DirectSound type, so devices come from DirectSound
        /// enumeration.
        /// </summary>
        void AddAudioDevice(DirectSoundDeviceInfo directSoundDeviceInfo);

        List<string> AudioDeviceNames { get; }

        string Filename { get; }

        int DevIndex { get; }

        float? Volume { get; }
    }

}
