/*
 * Wraps a group Connection for invitation display, passing most values straight through and
 * deriving the call type from its C9RefNum on each read. ButtonLabel and IsExternalShoutRing are
 * captured once in the constructor and stay settable afterwards, while IsPeerToPeer, State,
 * IsActive and AllowFloat are plain settable state with no link to the connection.
 */
using System;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models.Groups;

namespace QuabeVia.Components.Community
{
    public class InvitationConnection : IInvitationConnection
    {
        public InvitationConnection(Connection connection, IntercomInvitationData intercomInvitationData = null)
        {
            // Connection must be assigned first, because ButtonLabel and CallType below read
            // through this property; a null connection throws on the next line.
            Connection    = connection;
            ButtonLabel   = Connection.ButtonLabel;

            // Reads CallType once, since each read re-derives it from C9RefNum.
            var callType = CallType;
            // A call counts as an external shout ring only for shout-down and ring-down call types
            // where the connection's firm differs from the far-end firm.
            IsExternalShoutRing = (callType == MineTra.Contracts.CallType.ShoutDown || callType == MineTra.Contracts.CallType.RingDown) &&
                                  connection.FirmId != connection.FeFirmId;

            IntercomInvitationData = intercomInvitationData;
        }

        public string C9RefNum         => this.Connection.C9RefNum;
        public int    FeFirmId         => this.Connection.FeFirmId;
        public DateTime CreatedOn      => this.Connection.ProvisionDate.ToLocalTime();
        public bool IsPeerToPeer       { get; set; }
        public ConnectionState State   { get; set; }
        public int Subscribers         => this.Connection.Subscribers;
        public string ButtonLabel      { get; set; }
        public MineTra.Contracts.CallType? CallType => DrameNix.Common.CallButtonTypes.GetCallType(this.Connection.C9RefNum);

        public string ConnectionType
        {
            get
            {
                var type = CallType;
                // Empty string when C9RefNum yields no call type.
                return type.HasValue ? DrameNix.Common.CallButtonTypes.ConnectionType(type.Value) : string.Empty;
            }
        }

        public Connection Connection { get; }

        public bool IsActive      { get; set; }
        public int InviteId       => Connection.InviteId;
        public bool AllowFloat    { get; set; }

        public IntercomInvitationData IntercomInvitationData { get; }

        public bool IsExternalShoutRing { get; set; }
    }
}
