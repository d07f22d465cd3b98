/*
 * Converts three kinds of connection source data into Connection objects and maps connection-state
 * text to the ConnectionState enum. Each Map sets InviteId to -1 and copies the button label,
 * reference number, virtual-circuit ids and firm id. The VirtualCircuit mapping fills fields its
 * source lacks with empty strings or zero, and the group mapping copies nearly everything; the
 * audio mapping leaves such fields unset. The mappings differ most in how ProvisionDate is
 * obtained.
 */
namespace DrameNix.Common.Community
{
    using System;
    using Components.ActivityRecord;
    using DialPadState;
    using Models.Groups;

    public static class InvitationExtensions
    {
        public static Connection Map(this VirtualCircuit obj)
        {
            // CreatedOn is tried first as date text and then as a whole-number Unix timestamp. If
            // neither parses, or the converter returns null, created stays default(DateTime),
            // since TryParse leaves its out value at default on failure.
            if (!DateTime.TryParse(obj.CreatedOn, out var created) && long.TryParse(obj.CreatedOn, out var unixTimeStamp))
            {
                created = RefreshLoginService.ConvertFromUnixTimeStamp(unixTimeStamp) ?? default(DateTime);
            }

            return new Connection
            {
                InviteId = -1,
                ButtonLabel = obj.ButtonLabel,
                C9RefNum = obj.C9RefNum,
                GroupName = string.Empty,
                FirmName = string.Empty,
                FeFirmName = string.Empty,
                FeGroupName = string.Empty,
                Subscribers = 0,
                Linkable = true,
                ProvisionDate = created,
                CreatedByFirst = string.Empty,
                CreatedByLast = string.Empty,
                GroupId = obj.GroupId,
                FeGroupId = 0,
                VcInstId = obj.VcInstId,
                VcId = obj.VcId,
                Sfu = 0,
                FirmId = obj.FirmId
            };
        }

        public static Connection Map(this FirmConnectionsWithGroups obj)
        {
            var conn = new Connection
            {
                InviteId = -1,
                ButtonLabel = obj.ButtonLabel,
                C9RefNum = obj.C9RefNum,
                GroupName = obj.GroupName,
                FirmName = obj.FirmName,
                FeFirmName = obj.FeFirmName,
                FeGroupName = obj.FeGroupName,
                Subscribers = obj.Subscribers,
                Linkable = obj.Linkable,
                CreatedByFirst = obj.CreatedByFirst,
                CreatedByLast = obj.CreatedByLast,
                GroupId = obj.GroupId,
                FeGroupId = obj.FeGroupId,
                VcInstId = obj.VcInstId,
                VcId = obj.VcId,
                Sfu = obj.Sfu,
                FeFirmId = obj.FeFirmId,
                GlobalMuteExcluded = obj.GlobalMuteExcluded,
                FirmId = obj.FirmId
            };
            // A null ProvisionDate leaves the Connection's own value, while non-null text that
            // DateTime.Parse cannot read throws FormatException.
            if (obj.ProvisionDate != null)
            {
                conn.ProvisionDate = System.DateTime.Parse(obj.ProvisionDate);
            }

            return conn;
        }

        public static Connection Map(this DrariRia.Dto.NonMulticastTVAudioConnection obj)
        {
            // Only the fields this audio source carries are set; group names, group ids and
            // creators keep the Connection's defaults, and Linkable is taken from ListenOnly.
            return new Connection
            {
                InviteId = -1,
                ButtonLabel = obj.ButtonLabel,
                C9RefNum = obj.C9RefNum,
                FirmName = obj.FirmName,
                Subscribers = obj.Subscribers,
                ProvisionDate = obj.ProvisionDate.ToDateTime(),
                VcInstId = obj.VcInstId,
                VcId = obj.VcId,
                Sfu = Convert.ToInt32(obj.Sfu),
                Linkable = obj.ListenOnly,
                FirmId = obj.FirmId
            };
        }

        /// <summary>
        /// Matches case-insensitively with the invariant culture, so "pending" gives Pending and
        /// "REJECTED" maps to Denied; null or any other text gives null.
        /// </summary>
        public static ConnectionState? ToConnectionStateEnum(this string obj)
        {
            if (string.Equals(obj, "NOT_REQUESTED", StringComparison.InvariantCultureIgnoreCase))
            {
                return Common.DialPadState.ConnectionState.NotRequested;
            }

            if (string.Equals(obj, "PENDING", StringComparison.InvariantCultureIgnoreCase))
            {
                return Common.DialPadState.ConnectionState.Pending;
            }

            return string.Equals(obj, "APPROVED", StringComparison.InvariantCultureIgnoreCase) 
                ? Common.DialPadState.ConnectionState.Approved 
                : string.Equals(obj, "REJECTED", StringComparison.InvariantCultureIgnoreCase) 
                    ? Common.DialPadState.ConnectionState.Denied 
                    : null;
        }
    }
}
