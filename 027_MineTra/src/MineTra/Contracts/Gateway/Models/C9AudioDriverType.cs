namespace MineTra.Contracts.Gateway.Models
{
    public enum C9AudioDriverType
    {
        C9DefaultAudioDriver,
        C9WindowsWavAudio,
        C9WindowsWasapi,
        C9LinuxPulseAudio,
        c9LinuxAlsa
    }
}
