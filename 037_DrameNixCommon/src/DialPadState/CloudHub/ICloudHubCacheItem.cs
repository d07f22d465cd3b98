/*
 * Single-method base contract: sync against the hub service, returning a bool.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubCacheItem
    {
        bool Sync(ICloudHubService cloudHubService);
    }
}
