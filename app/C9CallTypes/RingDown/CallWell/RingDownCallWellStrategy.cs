/*
 * Chooses the call-well item for one audio device. It filters the connections to active ring-down
 * connections on that device. With exactly one, it reuses the current item if that item already
 * wraps the connection, or else builds a new one. More than one throws; none yields null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;


namespace C9CallTypes.RingDown.CallWell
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

        public ICallWellItem Generate(ICallWellItem currentCallWellItem, IList<IConnection> connections, MineTra.Contracts.AudioDeviceTarget device)
        {
            var rdDevice = device;
            // A JustHold connection is not IsActive, so held ring-downs never produce a call-well
            // item.
            var rdConns = connections.OfType<Connection.RingDownConnection>().Where(c => c.Device == rdDevice && c.IsActive).ToList();

            if (rdConns.Count == 1)
            {
                var rdConn = rdConns.First();
                // Returning the same instance keeps its accumulated state, such as IsReady, rather
                // than re-reading it from a new item.
                if (currentCallWellItem is RingDownCallWellItem item && item.Item == rdConn)
                    return currentCallWellItem;
                return new RingDownCallWellItem(_logService, rdConn, rdDevice, _cloudHubService, _taskFactory);
            }
            else if (rdConns.Count > 1)
                throw new InvalidDataException("More than one ring down call detected on same device");

            return null;
        }
    }
}
