// Stands in for the peer statistics and the user QoS status, which no part holds; written from the
// gateway service (015), which fills one entry per failed peer of a QoS service report and sends
// the list as JSON with the PeerConnectionFailure status. The status number is this build's own.
using System;

namespace DrameNix.Common.Components.Gateway
{
    public class PeerStats
    {
        public int ice_conn_state;
        public bool iceConnStateFailed;
        public string vcname;
        public string my_peer_id;
        public string rmt_peer_id;
        public bool txPacketsFailed;
        public bool rxPacketsFailed;
        public bool timeToLog;
        public DateTime logTime;
        public DateTime updateTime;
    }

    public enum UserQosStatus
    {
        PeerConnectionFailure = 1
    }
}
