/*
 * Declares a Prism pub/sub event whose payload holds three integer audio settings: Aec, Agc and
 * NoiseSuppression.
 */
namespace DrameNix.Common.Events
{
    using global::Prism.Events;

    public class PbxAudioSettingsChanged : PubSubEvent<PbxAudioSettings> { }

    public class PbxAudioSettings
    {
        public int Aec { get; set; }
        public int Agc { get; set; }
        public int NoiseSuppression { get; set; }
    }
}
