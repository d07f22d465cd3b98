using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// A status query by command code, sent with the read bit set; the unit answers with the
    /// result in the data of its reply. The bytes are laid out as in RegistrationUsbPacket.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InfoUsbPacket
    {
        public byte Header;
        public byte Command;
        public byte[] Data;

        public InfoUsbPacket(CloudHubSettings.DeviceComponent component, CloudHubSettings.RegistrationCommandCodes command)
        {
            Header = (byte)component;
            Command = (byte)((byte)command | Constants.REGIF_RW_BIT_READ);
            Data = new byte[Constants.REGIF_MAX_SIZE_DATA_IN_PKT];
        }

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, Command }
                .Concat(UsbPacketBytes.Field(Data, Constants.REGIF_MAX_SIZE_DATA_IN_PKT));
        }
    }
}
