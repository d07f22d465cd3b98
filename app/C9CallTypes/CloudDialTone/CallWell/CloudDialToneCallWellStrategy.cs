/*
 * Chooses which call-well item to show for one audio device from the current connections. Generate
 * keeps only active cloud dial tone connections on that device and rejects more than two. It
 * splits them into a live connection (Exclusive or Controlee) and a held one
 * (ConferenceHoldRemote, TransferHoldRemote or ExclusiveHoldLocal). If the current item already
 * represents that pair, it is returned unchanged so its UI state survives. Otherwise a new item
 * type is chosen from the count, invoke modes, conference id and children, and null means no item.
 */
using C9Logging.Contracts;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using Prism.Ioc;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;

namespace C9CallTypes.CloudDialTone.CallWell
{
    public class CloudDialToneCallWellStrategy
    {
        private readonly ILogService _logService;
        private readonly ICdtManager _cdtManager;
        private readonly ITaskFactory _taskFactory;
        private readonly IContainerProvider _containerProvider;
        private readonly ICdtUnsupervisedConferenceManager _cdtUnsupervisedConferenceManager;

        public CloudDialToneCallWellStrategy(ILogService logService, ICdtManager cdtManager, ITaskFactory taskFactory,
            IContainerProvider containerProvider, ICdtUnsupervisedConferenceManager cdtUnsupervisedConferenceManager)
        {
            _logService = logService;
            _cdtManager = cdtManager;
            _taskFactory = taskFactory;
            _containerProvider = containerProvider;
            _cdtUnsupervisedConferenceManager = cdtUnsupervisedConferenceManager;
        }

        public DrameNix.Common.CallWell.ICallWellItem? Generate(DrameNix.Common.CallWell.ICallWellItem? currentItem, IList<IConnection> connections, AudioDeviceTarget device)
        {
            var cdtConnections = connections.OfType<CloudDialToneConnection>().Where(c => c.Device == device && c.IsActive).ToList();

            // More than two matching connections is treated as invalid and thrown as
            // InvalidDataException instead of being shown.
            if (cdtConnections.Count > 2)
            {
                throw new InvalidDataException("Invalid number of cloud dial tone calls detected on device");
            }

            if (cdtConnections.Count > 0)
            {
                // Each search takes only the first match, so with two connections in the same
                // group the other group stays null.
                var connection = cdtConnections.FirstOrDefault(c => c.InvokeMode == CloudDialToneInvokeMode.Exclusive || c.InvokeMode == CloudDialToneInvokeMode.Controlee);
                var connectionHold =
                    cdtConnections.FirstOrDefault(c => c.InvokeMode == CloudDialToneInvokeMode.ConferenceHoldRemote || 
                                                       c.InvokeMode == CloudDialToneInvokeMode.TransferHoldRemote || 
                                                       c.InvokeMode == CloudDialToneInvokeMode.ExclusiveHoldLocal);

                // The held connection goes first and the live one second. For example, with one
                // exclusive call, (null, live) matches an existing conference-base item for that
                // connection, so the same object is returned.
                if (currentItem is CloudDialToneCallWellItemBase cancelItem && cancelItem.IsSameConnection(connectionHold, connection))
                {
                    return currentItem;
                }

                if (cdtConnections.Count == 1)
                {
                    if (connection != null)
                    {
                        // A Controlee call gets a request item. An exclusive call with a
                        // conference id and no children becomes an unsupervised conference item.
                        // Any other exclusive call becomes a plain item listing its legs.
                        if (connection.InvokeMode == CloudDialToneInvokeMode.Controlee)
                        {
                            return new CdtRequestCallWellItem(_logService, connection, device, _cdtManager, _taskFactory, _containerProvider);
                        }
                        else if (!string.IsNullOrEmpty(connection!.ConferenceId))
                        {
                            if (!connection.Children.Any())
                            {
                                return new CloudDialToneUnsupervisedConferenceCallWellItem(_logService, connection, device, _cdtManager, _taskFactory, connection.ConferenceId, _cdtUnsupervisedConferenceManager);
                            }
                            else
                            {
                                return new CloudDialToneCallWellItem(_logService, connection, device, _cdtManager, _taskFactory);
                            }
                        }
                        else
                        {
                            return new CloudDialToneCallWellItem(_logService, connection, device, _cdtManager, _taskFactory);
                        }
                    }
                    else if(connectionHold != null)
                    {
                        // transfer/conference xfer in progress
                        if (connectionHold.ConfTransferRequest != null && connectionHold.Children.Any())
                        {
                            // A held call with a pending conference or transfer request and at
                            // least one child shows as a two-leg item, with the held call as leg 1
                            // and its last child as leg 2.
                            return new CdtTransferConferenceCallWellItem(_logService, connectionHold, connectionHold.Children.Last(), device, _cdtManager, _taskFactory);
                        }

                        // Otherwise the held call is shown alone.
                        return new CdtTransferConferenceLeg1CallWellItem(_logService, connectionHold, device, _cdtManager, _taskFactory);
                    }
                }
                else if (cdtConnections.Count == 2)
                {
                    // With two connections, one must be live and one held; any other mix, such as
                    // two exclusive calls, throws.
                    if (connection != null && connectionHold != null)
                    {
                        return new CdtTransferConferenceCallWellItem(_logService, connectionHold, connection, device, _cdtManager, _taskFactory);
                    }

                    throw new InvalidDataException("Invalid cloud dial tone call detected");
                }
            }

            // Reached with no connections, or with one connection that falls in neither mode
            // group.
            return null;
        }
    }
}
