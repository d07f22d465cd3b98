/*
 * Holds a TURN probing result: the servers chosen and the round-trip time measured for each
 * server.
 */
using System.Runtime.Serialization;

namespace MineTra.Contracts.Gateway.Models
{
    [DataContract]
    public class TurnProbingResult
    {
        /// <summary>
        /// The data member names give the snake_case keys that the contract serializer expects.
        /// </summary>
        [DataMember(Name = "selected_servers")]
        public string[] SelectedServers { get; set; }

        [DataMember(Name = "server_rtt")]
        public ServerRtt[] ServerRtt { get; set; }
    }
}
