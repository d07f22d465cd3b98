/*
 * Holds one invitation to a connection: its status, dates, and the circuit's reference number,
 * label, creator and type.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class Invitation
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("userId")]
        public int? UserId { get; set; }

        [JsonProperty("vcInst")]
        public int? VcInst { get; set; }

        /// <summary>
        /// A non-nullable enum whose type shares the property's name. A missing key leaves the
        /// enum's default value rather than null.
        /// </summary>
        [JsonProperty("invitationStatus")]
        public InvitationStatus InvitationStatus { get; set; }

        [JsonProperty("createdDate")]
        public DateTime? CreatedDate { get; set; }

        [JsonProperty("lastUpdateDate")]
        public DateTime? LastUpdateDate { get; set; }

        [JsonProperty("c9RefNum")]
        public string C9RefNum { get; set; }

        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }

        [JsonProperty("createdByFirst")]
        public string CreatedByFirst { get; set; }

        [JsonProperty("createdByLast")]
        public string CreatedByLast { get; set; }

        [JsonProperty("vcId")]
        public int? VcId { get; set; }

        /// <summary>
        /// Typed as a string here, while the search and reference DTOs use the VirtualCircuitType
        /// enum, so this field gets no enum parsing.
        /// </summary>
        [JsonProperty("vcType")]
        public string VcType { get; set; }
    }
}
