using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// Selects the register page of the registration interface before a registration packet:
    /// a write to the page register (0x7F) with 1 for the command page or 0 for the info page.
    /// The bytes are laid out as in RegistrationUsbPacket.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RegistrationPageUsbPacket
    {
        public byte Header;
        public byte Register;
        public byte[] Data;

        public RegistrationPageUsbPacket(bool commandPage)
        {
            Header = (byte)CloudHubSettings.DeviceComponent.COMPONENT_COMMAND_INTERFACE;
            Register = Constants.REGIF_REG_PAGE_ADDRESS & Constants.REGIF_RW_BIT_WRITE;
            Data = new byte[Constants.REGIF_MAX_SIZE_DATA_IN_PKT];
            Data[0] = (byte)(commandPage ? 1 : 0);
        }

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, Register }
                .Concat(UsbPacketBytes.Field(Data, Constants.REGIF_MAX_SIZE_DATA_IN_PKT));
        }
    }
}
