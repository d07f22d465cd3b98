/*
 * Maps a block of speaker audio settings to and from JSON with Newtonsoft, one nullable property
 * per key named in its JsonProperty attribute. Many keys that look like on/off switches are typed
 * int? while others are bool?, and the C# type decides whether a value is written as a number or
 * as true/false. Nothing here checks ranges or units; each value is kept as it arrives.
 */
namespace C9Automation.BackEndApis.Domain.User.UserPrefComponent
{
    using Newtonsoft.Json;

    public class AudioSpkr
    {
        /// <summary>
        /// After deserialization, null means the key was absent or null in the JSON, which keeps it
        /// apart from an explicit 0; with default serializer settings a null is written back as a
        /// JSON null.
        /// </summary>
        [JsonProperty("aec")]
        public int? Aec { get; set; }


        /// <summary>
        /// Any int value is stored as received; a JSON number outside the int range makes
        /// deserialization fail rather than being clipped.
        /// </summary>
        [JsonProperty("aecAttenuationDb")]
        public int? AecAttenuationDb { get; set; }


        /// <summary>
        /// The C# name ends in Nlp while the key keeps NLP; only the attribute string decides the
        /// key.
        /// </summary>
        [JsonProperty("aecConservativeNLP")]
        public bool? AecConservativeNlp { get; set; }


        [JsonProperty("aecDelayCorrection")]
        public int? AecDelayCorrection { get; set; }


        [JsonProperty("agc")]
        public int? Agc { get; set; }


        [JsonProperty("agcCompGaindB")]
        public int? AgcCompGaindB { get; set; }


        [JsonProperty("agcTargetLeveldBFS")]
        public int? AgcTargetLeveldBfs { get; set; }


        [JsonProperty("delayAgnosticAec")]
        public int? DelayAgnosticAec { get; set; }


        [JsonProperty("enableAggressiveJitterBuffer")]
        public bool? EnableAggressiveJitterBuffer { get; set; }


        [JsonProperty("enableAudioDelayDetection")]
        public int? EnableAudioDelayDetection { get; set; }


        [JsonProperty("enableAutoMicGainReduction")]
        public int? EnableAutoMicGainReduction { get; set; }


        [JsonProperty("enableChAgc")]
        public int? EnableChAgc { get; set; }


        [JsonProperty("experimentalNs")]
        public int? ExperimentalNs { get; set; }


        [JsonProperty("inputDevice")]
        public string InputDevice { get; set; }


        [JsonProperty("inputDeviceGuid")]
        public string InputDeviceGuid { get; set; }


        /// <summary>
        /// The attribute keeps the WASAPI casing while the Left and Right keys further down use
        /// Wasapi; the serializer writes each key exactly as its attribute spells it.
        /// </summary>
        [JsonProperty("inputDeviceWASAPI")]
        public int? InputDeviceWasApi { get; set; }


        [JsonProperty("intelligibilityEnhance")]
        public int? IntelligibilityEnhance { get; set; }


        [JsonProperty("leftHandsetEq")]
        public int? LeftHandsetEq { get; set; }


        [JsonProperty("nextGenerationAec")]
        public int? NextGenerationAec { get; set; }


        [JsonProperty("noiseSuppression")]
        public int? NoiseSuppression { get; set; }


        [JsonProperty("outputDevice")]
        public string OutputDevice { get; set; }


        [JsonProperty("outputDeviceGuid")]
        public string OutputDeviceGuid { get; set; }


        [JsonProperty("outputDeviceWASAPI")]
        public int? OutputDeviceWasApi { get; set; }


        [JsonProperty("playoutDeviceMinDelayMs")]
        public int? PlayoutDeviceMinDelayMs { get; set; }


        [JsonProperty("playoutDeviceResyncSec")]
        public int? PlayoutDeviceResyncSec { get; set; }


        [JsonProperty("positionalActiveCenter")]
        public bool? PositionalActiveCenter { get; set; }


        [JsonProperty("positionalAudio")]
        public bool? PositionalAudio { get; set; }


        [JsonProperty("rightHandsetEq")]
        public int? RightHandsetEq { get; set; }


        [JsonProperty("speakerEq")]
        public int? SpeakerEq { get; set; }


        /// <summary>
        /// A separate key from inputDeviceWASAPI above, carried on its own property, so setting one
        /// leaves the other as it was.
        /// </summary>
        [JsonProperty("inputDeviceWasapiLeft")]
        public int? InputDeviceWasapiLeft { get; set; }


        [JsonProperty("inputDeviceWasapiRight")]
        public int? InputDeviceWasapiRight { get; set; }


        [JsonProperty("outputDeviceWasapiLeft")]
        public int? OutputDeviceWasapiLeft { get; set; }


        [JsonProperty("outputDeviceWasapiRight")]
        public int? OutputDeviceWasapiRight { get; set; }
    }
}
