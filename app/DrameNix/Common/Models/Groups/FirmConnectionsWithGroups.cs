/*
 * Plain shape for a firm's connection, returned together with its group and far-end details.
 * InvitationExtensions.Map copies most of it into a Connection; ApprovalRequestResponse carries
 * only a status string.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Models.Groups
{
    /// <summary>
    /// Friend connections mapping is returned from get all connections to the firm.
    /// </summary>
    public class FirmConnectionsWithGroups
    {
        public int FirmId { get; set; }

        public string FirmName { get; set; }

        //conf/group
        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public int VcId { get; set; }

        public string C9RefNum { get; set; }

        public int VcInstId { get; set; }

        public string ButtonLabel { get; set; }

        public string CreatedByFirst { get; set; }

        public string CreatedByLast { get; set; }

        /// <summary>
        /// Kept as text; Map parses it with DateTime.Parse only when it is non-null.
        /// </summary>
        public string ProvisionDate { get; set; }

        //ConnectionDetails

        public int FeVcInstId { get; set; }

        public string FeButtonLabel { get; set; }

        public int FeFirmId { get; set; }

        public string FeFirmName { get; set; }

        public int FeGroupId { get; set; }

        public string FeGroupName { get; set; }

        public int Subscribers { get; set; }

        public bool Linkable { get; set; }

        public int Sfu { get; set; }

        public string ApprovalStatus { get; set; }

        public bool GlobalMuteExcluded { get; set; }
    }


    public class ApprovalRequestResponse
    {
        public string Status { get; set; }
    }

}
