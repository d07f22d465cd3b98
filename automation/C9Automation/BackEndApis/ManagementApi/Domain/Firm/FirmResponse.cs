/*
 * Reads a firm record: names, flags and nested settings such as retention periods per region,
 * default recording switches and a provisioner with address and contact. Flags are nullable, so an
 * absent key stays null rather than false, which lets a test tell an unset flag from a disabled
 * one.
 */
using System.Collections.Generic;
using C9Automation.BackEndApis.ManagementApi.Domain.User;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Firm
{
    public class FirmResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("firmName")]
        public string FirmName { get; set; }
        
        /// <summary>
        /// Unlike most fields here, FirmId is a plain long, so a missing firmId key reads as 0.
        /// </summary>
        [JsonProperty("firmId")]
        public long FirmId { get; set; }

        [JsonProperty("provisioner")]
        public Provisioner Provisioner { get; set; }

        [JsonProperty("firmVisible")]
        public bool? FirmVisible { get; set; }

        [JsonProperty("defaultRetentionPolicyPeriods")]
        public DefaultRetentionPolicyPeriods DefaultRetentionPolicyPeriods { get; set; }

        [JsonProperty("defaultConnectionLevelRecording")]
        public DefConLevelRecording DefaultConnectionLevelRecording { get; set; }
        
        [JsonProperty("enableCloudDialTone")]
        public bool? EnableCloudDialTone { get; set; }

        [JsonProperty("conferenceType")]
        public string ConferenceType { get; set; }

        [JsonProperty("enableCDTIntrusionTone")]
        public bool? EnableCdtIntrusionTone { get; set; }

        [JsonProperty("enableConnectionApproval")]
        public bool? EnableConnectionApproval { get; set; }

        [JsonProperty("doNotApplyNeighborsToHandsets")]
        public bool? DoNotApplyNeighborsToHandsets { get; set; }

        [JsonProperty("disableUserOnRecordingFailure")]
        public bool? DisableUserOnRecordingFailure { get; set; }

        [JsonProperty("reportDashboards")]
        public bool? ReportDashboards { get; set; }

        /// <summary>
        /// Kept as a list of raw strings, and no address format is checked.
        /// </summary>
        [JsonProperty("allowedIPAddresses")]
        public List<string> AllowedIpAddresses { get; set; }

        /// <summary>
        /// Both timestamps stay strings here, while GroupView and UserView parse theirs into
        /// DateTime, so any comparison on these is textual.
        /// </summary>
        [JsonProperty("createdOn")]
        public string CreatedOn { get; set; }

        [JsonProperty("lastUpdated")]
        public string LastUpdated { get; set; }
    }

    /// <summary>
    /// Provisioner details nested in the firm; Address and Contact are the same types
    /// PersonalSettings uses.
    /// </summary>
    public class Provisioner
    {
        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("address")]
        public Address Address { get; set; }

        [JsonProperty("contact")]
        public Contact Contact { get; set; }
    }
}
