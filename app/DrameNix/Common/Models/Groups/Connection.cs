/*
 * Settable record of a group connection, with invite Id, labels, firm and group names and Ids for
 * both the local and Fe sides, subscriber count and flags. ProvisionDate is a DateTime here, and
 * FirmId is a long while FeFirmId is an int.
 */
using System;

namespace DrameNix.Common.Models.Groups
{
    public class Connection
    {
        public int InviteId { get; set; }
        public string ButtonLabel { get; set; }
        public string C9RefNum { get; set; }
        public string GroupName { get; set; }
        public string FirmName { get; set; }
        public string FeFirmName { get; set; }
        public string FeGroupName { get; set; }
        public int Subscribers { get; set; }
        public DateTime ProvisionDate { get; set; }
        public bool Linkable { get; set; }
        public string CreatedByFirst { get; set; }
        public string CreatedByLast { get; set; }
        public int GroupId { get; set; }
        public int FeGroupId { get; set; }
        public int VcInstId { get; set; }
        public int VcId { get; set; }
        public int Sfu { get; set; }
        public int FeFirmId { get; set; }
        public bool GlobalMuteExcluded { get; set; }
        public long FirmId { get; set; }
    }
}
