/*
 * Describes an audio device change. It holds the items for the microphone and each handset, any of
 * which may be null, and the target device for each call type, from PBX to hoot and cloud dial
 * tone.
 */
#nullable enable

using MineTra.Contracts;

namespace DrameNix.Common.Components.Audio
{
    public class AudioDeviceChangedInfo
    {
        public IAudioItem? Microphone { get; set; }
        public IAudioItem? LeftHandset { get; set; }
        public IAudioItem? RightHandset { get; set; }
        public AudioDeviceTarget PbxDefaultDevice { get; set; }
        public AudioDeviceTarget ShoutDownDefaultDevice { get; set; }
        public AudioDeviceTarget RingDownDefaultDevice { get; set; }
        public AudioDeviceTarget IntercomDefaultDevice { get; set; }
        public AudioDeviceTarget HootDefaultDevice { get; set; }
        public AudioDeviceTarget CloudDialToneDefaultDevice { get; set; }
    }
}
