namespace DrameNix.Common.Components.Gateway
{
    /// <summary>
    /// STUN server entry. Ports and UDP range arrive as strings, so callers must parse them before
    /// using them as numbers.
    /// </summary>
    public class StunServer
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Hostname
        /// </summary>
        public string Hostname { get; set; }

        /// <summary>
        /// Username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Stun Port
        /// </summary>
        public string StunPort { get; set; }

        /// <summary>
        /// Upd Start
        /// </summary>
        public string UdpStart { get; set; }

        /// <summary>
        /// Upd End
        /// </summary>
        public string UdpEnd { get; set; }

        /// <summary>
        /// Region
        /// </summary>
        public int Region { get; set; }

        /// <summary>
        /// Last Updated
        /// </summary>
        public string LastUpdated { get; set; }
    }
}
