/*
 * Exposes a concurrent action queue through one read-only property.
 */
using DrameNix.Common.Concurrency;

namespace C9CloudHub.Contracts.Services
{
    public interface ICloudHubQueueService
    {
        IConcurrentActionQueue Queue { get; }
    }
}
