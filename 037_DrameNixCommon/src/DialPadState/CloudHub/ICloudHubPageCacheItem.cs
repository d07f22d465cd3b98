/*
 * Page-level cache item whose render returns a typed PageUsbPacket rather than an object.
 */
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubPageCacheItem : ICloudHubCacheItem
    {
        PageUsbPacket ToCloudHubPacket(ICloudHubService cloudHubService);
    }
}
