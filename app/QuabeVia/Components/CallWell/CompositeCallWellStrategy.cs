/*
 * Builds the composite call well item for one audio device from that device's active shout-down,
 * group broadcast, non-multicast hoot and box-on cloud dial tone connections. Generate keeps the
 * caller's current composite item when it already holds exactly those connections. Otherwise it
 * creates a new one, passing in the log, dispatcher, cloud hub and task factory services held
 * here.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Contracts;
using DrameNix.Common.Concurrency;
using C9Logging.Contracts;
using C9CloudHub.Contracts.Services;

namespace QuabeVia.Components.CallWell
{
    public class CompositeCallWellStrategy
    {
        private readonly ILogService _logService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;
        
        public CompositeCallWellStrategy(ILogService logService, IDispatcherProvider dispatcherProvider ,ICloudHubService cloudHubService, ITaskFactory taskFactory)
        {
            _logService = logService;
            _dispatcherProvider = dispatcherProvider;
            _cloudHubService = cloudHubService;
            _taskFactory = taskFactory;
        }

        public ICallWellItem Generate(ICallWellItem currentCallWellItem, IList<IConnection> connections, AudioDeviceTarget device)
        {
            // Only active shout-down, group, hoot and CDT box-on connections on the given device
            // count toward the composite (the kinds its item and template selector show).
            var activeConnections = connections
                .Where(x => x.Device == device
                            && (
                                x.ConnectionType == CallType.ShoutDown
                                || x.ConnectionType == CallType.GroupBroadcast
                                || x.ConnectionType == CallType.NonMulticastHoot
                                || x.ConnectionType == CallType.BoxOnCloudDialTone
                              )
                              && x.IsActive)
                .ToList();

            if (activeConnections.Any())
            {
                // A current item of any other type, or null, fails this cast and always leads to a
                // new composite item.
                var currentCallWellCompositeItem = currentCallWellItem as CompositeCallWellItem;

                // No match with the currently configured call item. Create a new one
                if (currentCallWellCompositeItem != null && currentCallWellCompositeItem.Items.All(activeConnections.Contains) && currentCallWellCompositeItem.Items.Count == activeConnections.Count)
                {
                    // Reuse needs every current item to be in the new list, compared with
                    // List.Contains and so by Equals, and the counts must match. A current A, B
                    // with active A, B is kept, while active A, B, C or just A makes a new item.
                    return currentCallWellItem;
                }

                return new CompositeCallWellItem(_logService, activeConnections, device, _dispatcherProvider, _cloudHubService, _taskFactory);
            }
            
            // No qualifying connection on the device gives null rather than an empty composite
            // item.
            return null;
        }
    }
}
