using System.Runtime.InteropServices;

namespace MineTra.Contracts.Gateway.Models
{
    /// <summary>
    /// A model for stun/turn server.
    /// </summary>
    public struct C9StunServer
    {
        /// <summary>
        /// The hostname.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string HostName;
        /// <summary>
        /// The user name used to authenticate with remote stun server.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string User;
        /// <summary>
        /// The password used to authenticate with remote stun server.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string Password;
        /// <summary>
        /// Geographic distribution of the stun server. Ex. nc
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string Region;
        /// <summary>
        /// If we are using port 3478 for Stun or 5349 for TURN/TLS
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool IsSecure;
    }
}
