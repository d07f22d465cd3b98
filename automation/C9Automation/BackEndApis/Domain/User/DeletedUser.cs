/*
 * Record of a removed user: former id, name, firm, creation, update and deletion times, and a
 * retention period view. Every field is nullable or a reference type, so a missing JSON key leaves
 * null.
 */
using C9Automation.BackEndApis.Domain.Drp;
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.User
{
    public class DeletedUser
    {
        [JsonProperty]
        public int? OriginalUserId { get; set; }

        [JsonProperty]
        public string Username { get; set; }

        [JsonProperty]
        public long? FirmId { get; set; }

        [JsonProperty]
        public string FirmName { get; set; }

        [JsonProperty]
        public DateTime? DeletedOn { get; set; }

        [JsonProperty]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty]
        public DateTime? LastUpdatedOn { get; set; }

        [JsonProperty]
        public RetentionPeriodView RetentionPeriodView { get; set; }
    }
}
