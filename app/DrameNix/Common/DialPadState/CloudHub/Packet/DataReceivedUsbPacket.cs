/*
 * Bundles received bytes with the device component they came from and a keys packet.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;

namespace DrameNix.Common.DialPadState.CloudHub.Packet {
    public struct DataReceivedUsbPacket {
        public CloudHubSettings.DeviceComponent Component;
        public byte[] Data;
        public DataReceivedKeysPacket Packet;
    }
}
