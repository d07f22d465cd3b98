/*
 * Declares call-well packet output per row. Its Sync returns sync result flags rather than the
 * bool used by the plain cache item.
 */
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Contracts.Elements
{
    public interface ICloudHubCallWellCacheItem
    {
        object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber);
        CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService);
    }
}
