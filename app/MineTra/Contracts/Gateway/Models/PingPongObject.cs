/*
 * Carries a ping, or a disconnect and its acknowledgement, between two peers on a named channel.
 */
namespace MineTra.Contracts.Gateway.Models
{
    public class PingPongObject
    {
        public string DisconnectAck { get; set; }
        public string Disconnect { get; set; }
        public bool Isrmtdesktop { get; set; }
        public string Mypeerid { get; set; }
        public string Ping { get; set; }
        public string Rmtpeerid { get; set; }
        public string Vcname { get; set; }
    }
}
