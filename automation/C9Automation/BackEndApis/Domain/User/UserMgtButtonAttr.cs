/*
 * Holds one button's attributes as read from or sent to a JSON API. Each property is bound to its
 * JSON key by a JsonProperty attribute, and each is nullable, so a missing key leaves null.
 */
namespace C9Automation.BackEndApis.Domain.User
{
    using Newtonsoft.Json;
    using System;

    public class UserMgtButtonAttr
    {
        [JsonProperty("buttonId")]
        public int? ButtonId { get; set; }

        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }

        /// <summary>
        /// Typed as a string, so it is written as a JSON string, while the id properties around it
        /// are written as JSON numbers.
        /// </summary>
        [JsonProperty("connectionNumber")]
        public string ConnectionNumber { get; set; }

        /// <summary>
        /// The C# name ends in Id while the key keeps ID; only the attribute string sets the key,
        /// so renaming the property leaves the JSON unchanged.
        /// </summary>
        [JsonProperty("connectionID")]
        public int? ConnectionId { get; set; }

        [JsonProperty("connectionInstanceID")]
        public int? ConnectionInstanceId { get; set; }

        [JsonProperty("farEndFirmID")]
        public int? FarEndFirmId { get; set; }

        [JsonProperty("extensionID")]
        public int? ExtensionId { get; set; }

        [JsonProperty("allowFloat")]
        public bool? AllowFloat { get; set; }

        [JsonProperty("autoAnswer")]
        public bool? AutoAnswer { get; set; }

        [JsonProperty("isLatching")]
        public bool? IsLatching { get; set; }

        [JsonProperty("speakerPosition")]
        public int? SpeakerPosition { get; set; }

        /// <summary>
        /// Parsed from the JSON date text by the serializer; an absent or null key leaves null.
        /// </summary>
        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }
    }
}
