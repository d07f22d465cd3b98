/*
 * Declares a Prism event whose PbxAudioSettings payload holds three integer settings: Aec, Agc and
 * NoiseSuppression.
 */
using Prism.Events;

namespace C9CallTypes.Pbx.Events
{
    public class PbxAudioSettingsChanged : PubSubEvent<PbxAudioSettings>
    {
    }

    public class PbxAudioSettings
    {
        public int Aec { get; set; }
        public int Agc { get; set; }
        public int NoiseSuppression { get; set; }
    }
}
