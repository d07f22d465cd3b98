// Stands in for the engine's AEC mode, AEC generation and audio processing choice values, which no
// part holds; written from the audio service (015), which turns the user's AEC preference into the
// NEXTGENERATION_AEC and AEC_GENERATION options. Preference 0 is Auto and is the standard AEC mode;
// the numbers of the other members are this build's own.
namespace DrameNix.Common.Components.Gateway
{
    public enum TxMixerAecMode
    {
        StdAEC = 0,
        AEC0 = 1
    }

    public enum TxMixerAudioProcessingChoice
    {
        Auto = 0
    }

    public enum AecGenerationType
    {
        LegacyAec = 0,
        AudioMixer = 1
    }
}
