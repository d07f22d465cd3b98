/*
 * Call-well cache contract. Sync returns CloudHubCallWellSyncResult flags, so several refresh
 * kinds can combine.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubCallWellCacheItem
    {
        object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber);
        CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService);
    }
}
