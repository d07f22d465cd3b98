/*
 * Builds a flat Connection model from three different source records, and turns approval-status
 * text into a dial-pad connection state. Each Map overload fills a new Connection from one source
 * type and copies the labels and ids that source carries. Every overload sets InviteId to -1. The
 * overloads differ mainly in how they read the provision date. The VirtualCircuit overload accepts
 * date text or a Unix timestamp, the FirmConnectionsWithGroups overload parses date text strictly,
 * and the NonMulticastTVAudioConnection overload relies on the source's own ToDateTime conversion.
 */
using System;

using Newtonsoft.Json.Linq;

using DrariRia.Dto;
using DrameNix.Common.Components.ActivityRecord;

namespace DrameNix.Common.Models.Groups
{
    public class Connection
    {
        /// <summary>
        /// Every Map overload below sets this to -1.
        /// </summary>
        public int InviteId { get; set; }

        public string ButtonLabel { get; set; }

        public string C9RefNum { get; set; }

        public string GroupName { get; set; }

        public string FirmName { get; set; }

        public string FeFirmName { get; set; }

        public string FeGroupName { get; set; }

        public int Subscribers { get; set; }

        public bool Linkable { get; set; }

        public DateTime ProvisionDate { get; set; }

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

    public static class InvitationExtensions
    {
        public static Connection Map(this VirtualCircuit obj)
        {
            var provisionDate = DateTime.Now;
            // TryParse reads CreatedOn using the current culture's date formats; the text is tried
            // as a whole number only when that fails.
            var parsed = DateTime.TryParse(obj.CreatedOn, out provisionDate);
            if (!parsed)
            {
                long unixTime;
                // A purely numeric CreatedOn, which date parsing rejects, is treated as a Unix
                // timestamp, and the converted value is used only when it is non-null.
                var unixParsed = long.TryParse(obj.CreatedOn, out unixTime);
                if (unixParsed)
                {
                    provisionDate = RefreshLoginService.ConvertFromUnixTimeStamp(unixTime) ?? provisionDate;
                }
            }

            // Whatever the source holds, name fields are set to empty strings rather than left
            // null, subscriber and far-end ids are set to zero, and Linkable is set to true.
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
                ProvisionDate = provisionDate,
                CreatedByFirst = string.Empty,
                CreatedByLast = string.Empty,

                GroupId = obj.GroupId,
                FeGroupId = 0,
                VcInstId = obj.VcInstId,
                VcId = obj.VcId,

                Sfu = 0

            };
        }

        public static Connection Map(this FirmConnectionsWithGroups obj)
        {
            var result = new Connection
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
                             GlobalMuteExcluded = obj.GlobalMuteExcluded
                         };

            // ProvisionDate stays default(DateTime) when the source date is null; non-null text
            // goes through DateTime.Parse, which throws FormatException for text it cannot read.
            if (obj.ProvisionDate != null)
            {
                result.ProvisionDate = DateTime.Parse(obj.ProvisionDate);
            }

            return result;
        }

        public static Connection Map(this NonMulticastTVAudioConnection obj)
        {
            // Fields not set here, such as GroupName, FeFirmName and the creator names, stay null,
            // unlike in the VirtualCircuit overload, which fills them with empty strings.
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
                Linkable = obj.ListenOnly
            };
        }

        /// <summary>
        /// Matches the four known status words ignoring case, so "approved" or "Approved" gives
        /// Approved, and "REJECTED" maps to Denied. A null or any other text returns null, because
        /// string.Equals with a null operand is false.
        /// </summary>
        public static DialPadState.ConnectionState? ToConnectionStateEnum(this string obj)
        {
            if (string.Equals(obj, "NOT_REQUESTED", StringComparison.InvariantCultureIgnoreCase))
            {
                return DialPadState.ConnectionState.NotRequested;
            }

            if (string.Equals(obj, "PENDING", StringComparison.InvariantCultureIgnoreCase))
            {
                return DialPadState.ConnectionState.Pending;
            }

            if (string.Equals(obj, "APPROVED", StringComparison.InvariantCultureIgnoreCase))
            {
                return DialPadState.ConnectionState.Approved;
            }

            if (string.Equals(obj, "REJECTED", StringComparison.InvariantCultureIgnoreCase))
            {
                return DialPadState.ConnectionState.Denied;
            }

            return null;
        }
    }
}
