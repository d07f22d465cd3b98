/*
 * Builds a write to the registration interface. A component code and a command code are each cast
 * to one byte, and a data area follows that the constructor sizes to REGIF_MAX_SIZE_DATA_IN_PKT.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// A write to the registration interface. ToBytes gives RegistrationBytesSize (62) bytes:
    /// header, command, data 60.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RegistrationUsbPacket
    {
        public byte Header;
        public byte Command;
        public byte[] Data;

        /// <summary>
        /// A default or parameterless value skips this constructor, which leaves Header and Command
        /// at zero and Data null. An enum value above 255 keeps only its low byte when cast.
        /// </summary>
        public RegistrationUsbPacket(CloudHubSettings.DeviceComponent component, CloudHubSettings.RegistrationCommandCodes command)
        {
            Header = (byte)component;
            Command = (byte)command;
            Data = new byte[Constants.REGIF_MAX_SIZE_DATA_IN_PKT];
        }

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, Command }
                .Concat(UsbPacketBytes.Field(Data, Constants.REGIF_MAX_SIZE_DATA_IN_PKT));
        }
    }
}
