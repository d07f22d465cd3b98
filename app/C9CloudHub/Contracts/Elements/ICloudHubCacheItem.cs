/*
 * Declares the base sync contract, which returns a bool.
 */
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Contracts.Elements
{
    public interface ICloudHubCacheItem
    {
        bool Sync(ICloudHubService cloudHubService);
    }
}
