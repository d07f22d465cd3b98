using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.ThirdParty
{
    /// <summary>
    /// This class is supposed to hold the value of the systemTypes
    /// An example is 
    /// {
    ///  "id": 2,
    ///  "systemName": "Zoom Phone",
    ///  "description": "",
    ///  "systemCode": "Zoom",
    ///  "isCloud9Owned": false
    ///  }
    /// </summary>
    public class SystemType : CachedMetaData
    {
        /// <summary>
        /// These are public fields rather than properties, and Newtonsoft maps them through
        /// JsonProperty just the same. Id is nullable, so a missing id stays null instead of 0.
        /// </summary>
        [JsonProperty("id")]
        public int? Id;

        [JsonProperty("systemName")]
        public string SystemName;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("systemCode")]
        public string SystemCode;

        [JsonProperty("isCloud9Owned")]
        public bool? IsCloud9Owned;

    }
}
