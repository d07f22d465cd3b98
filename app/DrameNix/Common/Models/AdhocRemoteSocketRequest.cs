/*
 * Request payload that sends a socket id, a user version and the dynamic intercom state, with the
 * status wrapped as a numeric code.
 */
namespace DrameNix.Common.Models
{
    public class AdhocRemoteSocketRequest
    {
        public string SocketId { get; set; }

        public AdhocIntercomUserStatusMap DynamicIntercomStatus { get; set; }

        public bool DynamicIntercomEnabled { get; set; }

        public string UserVersion { get; set; }
    }

    public class AdhocIntercomUserStatusMap
    {
        public int Code { get; set; }
    }
}
