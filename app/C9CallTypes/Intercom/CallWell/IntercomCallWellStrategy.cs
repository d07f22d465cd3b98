/*
 * Chooses which intercom call-well item to show for one audio device, based on the current
 * connections. It returns the existing item when it already wraps the same connection, so the UI
 * keeps its instance. It builds a request item for SIP intercom calls and a plain intercom item
 * otherwise. It returns null when the device has no outgoing or auto-answer intercom connection.
 */
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Services;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using MineTra.Contracts;

namespace C9CallTypes.Intercom.CallWell
{
    public class IntercomCallWellStrategy
    {
        private readonly ILogService _logService;
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;
        private readonly ISoftLoginService _softLoginService;
        private readonly IDynamicIntercomService _dynamicIntercomService;

        public IntercomCallWellStrategy(ILogService logService,
            ICloudHubService cloudHubService,
            ITaskFactory taskFactory,
            IDynamicIntercomService dynamicIntercomService,
            ISoftLoginService softLoginService)

        {
            _logService = logService;
            _cloudHubService = cloudHubService;
            _taskFactory = taskFactory;
            _softLoginService = softLoginService;
            _dynamicIntercomService = dynamicIntercomService;
        }

        public ICallWellItem Generate(ICallWellItem currentCallWellItem, IList<IConnection> connections, AudioDeviceTarget device)
        {
            // Only outgoing and auto-answer intercom connections on the given device count; other
            // modes never produce an item here.
            var intercomConnections = connections.OfType<IntercomConnection>().Where(c => c.Device == device && (c.InvokeMode == IntercomMode.Outgoing || c.InvokeMode == IntercomMode.AutoAnswer)).ToList();
            
            if (intercomConnections.Count == 1)
            {
                var connection = intercomConnections.First();
                var existing = currentCallWellItem as IntercomCallWellItem;
                // Reference equality means the same connection object; an equal-looking new
                // connection still gets a fresh item.
                if (existing != null && ReferenceEquals(existing.Item, connection))
                {
                    return currentCallWellItem;
                }

                var existingRequest = currentCallWellItem as IntercomRequestCallWellItem;
                // Request items keep the underlying SIP call info, not the connection, so reuse is
                // checked against connection.Underlying.
                if (existingRequest != null && ReferenceEquals(existingRequest.Request, connection.Underlying))
                {
                    return currentCallWellItem;
                }

                if (connection.Underlying is SipIntercomCallInfo)
                {
                    return new IntercomRequestCallWellItem(_logService, connection, device, _cloudHubService, _taskFactory, _dynamicIntercomService);
                }

                return new IntercomCallWellItem(_logService, connection, device, _cloudHubService, _taskFactory, _softLoginService);
            }

            // A device may hold at most one such intercom call; two or more throw instead of
            // picking one.
            if (intercomConnections.Count > 1)
            {
                throw new InvalidDataException("More than one intercom call detected on same device");
            }

            return null;
        }
    }
}
