/*
 * Holds PBX connection, audio-processing and calling settings, tagged with the user-preference
 * reflection path pbx. It nests a dial plan record and click-to-call line defaults, and many of
 * its values fall back to attribute defaults when Json.NET finds their keys missing.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    using DrameNix.Common.Attributes;
    using DrameNix.Common.Config;
    using DrameNix.Common.Extensions.System.Object;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.ComponentModel;

    using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;


    [UserPrefReflectionPath("pbx")]
    public class Pbx
    {
        #region Private Fields
        private int _privacyEnabled;

        /// <summary>
        /// The fields start at Newest and 3, and ActiveCallsSortBy and ActiveCallsAvailable read
        /// and write them directly. The DefaultValue attributes sit on these private fields rather
        /// than on the serialized properties.
        /// </summary>
        [DefaultValue("Newest")]
        private string _activeCallsSortBy = "Newest";

        [DefaultValue(3)]
        private int _activeCallsAvailable = 3; 
        #endregion

        #region Public Constructor
        /// <summary>
        /// Creates empty Domains, DialPlanInfo and ClickToCallLineDefaults so they can be read
        /// before any data is loaded. An explicit JSON null can still replace them.
        /// </summary>
        public Pbx()
        {
            Domains = new List<string>();
            DialPlanInfo = new DialPlanInfo();
            ClickToCallLineDefaults = new ClickToCallLineDefaults();
        } 
        #endregion

        #region Public Properties
        /// <summary>
        /// Serialized under autoHoldPbxEnabled rather than the property name.
        /// </summary>
        [JsonProperty(PropertyName = "autoHoldPbxEnabled")]
        public bool AutoHold { get; set; }
        public string DialPlan { get; set; }
        public string Provider { get; set; }
        public List<string> Domains { get; set; }
        public string Port { get; set; }
        public string AuthUsername { get; set; }
        public string AuthId { get; set; }
        public string AuthPassword { get; set; }
        public string EncryptedPassword { get; set; }
        public string OutsideCallPrefix { get; set; }
        public string RecordingDeviceName { get; set; }
        public string PlaybackDeviceName { get; set; }
        public string MicVolume { get; set; }
        public string SpkVolume { get; set; }
        public string OutboundProxyDomain { get; set; }
        public string OutboundProxyPort { get; set; }
        
        /// <summary>
        /// Read from the privacy key as a string, so it holds whatever text the source has rather
        /// than a bool.
        /// </summary>
        [JsonProperty(PropertyName = "privacy")]
        public string IsPrivacyOn { get; set; }
        public string Protocol { get; set; }

        public string CiscoPhoneMacAddress { get; set; }

        public string ActiveCallsSortBy
        {
            get => _activeCallsSortBy;
            set => _activeCallsSortBy = value;
        }

        /// <summary>
        /// Populate makes Json.NET assign the DefaultValue when the key is missing, so
        /// ShowExtensionOrName becomes Extension rather than null. Every property below marked this
        /// way behaves the same, for example RegExpireSec becomes 360.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue("Extension")]
        public string ShowExtensionOrName { get; set; }

        public int ActiveCallsAvailable
        {
            get => _activeCallsAvailable;
            set => _activeCallsAvailable = value;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int CodecProfile { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(360)]
        public int RegExpireSec { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(1)]
        public int Aec { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int Agc { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(1)]
        public int NoiseSuppression { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(40)]
        public int AECDelayMs { get; set; }

        /// <summary>
        /// DefaultValue without Populate only describes a default: a missing key leaves
        /// DefaultOutboundLine and ExtensionLength null.
        /// </summary>
        [DefaultValue("")]
        public string DefaultOutboundLine { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int ConferenceType { get; set; }

        /// <summary>
        /// Parses ExtensionLength, and null, empty or non-numeric text gives 5. For example "4"
        /// gives 4, "abc" gives 5 and "-2" gives -2.
        /// </summary>
        public int ResolvedExtensionLength
        {
            get
            {
                return int.TryParse(ExtensionLength, out int extensionLength) ? extensionLength : 5;
            }
        }

        [DefaultValue("5")]
        public string ExtensionLength { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(true)]
        public bool CollapseDialPadOnCall { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool OverridePlayingFile { get; set; }

        [JsonProperty("clickToCallLineDefaults")]
        public ClickToCallLineDefaults ClickToCallLineDefaults { get; set; }

        /// <summary>
        /// DigitTimer has no DefaultValue, so it stays 0 unless the data sets it.
        /// </summary>
        public double DigitTimer { get; set; }

        #endregion

        #region Public Properties
        public DialPlanInfo DialPlanInfo { get; set; }
        #endregion
    }
}
