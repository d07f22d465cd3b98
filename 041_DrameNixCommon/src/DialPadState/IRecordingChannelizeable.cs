/*
 * Receives notice that a channelized wave file for a device has expired.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IRecordingChannelizeable
    {
        void ChannelizedWaveFileExpired(AudioDeviceTarget device, string filename);
    }
}
