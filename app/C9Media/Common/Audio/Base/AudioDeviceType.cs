using MineTra.Contracts;

namespace C9Media.Common.Audio.Base
{
    /// <summary>
    /// Device codes as the audio settings store them in their Default...Device ints: the
    /// AudioDeviceTarget values, with the PBX (speaker and microphone) device on Mic, the
    /// settings' default of 0.
    /// </summary>
    public static class AudioDeviceType
    {
        public const int Pbx = (int)AudioDeviceTarget.Mic;
        public const int LeftHandset = (int)AudioDeviceTarget.LeftHandset;
        public const int RightHandset = (int)AudioDeviceTarget.RightHandset;
    }
}
