/*
 * Declares a syncable page item that produces a page packet.
 */
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Contracts.Elements
{
    public interface ICloudHubPageCacheItem: ICloudHubCacheItem
    {
        PageUsbPacket ToCloudHubPacket(ICloudHubService cloudHubService);
    }
}
