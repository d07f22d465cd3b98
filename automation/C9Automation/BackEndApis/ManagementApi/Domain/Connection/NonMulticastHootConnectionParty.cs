/*
 * The single party of a hoot connection: identity and label fields, an SFU mode, per-region user
 * counts, user, invited and talker lists, and dial-in meeting details. ConnectionConverter fills
 * it with serializer.Populate, so each key matching one of these attributes is set and the rest
 * stay null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class NonMulticastHootConnectionParty
    {
        [JsonProperty("connectionInstanceId")]
        public int? ConnectionInstanceId { get; set; }

        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }

        [JsonProperty("recordConnection")]
        public string RecordConnection { get; set; }

        /// <summary>
        /// Free text; no values are checked here.
        /// </summary>
        [JsonProperty("sfuMode")]
        public string SfuMode
        {
            get; set;
        }

        /// <summary>
        /// The region counts are nullable and stay null when a region key is absent.
        /// </summary>
        [JsonProperty("usEastUsers")]
        public int? UsEastUsers
        {
            get; set;
        }

        [JsonProperty("euUsers")]
        public int? EuUsers
        {
            get; set;
        }

        [JsonProperty("apacSingaporeUsers")]
        public int? ApacSingaporeUsers
        {
            get; set;
        }

        [JsonProperty("apacSydneyUsers")]
        public int? ApacSydneyUsers
        {
            get; set;
        }

        [JsonProperty("firmId")]
        public int? FirmId { get; set; }

        [JsonProperty("firmName")]
        public string FirmName { get; set; }

        [JsonProperty("invitedUserIds")]
        public List<int> InvitedUserIds { get; set; }

        [JsonProperty("userIds")]
        public List<int> UserIds { get; set; }

        [JsonProperty("talkerUserIds")]
        public List<int> TalkerUserIds
        {
            get; set;
        }

        /// <summary>
        /// Stays null when the key is missing, which is distinct from false.
        /// </summary>
        [JsonProperty("dialIn")]
        public bool? DialIn
        {
            get; set;
        }

        /// <summary>
        /// Meeting id and passcode are nullable ints; a non-numeric JSON value for either fails the
        /// read.
        /// </summary>
        [JsonProperty("meetingId")]
        public int? MeetingId
        {
            get; set;
        }

        [JsonProperty("passcode")]
        public int? Passcode
        {
            get; set;
        }
    }
}
