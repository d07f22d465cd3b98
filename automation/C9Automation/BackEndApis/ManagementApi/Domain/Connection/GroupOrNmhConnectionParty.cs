/*
 * Combined shape of a party that may belong to either a group connection or a hoot connection. The
 * fields up to deniedUserIds match GroupConnectionParty, and the properties from sfuMode on match
 * NonMulticastHootConnectionParty. ConnectionConverter does not create this class; it fills one of
 * those two party types instead. Every member is nullable or a reference, so a key missing from
 * the JSON simply stays null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class GroupOrNmhConnectionParty
    {
        [JsonProperty("connectionInstanceId")]
        public int? ConnectionInstanceId;

        [JsonProperty("buttonLabel")]
        public String ButtonLabel;

        [JsonProperty("recordConnection")]
        public String RecordConnection;

        [JsonProperty("firmId")]
        public int? FirmId;

        [JsonProperty("firmName")]
        public String FirmName;

        [JsonProperty("groupId")]
        public int? GroupId;

        [JsonProperty("groupName")]
        public String GroupName;

        [JsonProperty("invitedUserIds")]
        public List<int> InvitedUserIds;

        [JsonProperty("userIds")]
        public List<int> UserIds;

        [JsonProperty("approvedUserIds")]
        public List<int> ApprovedUserIds;

        [JsonProperty("deniedUserIds")]
        public List<int> DeniedUserIds;

        /// <summary>
        /// The members above are public fields and those from here on are auto-properties;
        /// Newtonsoft binds both kinds through their attributes.
        /// </summary>
        [JsonProperty("sfuMode")]
        public String SfuMode
        {
            get; set;
        }

        /// <summary>
        /// The four region counts are nullable ints, so a region missing from the JSON stays null
        /// rather than 0.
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

        [JsonProperty("talkerUserIds")]
        public List<int> TalkerUserIds
        {
            get; set;
        }

        [JsonProperty("dialIn")]
        public bool? DialIn
        {
            get; set;
        }

        [JsonProperty("meetingId")]
        public int? MeetingId
        {
            get; set;
        }

        /// <summary>
        /// Held as a nullable int. Newtonsoft converts a numeric string, but a non-numeric value
        /// fails the read.
        /// </summary>
        [JsonProperty("passcode")]
        public int? Passcode
        {
            get; set;
        }
    }
}
