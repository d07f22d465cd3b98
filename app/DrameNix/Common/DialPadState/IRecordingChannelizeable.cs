/*
 * Told, by device and file name, when a channelized wave file expires.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IRecordingChannelizeable
    {
        void ChannelizedWaveFileExpired(AudioDeviceTarget device, string filename);
    }
}
