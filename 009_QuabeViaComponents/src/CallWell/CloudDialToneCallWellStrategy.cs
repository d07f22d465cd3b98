/*
 * Chooses which call-well item to show for one audio device, based on the cloud dial tone
 * connections active on it. Zero such connections yields null, more than two throws, and an
 * existing item is kept when it reports the same held and current pair. Otherwise the mix of
 * invoke modes picks the item type. One call can become a hoot request, an unsupervised
 * conference, a plain call or a transfer/conference leg. Two calls must form a held-plus-active
 * transfer/conference pairing.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using Prism.Ioc;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class CloudDialToneCallWellStrategy
    {
        private readonly ILogService _logService;
        private readonly ICdtManager _cdtManager;
        private readonly ITaskFactory _taskFactory;
        private readonly IContainerProvider _containerProvider;
        private readonly ICdtUnsupervisedConferenceManager _cdtUnsupervisedConferenceManager;

        public CloudDialToneCallWellStrategy(ILogService logService,
                                             ICdtManager cdtManager,
                                             ITaskFactory taskFactory,
                                             IContainerProvider containerProvider,
                                             ICdtUnsupervisedConferenceManager cdtUnsupervisedConferenceManager)
        {
            _logService = logService;
            _cdtManager = cdtManager;
            _taskFactory = taskFactory;
            _containerProvider = containerProvider;
            _cdtUnsupervisedConferenceManager = cdtUnsupervisedConferenceManager;
        }

        public ICallWellItem Generate(ICallWellItem currentItem, IList<IConnection> connections, AudioDeviceTarget device)
        {
            // Only active CDT connections on the requested device count; OfType drops every other
            // connection type.
            var invokableConnections = connections.OfType<CloudDialToneConnection>().Where(c => c.Device == device && c.IsActive).ToList();

            if (invokableConnections.Count > 2)
            {
                throw new InvalidDataException("Invalid number of cloud dial tone calls detected on device");
            }

            if (invokableConnections.Count == 0)
            {
                return null;
            }
            
            // Each lookup takes the first match. With two connections in the same mode group, one
            // slot stays null, and the two-call case rejects that unless the current item is kept
            // first.
            var currentConnection = invokableConnections.FirstOrDefault(c => c.InvokeMode == CloudDialToneInvokeMode.Active || c.InvokeMode == CloudDialToneInvokeMode.ActiveHoot);
            var heldConnection = invokableConnections.FirstOrDefault(c => c.InvokeMode == CloudDialToneInvokeMode.Held || c.InvokeMode == CloudDialToneInvokeMode.ConferenceHold || c.InvokeMode == CloudDialToneInvokeMode.TransferHold);
            // The held connection is passed first and the current connection second. For the
            // conference base, the item is kept when its connection fills one slot and the other
            // is empty.
            if (currentItem is CloudDialToneCallWellItemBase item)
            {
                if (item.IsSameConnection(heldConnection, currentConnection))
                {
                    return currentItem;
                }
            }

            switch (invokableConnections.Count())
            {
                case 1:
                    if (currentConnection != null)
                    {
                        // A hoot-active call becomes a request item, checked before the conference
                        // test.
                        if (currentConnection.InvokeMode == CloudDialToneInvokeMode.ActiveHoot)
                        {
                            return new CdtRequestCallWellItem(_logService, currentConnection, device, _cdtManager, _taskFactory, _containerProvider);
                        }
                        // A conference id with no child connections marks an unsupervised
                        // conference; with children, the call falls through to the plain item.
                        if (!string.IsNullOrEmpty(currentConnection.ConferenceId) && !currentConnection.Children.Any())
                        {
                            return new CloudDialToneUnsupervisedConferenceCallWellItem(_logService, currentConnection, device, _cdtManager, _taskFactory, currentConnection.ConferenceId, _cdtUnsupervisedConferenceManager);
                        }

                        return new CloudDialToneCallWellItem(_logService, currentConnection, device, _cdtManager, _taskFactory);
                    }
                    
                    if (heldConnection != null)
                    {
                        // For a single held call, a pending conference/transfer request with
                        // children pairs the held call with its last child; otherwise only the
                        // first leg is shown.
                        return heldConnection.ConfTransferRequest != null && heldConnection.Children.Any()
                                   ? new CdtTransferConferenceCallWellItem(_logService, heldConnection, heldConnection.Children.Last(), device, _cdtManager, _taskFactory) as ICallWellItem
                                   : new CdtTransferConferenceLeg1CallWellItem(_logService, heldConnection, device, _cdtManager, _taskFactory);
                    }
                    // A single connection in neither mode group, e.g. in Release mode, ends here
                    // and the method returns null.
                    break;
                case 2:
                    // Two calls must be exactly one held and one active. For example, Held plus
                    // Active builds the pairing, while Active plus ActiveHoot leaves the held slot
                    // null and throws.
                    if (currentConnection != null && heldConnection != null)
                    {
                        return new CdtTransferConferenceCallWellItem(_logService, heldConnection, currentConnection, device, _cdtManager, _taskFactory);
                    }
                    else
                    {
                        throw new InvalidDataException("Invalid cloud dial tone call detected");
                    }
            }
            return null;
        }
    }
}
