/*
 * Maps one connection record from JSON, each property bound to the key named in its JsonProperty
 * attribute. Unlike AddConnectionRequest, connectionType is kept here as a raw string. Creation
 * and update times are parsed into nullable DateTime values.
 */
using System;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class AnyConnection
    {
        /// <summary>
        /// The near and far ends use different party types, so the JSON for each end binds to its
        /// own shape, and a missing end leaves the property null.
        /// </summary>
        [JsonProperty("nearEnd")]
	    public GroupOrNmhConnectionParty NearEnd { get; set; }

        [JsonProperty("connectionType")]
        public string ConnectionType { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("connectionNumber")]
        public string ConnectionNumber { get; set; }

        /// <summary>
        /// Ids and counts are nullable, so an absent key stays null instead of becoming 0, which
        /// lets a check tell a missing id from a real zero.
        /// </summary>
        [JsonProperty("connectionId")]
        public long? ConnectionId { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }

        [JsonProperty("farEnd")]
        public GroupConnectionParty FarEnd { get; set; }

        [JsonProperty("legacyId")]
        public string LegacyId { get; set; }

        /// <summary>
        /// Intercom data is split between a nullable value type and an IntercomEnd object, and each
        /// stays null when its key is absent.
        /// </summary>
        [JsonProperty("intercomType")]
        public IntercomType? IntercomType { get; set; }

        [JsonProperty("intercomEnd")]
        public IntercomEnd IntercomEnd { get; set; }

        [JsonProperty("recordConnection")]
        public string RecordConnection { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("lineId")]
        public long? LineId { get; set; }

        [JsonProperty("extension")]
        public string Extension { get; set; }

        [JsonProperty("voicemailTargetNumber")]
        public string VoicemailTargetNumber { get; set; }

        [JsonProperty("divertTarget")]
        public string DivertTarget { get; set; }

        [JsonProperty("directInwardDial")]
        public string DirectInwardDial { get; set; }

        [JsonProperty("callForwardNoAnswer")]
        public string CallForwardNoAnswer { get; set; }

        [JsonProperty("callForwardBusyTarget")]
        public string CallForwardBusyTarget { get; set; }

        [JsonProperty("callForwardNotRegisteredTarget")]
        public string CallForwardNotRegisteredTarget { get; set; }

        [JsonProperty("lineAppearance")]
        public int? LineAppearance { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        [JsonProperty("prerecordedAnnouncement")]
        public string PrerecordedAnnouncement { get; set; }
    }
}
