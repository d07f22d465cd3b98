/*
 * Plain settable container for SIP call fields such as call identifiers, tags, numbers, line,
 * status and reason. It serves as the base for the notify and update call info types.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;

namespace C9CallTypes.Pbx.Services.ExtensionServices.Models
{

    /// <summary>
    /// Gets and sets a subset of the call info model.
    /// </summary>
    public class SipCallInfo : ISipCallInfo
    {
        public string CallId { get; set; }
        public string GlobalCallId { get; set; }
        public string CallInstanceId { get; set; }
        public string ToExtension { get; set; }
        public string FromNumber { get; set; }
        public string HuntPilotExtension { get; set; }
        /// <summary>
        /// Line, ConnectionId and Status default to zero and are not range-checked here.
        /// </summary>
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
