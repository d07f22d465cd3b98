/*
 * Holds one extension or line record in an older shape. It mixes ids, display text, divert state
 * and per-line ring and audio options, some of them mapped to explicit JSON keys.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;


    public class ExtensionInfoOld
    {
        #region Public Properties 
        public int Id { get; set; }
        public int FirmId { get; set; }
        public int UserId { get; set; }

        public string FirmCiscoLineDisplayName { get; set; }
        public string LineType { get; set; }
        public int PbxUserCiscoLineId { get; set; }
        public int PbxUserCiscoLineDisplayNameId { get; set; }
        public int PbxUserExtensionId { get; set; }
        public int FirmCiscoLineId { get; set; }
        public string Extension { get; set; }
        public string DisplayName { get; set; }
        public string ButtonLabel { get; set; }
        /// <summary>
        /// IsOutboundChannel, IsVoicemailEnabled and IsPrimary are ints, unlike the bool divert
        /// flags below, so they bind to JSON numbers rather than true or false.
        /// </summary>
        public int IsOutboundChannel { get; set; }
        public int IsVoicemailEnabled { get; set; }
        public string PilotNumber { get; set; }
        public int IsPrimary { get; set; }
        public bool IsDiverting { get; set; }
        public bool IsDiverted { get; set; }
        public bool IsDivertible { get; set; }
        public bool IsDivertibleByYou { get; set; }
        public bool Divert { get; set; }
        public string DivertTarget { get; set; }
        [JsonProperty("ringtone")]
        public string Ringtone { get; set; }
        public string RingCadence { get; set; }
        /// <summary>
        /// RingVolume and the two hold-recall flags are nullable. An absent value stays null and
        /// can be told apart from 0 or false, unlike Volume, which reads 0 when unset.
        /// </summary>
        [JsonProperty("ringVolume")]
        public int? RingVolume { get; set; }
        public bool? IHoldRecallEnabled { get; set; }
        public bool? UHoldRecallEnabled { get; set; }
        [JsonProperty("buttonBoardFloat")]
        public bool ButtonBoardFloatEnabled { get; set; }

        [JsonProperty("toastMessage")]
        public bool ToastMessageEnabled { get; set; }

        [JsonProperty("priority")]
        public bool Priority { get; set; }

        [JsonProperty("privacy")]
        public bool Privacy { get; set; }

        [JsonProperty("volume")]
        public int Volume { get; set; }

        /// <summary>
        /// The JSON key is the plural numberOfAppearances while the property is singular; the
        /// attribute keeps the two bound.
        /// </summary>
        [JsonProperty("numberOfAppearances")]
        public int NumberOfAppearance { get; set; } 
        #endregion
    }
}
