/*
 * Defines the versioned per-user preference envelope and the speaker-side audio settings block.
 * Many audio values are filled by Json.NET from DefaultValue attributes when their keys are
 * missing.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    using DrameNix.Common.Attributes;
    using DrameNix.Common.Extensions.System.Object;
    using Prism.Logging;
    using Prism.Modularity;
    using System;


    /// <summary>
    /// Wraps one user's preferences: Version and UserId sit beside Data, which holds the grouped
    /// sections.
    /// </summary>
    public class UserPref
    {
        #region Public Properties
        public int Version { get; set; }
        public int UserId { get; set; }
        public UserPrefInfo Data { get; set; }
        #endregion
    }

    public class AudioSpkr
    {
        #region Public Constants
        /// <summary>
        /// Both constants equal 1, the same value as the DefaultValue on SpeakerEq and the handset
        /// EQ properties. They are separate values, so changing a constant does not change those
        /// attributes.
        /// </summary>
        public const int HandsetEqNonCloudHubDefault = 1;
        public const int SpeakerEqDefault = 1;
        #endregion

        #region Public Properties
        /// <summary>
        /// Properties without attributes take C# defaults (0, false or null) when their keys are
        /// missing.
        /// </summary>
        public int AecDelayCorrection { get; set; }
        public string InputDevice { get; set; }
        public string InputDeviceGuid { get; set; }
        public string OutputDevice { get; set; }
        public string OutputDeviceGuid { get; set; }

        public int Aec { get; set; }
        public int NoiseSuppression { get; set; }
        /// <summary>
        /// The JSON keys keep the uppercase WASAPI spelling, and the dB keys below keep their own
        /// casing. The attributes bind each key to its differently cased property.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "inputDeviceWASAPI")]
        public int InputDeviceWasapi { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "outputDeviceWASAPI")]
        public int OutputDeviceWasapi { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "inputDeviceWASAPILeft")]
        public int InputDeviceWasapiLeft { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "outputDeviceWASAPILeft")]
        public int OutputDeviceWasapiLeft { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "inputDeviceWASAPIRight")]
        public int InputDeviceWasapiRight { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "outputDeviceWASAPIRight")]
        public int OutputDeviceWasapiRight { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "agcTargetLeveldBFS")]
        public int AgcTargetLeveldBfs { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "agcCompGaindB")]
        public int AgcCompGainDb { get; set; }
        public bool PositionalAudio { get; set; }
        public bool PositionalActiveCenter { get; set; }
        public int IntelligibilityEnhance { get; set; }
        public int NextGenerationAec { get; set; }
        public int DelayAgnosticAec { get; set; }
        public int ExperimentalNs { get; set; }

        /// <summary>
        /// From here on each property uses Populate, so a missing key gets its DefaultValue during
        /// deserialization. For example EnableAggressiveJitterBuffer becomes true and
        /// AecAttenuationDb 24, while an AudioSpkr built with new still holds false and 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(0)]
        public int PlayoutDeviceResyncSec { get; set; }

        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(true)]
        public bool EnableAggressiveJitterBuffer { get; set; }

        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(0)]
        public int PlayoutDeviceMinDelayMs { get; set; }

        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(false)]
        public bool AecConservativeNLP { get; set; }

        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(24)]
        public int AecAttenuationDb { get; set; }

        /// <summary>
        /// SpeakerEq, LeftHandsetEq and RightHandsetEq all default to 1.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(1)]
        public int SpeakerEq { get; set; }

        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(1)]
        public int LeftHandsetEq { get; set; }

        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(1)]
        public int RightHandsetEq { get; set; }

        /// <summary>
        /// EnableAutoMicGainReduction and EnableChAgc are int switches defaulting to 1, while
        /// EnableAudioDelayDetection defaults to 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(1)]
        public int EnableAutoMicGainReduction { get; set; }

        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(1)]
        public int EnableChAgc { get; set; }

        [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(0)]
        public int EnableAudioDelayDetection { get; set; }
        #endregion
    }
}
