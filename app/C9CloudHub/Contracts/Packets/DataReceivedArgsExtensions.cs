using C9UsbLibrary.Events;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// Reads a report from the unit: the component is the low nibble of the header byte (the
    /// second byte, after the report byte). A report too short to carry a payload has no keys
    /// packet.
    /// </summary>
    public static class DataReceivedArgsExtensions
    {
        public static DataReceivedUsbPacket ToPacket(this DataReceivedArgs args)
        {
            var data = args.Data;
            var packet = new DataReceivedUsbPacket { Data = data };
            if (data == null || data.Length < 2)
            {
                return packet;
            }

            packet.Component = (CloudHubSettings.DeviceComponent)(data[1] & Constants.COMPONENT_MASK);
            if (data.Length > 2)
            {
                packet.Packet = new DataReceivedKeysPacket(data);
            }

            return packet;
        }
    }
}
