/*
 * Common SIP call fields shared by the barge, notify and update info types: call and instance ids,
 * dialog tags, caller and callee numbers, hunt pilot, line, connection id, numeric status, reason
 * and orientation.
 */
namespace DrameNix.Common.Pbx.Models
{
    public class SipCallInfo
    {
        public string CallId { get; set; }

        public string GlobalCallId { get; set; }

        public string CallInstanceId { get; set; }

        public string ToExtension { get; set; }

        public string FromNumber { get; set; }

        public string HuntPilotExtension { get; set; }

        public int Line { get; set; }

        public string Cli { get; set; }

        public string InviteNumber { get; set; }

        public string LocalTag { get; set; }

        public string RemoteTag { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public int ConnectionId { get; set; }

        public int Status { get; set; }

        public string Reason { get; set; }

        public string Orientation { get; set; }
    }
}
