/*
 * Data contract for a user status record that maps socket id, timestamp, status and version to
 * camelCase keys for DataContract serialization.
 */
using System.Runtime.Serialization;

namespace QuabeVia.Components.DynamicIntercom
{
    [DataContract]
    public class UserStatusData
    {
        [DataMember(Name = "socketId")]
        public string SocketId { get; set; }

        [DataMember(Name = "timestamp")]
        public long Timestamp { get; set; }

        [DataMember(Name = "userStatus")]
        public string UserStatus { get; set; }

        [DataMember(Name = "userVersion")]
        public string UserVersion { get; set; }
    }
}
