namespace MineTra.Contracts.Gateway.Models
{
    public enum C9AudioDriverType
    {
        C9DefaultAudioDriver,
        C9WindowsWavAudio,
        C9WindowsWasapi,
        C9LinuxPulseAudio,
        c9LinuxAlsa,

        // Added from the callers: the drivers under the names the event gateways pass.
        DEFAULT = C9DefaultAudioDriver,
        DRIVER_NONE = C9DefaultAudioDriver,
        DRIVER_LINUX_ALSA = c9LinuxAlsa
    }
}
