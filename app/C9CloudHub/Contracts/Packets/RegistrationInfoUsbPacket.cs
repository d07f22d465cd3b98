using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// A read of one register of the registration interface: the register address goes out with
    /// the read bit set, so the reply to register 0x01 carries 0x81. The bytes are laid out as in
    /// RegistrationUsbPacket, with an empty data field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RegistrationInfoUsbPacket
    {
        public byte Header;
        public byte Register;
        public byte[] Data;

        public RegistrationInfoUsbPacket(CloudHubSettings.DeviceComponent component, byte register)
        {
            Header = (byte)component;
            Register = (byte)(register | Constants.REGIF_RW_BIT_READ);
            Data = new byte[Constants.REGIF_MAX_SIZE_DATA_IN_PKT];
        }

        public RegistrationInfoUsbPacket(CloudHubSettings.DeviceComponent component, RegistrationInfoTypes register)
            : this(component, (byte)register)
        {
        }

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, Register }
                .Concat(UsbPacketBytes.Field(Data, Constants.REGIF_MAX_SIZE_DATA_IN_PKT));
        }
    }
}
