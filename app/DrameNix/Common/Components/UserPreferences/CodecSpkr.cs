/*
 * Holds speaker-side codec settings: bit rate, estimated audio bitrate, and the Opus VAD and FEC
 * flags, whose JSON keys keep uppercase acronyms.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;


    public class CodecSpkr
    {
        #region Public Properties
        public int BitRate { get; set; }

        [JsonProperty(PropertyName = "opusVAD")]
        public bool OpusVad { get; set; }

        [JsonProperty(PropertyName = "opusFEC")]
        public bool OpusFec { get; set; }
        public int AudioBitrateEst { get; set; } 
        #endregion
    }
}
