/*
 * Describes one listen-only multicast channel that the gateway connects, disconnects and reads the
 * volume of.
 */
using MineTra.Contracts;

namespace DrameNix.Common.Models
{
    /// <summary>
    /// Definition for multicast channel.
    /// </summary>
    public interface IMediaMulticastClient
    {
        string VcName { get; }
        string Ip { get; }
        int Port { get; }
        /// <summary>
        /// Volume is the only member with a setter.
        /// </summary>
        int Volume { get; set; }
        string Codec { get; }
        AudioDeviceTarget AudioDeviceTarget { get; }
    }
}
