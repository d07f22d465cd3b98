/*
 * Owns one action queue made by the factory. The queue is started on construction unless the
 * factory already returned it started.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState.CloudHub;

    public class CloudHubQueueService : ICloudHubQueueService
    {
        public CloudHubQueueService(IConcurrentActionQueueFactory factory)
        {
            Queue = factory.Create();

            if (!Queue.IsStarted)
            {
                Queue.Start();
            }
        }

        public IConcurrentActionQueue Queue { get; }
    }
}
