/*
 * Describes one virtual circuit instance with its ids, owning firm, group, flags and audit fields,
 * and VirtualCircuitInvitation pairs it with a list of invitations. Nullability is mixed. Ids such
 * as VcId, VcInstId, FirmId, CreatedByFirmId and RegionId, and the flags DialInEnabled and
 * IntercomMuteExcluded, are non-nullable and fall back to 0 or false when absent, while most other
 * flags are bool? and stay null.
 */
using System;
using C9Automation.BackEndApis.Domain.Dto.Connections;
using C9Automation.BackEndApis.Domain.Hoot;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class VirtualCircuitInstance
    {
        /// <summary>
        /// This enum carries no converter attribute, unlike Region in CallRecordsRequestV2, so how
        /// it is written depends on the serializer settings.
        /// </summary>
        [JsonProperty("circuitType")]
        public VirtualCircuitType? CircuitType { get; set; }
        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }
        [JsonProperty("vcId")]
        public int VcId { get; set; }
        [JsonProperty("vcInstId")]
        public int VcInstId { get; set; }
        [JsonProperty("c9RefNum")]
        public string C9RefNum { get; set; }
        [JsonProperty("firmId")]
        public long FirmId { get; set; }
        [JsonProperty("encryption")]
        public int? Encryption { get; set; }
        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }
        [JsonProperty("lastUpdatedOn")]
        public DateTime? LastUpdatedOn { get; set; }
        [JsonProperty("firmName")]
        public string FirmName { get; set; }
        [JsonProperty("provisionerEmail")]
        public string ProvisionerEmail { get; set; }
        [JsonProperty("groupId")]
        public long? GroupId { get; set; }
        [JsonProperty("groupName")]
        public string GroupName { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("sfu")]
        public bool? Sfu { get; set; }
        [JsonProperty("sip")]
        public bool? Sip { get; set; }
        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }
        [JsonProperty("categoryId")]
        public int CategoryId { get; set; }
        [JsonProperty("proxyable")]
        public bool? Proxyable { get; set; }
        [JsonProperty("proxyName")]
        public string ProxyName { get; set; }
        [JsonProperty("ucn")]
        public string Ucn { get; set; }
        [JsonProperty("pooled")]
        public bool? Pooled { get; set; }
        [JsonProperty("listenOnly")]
        public bool? ListenOnly { get; set; }
        [JsonProperty("approvalStatus")]
        public string ApprovalStatus { get; set; }
        [JsonProperty("globalMuteExcluded")]
        public bool? GlobalMuteExcluded { get; set; }
        /// <summary>
        /// The JSON name ends in upper-case ID. Newtonsoft writes this exact casing and falls back
        /// to case-insensitive matching when reading.
        /// </summary>
        [JsonProperty("createdByFirmID")]
        public long CreatedByFirmId { get; set; }
        [JsonProperty("regionId")]
        public long RegionId { get; set; }
        /// <summary>
        /// TransactionId is a plain string, so it stays null unless the JSON supplies it.
        /// </summary>
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }
        [JsonProperty("dialInEnabled")]
        public bool DialInEnabled { get; set; }
        [JsonProperty("recordingOptionId")]
        public int? RecordingOptionId { get; set; }
        [JsonProperty("intercomMuteExcluded")]
        public bool IntercomMuteExcluded { get; set; }
        /// <summary>
        /// SfuMode is a non-nullable enum, so an absent sfuMode leaves the enum's zero value.
        /// </summary>
        [JsonProperty("sfuMode")]
        public SfuMode SfuMode { get; set; }
    }
}
