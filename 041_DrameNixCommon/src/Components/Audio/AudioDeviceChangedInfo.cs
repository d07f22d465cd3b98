/*
 * Settable holder for the microphone, the left and right handset audio items, and a default
 * AudioDeviceTarget per call kind (PBX, shout-down, ring-down, intercom, hoot, cloud dial tone);
 * it has no logic of its own.
 */
using MineTra.Contracts;

namespace DrameNix.Common.Components.Audio
{
    public class AudioDeviceChangedInfo
    {
        public IAudioItem Microphone { get; set; }
        public IAudioItem LeftHandset { get; set; }
        public IAudioItem RightHandset { get; set; }
        public AudioDeviceTarget PbxDefaultDevice { get; set; }
        public AudioDeviceTarget ShoutDownDefaultDevice { get; set; }
        public AudioDeviceTarget RingDownDefaultDevice { get; set; }
        public AudioDeviceTarget IntercomDefaultDevice { get; set; }
        public AudioDeviceTarget HootDefaultDevice { get; set; }
        public AudioDeviceTarget CloudDialToneDefaultDevice { get; set; }
    }
}
