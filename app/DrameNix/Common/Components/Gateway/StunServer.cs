/*
 * Describes one server entry whose host, credentials, port, UDP range and last update are all
 * strings, plus an integer region. UserInfo.StunServerInfo lists the hostnames.
 */
namespace DrameNix.Common.Components.Gateway
{
    public class StunServer
    {
        public string Id { get; set; }
        public string Hostname { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string StunPort { get; set; }
        public string UdpStart { get; set; }
        public string UdpEnd { get; set; }
        public int Region { get; set; }
        public string LastUpdated { get; set; }
    }
}
