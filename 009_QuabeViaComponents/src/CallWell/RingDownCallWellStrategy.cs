/*
 * Picks the call-well item for one audio device from its active ring-down connections. Exactly one
 * such connection gives a RingDownCallWellItem, and the current item is reused when it already
 * wraps that same connection. No connection gives null, and more than one throws
 * InvalidDataException rather than choosing between them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class RingDownCallWellStrategy
    {
        private readonly ILogService _logService;
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;

        public RingDownCallWellStrategy(ILogService logService, ICloudHubService cloudHubService, ITaskFactory taskFactory)
        {
            _logService = logService;
            _cloudHubService = cloudHubService;
            _taskFactory = taskFactory;
        }

        public ICallWellItem Generate(ICallWellItem currentCallWellItem, IList<IConnection> connections, AudioDeviceTarget device)
        {
            var ringDownConnections = connections.OfType<RingDownConnection>().Where(c => c.Device == device && c.IsActive).ToList();
            if (ringDownConnections.Count == 1)
            {
                RingDownConnection connection = ringDownConnections.First();
                // Reference equality on the connection keeps the existing item and its readiness
                // state instead of creating a fresh one.
                if (currentCallWellItem is RingDownCallWellItem currentWell && currentWell.Item == connection)
                {
                    return currentCallWellItem;
                }

                return new RingDownCallWellItem(_logService, connection, device, _cloudHubService, _taskFactory);
            }

            // this should never happen, but just in case we'll prevent any invalid data from getting into the "well
            if (ringDownConnections.Count > 1)
            {
                throw new InvalidDataException("More than one ring down call detected on same device");
            }

            return null;
        }
    }
}
