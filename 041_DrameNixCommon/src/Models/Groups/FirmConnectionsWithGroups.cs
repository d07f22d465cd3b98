/*
 * Settable record of a firm's connection within groups, with button, reference, creator,
 * subscriber, approval and mute-exclusion fields. Each Fe-prefixed field pairs with an unprefixed
 * one of the same name (button label, VcInstId, firm Id and name, group Id and name).
 */
namespace DrameNix.Common.Models.Groups
{
    public class FirmConnectionsWithGroups
    {
        public int FirmId { get; set; }
        public string FirmName { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public int VcId { get; set; }
        public string C9RefNum { get; set; }
        public int VcInstId { get; set; }
        public string ButtonLabel { get; set; }
        public string CreatedByFirst { get; set; }
        public string CreatedByLast { get; set; }
        /// <summary>
        /// Kept as an unparsed string, unlike Connection.ProvisionDate, which is a DateTime.
        /// </summary>
        public string ProvisionDate { get; set; }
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
}
