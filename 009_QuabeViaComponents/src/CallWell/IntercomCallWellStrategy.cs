/*
 * Chooses the call-well item for intercom traffic on one audio device. Generate narrows the open
 * connections to intercom connections on that device that are in two-way or
 * receive-and-auto-answer mode. For exactly one match it keeps the current item if that item
 * already represents the match. Otherwise it builds a request item for a SIP intercom call, or a
 * plain intercom item for anything else. It returns null when nothing matches and throws when more
 * than one does.
 */
namespace QuabeVia.Components.CallWell
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using MineTra.Contracts;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Contracts;
    using QuabeVia.Components.DialBoard.Button;
    using C9CallTypes.Intercom.Contracts.Services;
    using C9Logging.Contracts;

    public class IntercomCallWellStrategy
    {
        private readonly ILogService _logService;
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;
        private readonly ISoftLoginService _softLoginService;
        private readonly IDynamicIntercomService _dynamicIntercomService;

        public IntercomCallWellStrategy(ILogService logService, ICloudHubService cloudHubService, ITaskFactory taskFactory, IDynamicIntercomService dynamicIntercomService, ISoftLoginService softLoginService)
        {
            this._logService = logService;
            this._cloudHubService = cloudHubService;
            this._taskFactory = taskFactory;
            this._softLoginService = softLoginService;
            this._dynamicIntercomService = dynamicIntercomService;
        }

        public ICallWellItem Generate(ICallWellItem currentCallWellItem, IList<IConnection> connections, AudioDeviceTarget device)
        {
            // Example: a TwoWay intercom on this device and a TwoWay intercom on another device
            // give one match; an intercom in any other mode on this device is ignored.
            var intercomConnections = connections.OfType<IntercomConnection>().Where(c => c.Device == device && (c.IntercomMode == IntercomMode.TwoWay || c.IntercomMode == IntercomMode.ReceiveAndAutoAnswerOnly)).ToList();

            if (intercomConnections.Count == 1)
            {
                var intercomConnection = intercomConnections.First();
                // Keeps the existing item and its state rather than replacing it with a new item
                // for the same connection.
                if (currentCallWellItem is IntercomCallWellItem icwi && icwi.Item == intercomConnection)
                {
                    return currentCallWellItem;
                }

                // Request items hold the SIP call info itself, so they are matched by reference
                // against the connection's underlying object.
                if (currentCallWellItem is IntercomRequestCallWellItem ircwi && ReferenceEquals(ircwi.Request, intercomConnection.Underlying))
                {
                    return currentCallWellItem;
                }

                // An underlying SIP intercom call gets a request item, which is ready from the
                // start; anything else gets a plain intercom item.
                if (intercomConnection.Underlying is SipIntercomCallInfo)
                {
                    return new IntercomRequestCallWellItem(this._logService, intercomConnection, device, this._cloudHubService, this._taskFactory, this._dynamicIntercomService);
                }

                return new IntercomCallWellItem(this._logService, intercomConnection, device, this._cloudHubService, this._taskFactory, this._softLoginService);
            }

            if (intercomConnections.Count > 1)
            {
                // Two qualifying intercoms on one device can't share a call well, so Generate
                // throws rather than picking one of them.
                throw new InvalidDataException($"More than one intercom call detected on same device");
            }

            // No qualifying intercom on this device.
            return null;
        }
    }
}
