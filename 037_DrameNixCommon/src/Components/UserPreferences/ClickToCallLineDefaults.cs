/*
 * Supplies default line attributes for click-to-call lines as an ILineAttributes, with a preset
 * ringtone, cadence, button-board float and volumes.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    using DrameNix.Common.Components.Extension;
    using Newtonsoft.Json;

    using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;

    
    public class ClickToCallLineDefaults : ILineAttributes 
    {
        #region Public Properties
        public bool IHoldRecallEnabled { get; set; }
        public bool UHoldRecallEnabled { get; set; }
        public bool HoldRecallEnabled { get; set; }
        public string Ringtone { get; set; } = "Modern Ring 1";

        public string RingCadence { get; set; } = "Continuous Ring";
        /// <summary>
        /// The JSON keys buttonBoardFloat and toastMessage differ from the property names, so
        /// renaming these properties does not change the serialized keys.
        /// </summary>
        [JsonProperty("buttonBoardFloat")]
        public bool ButtonBoardFloatEnabled { get; set; } = true;
        [JsonProperty("toastMessage")]
        public bool ToastMessageEnabled { get; set; }

        public bool Priority { get; set; }

        /// <summary>
        /// Volume starts at 100 and RingVolume at 50 until something assigns them.
        /// </summary>
        public int Volume { get; set; } = 100;

        public int RingVolume { get; set; } = 50; 
        #endregion
    }
}
