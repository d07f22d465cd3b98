/*
 * Holds eight LED states (handsets, mic, hold, release and three groups) and renders them as one
 * LED packet. It can refresh, refresh only if synced, or turn off, optionally for one controller.
 */
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubLedsCacheItem : ICloudHubCacheItem
    {
        ICloudHubLed LeftHandSet { get; set; }
        ICloudHubLed Mic { get; set; }
        ICloudHubLed RightHandSet { get; set; }
        ICloudHubLed Hold { get; set; }
        ICloudHubLed Release { get; set; }
        ICloudHubLed GroupOne { get; set; }
        ICloudHubLed GroupTwo { get; set; }
        ICloudHubLed GroupThree { get; set; }
        LedUsbPacket ToCloudHubPacket();
        void Refresh();
        void RefreshIfSynced();
        void TurnOff();
        void TurnOffFromTargetDevice(ICloudHubDeviceController device);
    }
}
