/*
 * Mirrors one connection row from a search result, combining circuit identity, near-end and
 * far-end firm data, feature flags and document metadata. Every property is nullable, so keys
 * missing from the JSON stay null and none of them is required. The circuit type arrives in vcType
 * as the VirtualCircuitType enum from the Dto.Connections namespace, which is why that namespace
 * is imported. When only a reference number is at hand,
 * VirtualCircuitTypeExtensions.C9RefNumVirtualCircuitType maps its prefix to that same enum.
 */
using C9Automation.BackEndApis.Domain.Dto.Connections;
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class ConnectionSearchViewWithType
    {
        [JsonProperty("id")]
        public int? Id { get; set; }

        [JsonProperty("communityName")]
        public string CommunityName { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("c9RefNum")]
        public string C9RefNum { get; set; }

        /// <summary>
        /// This is an int here but a long in ConnectionResponseMap. A value beyond the Int32 range
        /// makes Json.NET fail when it reads this type.
        /// </summary>
        [JsonProperty("vcId")]
        public int? VcId { get; set; }

        [JsonProperty("vciButtonLabel")]
        public string VciButtonLabel { get; set; }

        [JsonProperty("firmId")]
        public long? FirmId { get; set; }

        [JsonProperty("neFirmName")]
        public string NeFirmName { get; set; }

        [JsonProperty("feFirmName")]
        public string FeFirmName { get; set; }

        [JsonProperty("feFirmId")]
        public long? FeFirmId { get; set; }

        [JsonProperty("communityId")]
        public long? CommunityId { get; set; }

        [JsonProperty("vcInstId")]
        public int? VcInstId { get; set; }

        [JsonProperty("groupId")]
        public long? GroupId { get; set; }

        [JsonProperty("categoryId")]
        public int? CategoryId { get; set; }

        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("sfu")]
        public bool? Sfu { get; set; }

        [JsonProperty("sip")]
        public bool? Sip { get; set; }

        [JsonProperty("legacyId")]
        public string LegacyId { get; set; }

        [JsonProperty("circuitId")]
        public string CircuitId { get; set; }

        [JsonProperty("ucn")]
        public string Ucn { get; set; }

        [JsonProperty("isShareable")]
        public bool? IsShareable { get; set; }

        [JsonProperty("connectionSharedWith")]
        public string ConnectionSharedWith { get; set; }

        [JsonProperty("listenOnly")]
        public bool? ListenOnly { get; set; }

        [JsonProperty("globalMuteExcluded")]
        public bool? GlobalMuteExcluded { get; set; }

        /// <summary>
        /// The JSON key keeps the upper-case ID. If the server spelling changes, edit the
        /// attribute; renaming the property has no effect on the key.
        /// </summary>
        [JsonProperty("createdByFirmID")]
        public long? CreatedByFirmID { get; set; }

        [JsonProperty("regionId")]
        public long? RegionId { get; set; }

        [JsonProperty("vcType")]
        public VirtualCircuitType? VcType { get; set; }

        /// <summary>
        /// These epoch milliseconds are kept as raw long values and nothing here converts them.
        /// createdOn, by contrast, is parsed by Json.NET into a DateTime.
        /// </summary>
        [JsonProperty("documentChangedEpochMillis")]
        public long? DocumentChangedEpochMillis { get; set; }

        [JsonProperty("documentUpsertIntoLocalESEpochMillis")]
        public long? DocumentUpsertIntoLocalESEpochMillis { get; set; }

        [JsonProperty("documentCreatorServiceName")]
        public string DocumentCreatorServiceName { get; set; }

        [JsonProperty("documentCreatorServiceVersion")]
        public string DocumentCreatorServiceVersion { get; set; }

        [JsonProperty("documentCreatorRequestUrl")]
        public string DocumentCreatorRequestUrl { get; set; }

        [JsonProperty("applicationTransactionId")]
        public string ApplicationTransactionId { get; set; }
    }
}
