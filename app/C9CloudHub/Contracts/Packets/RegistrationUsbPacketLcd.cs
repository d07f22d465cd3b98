using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// A write to the registration interface of a display unit, with an LCD command code. The
    /// bytes are laid out as in RegistrationUsbPacket.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RegistrationUsbPacketLcd
    {
        public byte Header;
        public byte Command;
        public byte[] Data;

        public RegistrationUsbPacketLcd(CloudHubSettings.DeviceComponent component, CloudHubSettings.RegistrationCommandCodesLcd command)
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
