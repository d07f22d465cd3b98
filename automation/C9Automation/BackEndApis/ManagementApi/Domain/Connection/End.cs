/*
 * Fields shared by both sides of a connection view: firm, group and button label. NearEndView and
 * FarEndView extend it.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class End
    {
        [JsonProperty("firmId")]
        public int? FirmId { get; set; }

        [JsonProperty("firmName")]
        public string FirmName { get; set; }

        [JsonProperty("groupId")]
        public long? GroupId { get; set; }

        [JsonProperty("groupName")]
        public String GroupName { get; set; }

        /// <summary>
        /// The connectionInstanceId key is bound to VcInstId.
        /// </summary>
        [JsonProperty("connectionInstanceId")]
        public int? VcInstId { get; set; }

        [JsonProperty("buttonLabel")]
        public String ButtonLabel { get; set; }
    }
}
