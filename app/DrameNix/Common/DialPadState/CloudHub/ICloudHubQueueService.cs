/*
 * Provides an IConcurrentActionQueue through a read-only property.
 */
using DrameNix.Common.Concurrency;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubQueueService
    {
        IConcurrentActionQueue Queue { get; }
    }
}
