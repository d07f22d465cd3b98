/*
 * Creates AudioPlayer instances and can load a file for a device index right away through
 * SoundLocation.
 */
using NAudio.Wave;

namespace DrameNix.Common.Components.Ringer
{
    public class AudioPlayerFactory : IAudioPlayerFactory
    {
        public IAudioPlayer Create(string filename, int devIndex)
        {
            var player = Create();
            player.SoundLocation(filename, devIndex);
            return player;
        }

        public IAudioPlayer Create()
        {
            return new AudioPlayer();
        }
    }
}
