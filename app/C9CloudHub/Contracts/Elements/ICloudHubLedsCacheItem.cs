/*
 * Declares the cached state of eight lights as a syncable item. It has slots for the handsets, the
 * mic, hold, release and three groups. The cache produces one LED packet for all of them, and can
 * refresh, refresh only when synced, turn off, or turn off through a given controller.
 */
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;

namespace C9CloudHub.Contracts.Elements
{
    public interface ICloudHubLedsCacheItem:
        ICloudHubCacheItem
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
