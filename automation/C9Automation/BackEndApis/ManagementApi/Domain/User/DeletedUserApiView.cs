/*
 * Describes one deleted user inside DeletedUserResponse: identity, firm, creation and deletion
 * times, and recording retention setting.
 */
using System;

using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class DeletedUserApiView
    {
        /// <summary>
        /// Every member here is nullable, so a key missing from the JSON leaves its property null.
        /// </summary>
        [JsonProperty("userId")]
        public int? UserId { get; set; }

        [JsonProperty("firmId")]
        public long? FirmId { get; set; }

        [JsonProperty("firmName")]
        public string FirmName { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("deletedOn")]
        public DateTime? DeletedOn { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("recordingRetentionSetting")]
        public DeletedUserRetentionPeriodView RecordingRetentionSetting { get; set; }
    }

}
