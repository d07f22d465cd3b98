/*
 * Holds one action queue created by the injected factory and exposes it read-only.
 */
using System.Collections.Generic;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Concurrency;

namespace C9CloudHub.Services
{
	public class CloudHubQueueService : ICloudHubQueueService
	{
		public CloudHubQueueService(IConcurrentActionQueueFactory factory)
		{
			Queue = factory.Create();
			// Start is skipped when the factory hands back a queue that is already running.
			if (!Queue.IsStarted)
			{
				Queue.Start();
			}
		}

		public IConcurrentActionQueue Queue { get; }
	}
}
