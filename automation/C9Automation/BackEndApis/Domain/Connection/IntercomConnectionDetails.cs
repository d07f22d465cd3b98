/*
 * Describes an intercom connection with its creator, feature flags, invited users, groups and
 * subscribers, and inherits recordingOptionId from ConnectionLevelRecording. The nested lists hold
 * IntercomConnectionUserInfo, IntercomConnectionGroupInfo and ButtonSubscriberInfo items, so a
 * single deserialize call fills the whole tree.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class IntercomConnectionDetails : ConnectionLevelRecording
    {
        [JsonProperty("firmId")]
        public long? FirmId { get; set; }

        [JsonProperty("firmName")]
        public string FirmName { get; set; }

        /// <summary>
        /// Unlike most fields, this one is not nullable. A missing key leaves 0, and an explicit
        /// JSON null makes Json.NET throw instead of storing null. VcInstId below behaves the same
        /// way.
        /// </summary>
        [JsonProperty("vcId")]
        public int VcId { get; set; }

        [JsonProperty("c9RefNum")]
        public string C9RefNum { get; set; }

        [JsonProperty("vcInstId")]
        public int VcInstId { get; set; }

        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }

        [JsonProperty("createdByFirst")]
        public string CreatedByFirst { get; set; }

        [JsonProperty("createdByLast")]
        public string CreatedByLast { get; set; }

        [JsonProperty("provisionDate")]
        public DateTime? ProvisionDate { get; set; }

        [JsonProperty("allowFloatButton")]
        public bool? AllowFloatButton { get; set; }

        [JsonProperty("linkable")]
        public bool? Linkable { get; set; }

        [JsonProperty("peerToPeer")]
        public bool? PeerToPeer { get; set; }

        [JsonProperty("sip")]
        public bool? Sip { get; set; }

        [JsonProperty("intercomMuteExcluded")]
        public bool? IntercomMuteExcluded { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// A list stays null when its key is absent, so check it before iterating; an empty JSON
        /// array gives an empty list.
        /// </summary>
        [JsonProperty("invitedUsers")]
        public List<IntercomConnectionUserInfo> InvitedUsers { get; set; }

        [JsonProperty("intercomConnectionGroups")]
        public List<IntercomConnectionGroupInfo> IntercomConnectionGroups { get; set; }

        [JsonProperty("subscriberDetails")]
        public List<ButtonSubscriberInfo> SubscriberDetails { get; set; }

        [JsonProperty("creatorUserId")]
        public int? CreatorUserId { get; set; }

        /// <summary>
        /// Holds bare user ids, not user objects as InvitedUsers does.
        /// </summary>
        [JsonProperty("allUserOnIntercom")]
        public List<int> AllUserOnIntercom { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }

        [JsonProperty("approvalStatus")]
        public string ApprovalStatus { get; set; }

        [JsonProperty("invitationStatus")]
        public string InvitationStatus { get; set; }
    }

}
