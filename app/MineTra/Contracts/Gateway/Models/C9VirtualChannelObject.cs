/*
 * Holds channel settings laid out for native marshalling, with strings passed as ANSI pointers and
 * bools as one byte.
 */
using System.Runtime.InteropServices;

namespace MineTra.Contracts.Gateway.Models
{
    public struct C9VirtualChannelObject
    {
        /// <summary>
        /// Udp, BroadCast
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr )]
        public string vcname;
        [MarshalAs(UnmanagedType.LPStr)]
        public string groupId;
        /// <summary>
        /// A float, unlike the int volumes the gateway interfaces take.
        /// </summary>
        public float volume;
        [MarshalAs(UnmanagedType.I1)]
        public bool enableAudioHistory;
        [MarshalAs(UnmanagedType.LPStr)]
        public string dialNum;
    }
}
