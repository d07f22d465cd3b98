// Stands in for ServerRtt, which no part holds: one TURN server's round trip in the media engine's
// probing result (TurnProbingResult), as GatewayService logs it.
namespace MineTra.Contracts.Gateway.Models
{
    public class ServerRtt
    {
        public string Host { get; set; }
        public int Rtt { get; set; }
    }
}
