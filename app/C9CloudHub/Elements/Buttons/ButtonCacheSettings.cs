// Stands in for the button settings that the intercom, SIP intercom speed-dial and TV-audio button
// caches name: only the members they read, with the values the other button caches of this part
// write as numbers (header 1, top bit 0x80, volume below 1 is off, one left and two right icons).
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;

namespace C9CloudHub.Elements.Buttons
{
    public static class AudioDeviceVolume
    {
        public const int _0Val = 1;
    }

    public static class NetworkSettings
    {
        public enum PacketType : byte { Tcp = UsbPacketBytes.CommitBit }
    }

    public enum UsbRequestHeaders : byte
    {
        UpdateButtonState = CloudHubSettings.DeviceComponent.COMPONENT_BUTTON
    }

    public static class SipIntercomCloudHubSpeedDialUiSettings
    {
        public const int InfoLeftIconCount = CloudHubSettings.InfoLeftIconLength;
        public const int InfoRightIconSlotCount = CloudHubSettings.InfoRightIconLength;
    }
}
