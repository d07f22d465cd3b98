/*
 * Chooses which PBX call-well item, if any, stands for the active click-to-call connections on one
 * audio device. Generate keeps only the active PbxConnections on that device and sorts them by
 * invoke mode into a mute/unknown connection and an exclusive-hold/conference connection. It
 * reuses the current item when that item already covers the same connections. Otherwise one
 * connection gives a single-call item or a leg-1 item, two connections give a transfer/conference
 * item, and none gives null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Services.CallManager;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Pbx.CallWell;

public class PbxCallWellStrategy
{
    private readonly ILogService _logService;
    private readonly IPbxManager _pbxManager;
    private readonly ICloudHubService _cloudHubService;
    private readonly ITaskFactory _taskFactory;

    public PbxCallWellStrategy(ILogService logService, IPbxManager pbxManager, ICloudHubService cloudHubService, ITaskFactory taskFactory)
    {
        _logService = logService;
        _pbxManager = pbxManager;
        _cloudHubService = cloudHubService;
        _taskFactory = taskFactory;
    }

    public ICallWellItem Generate(ICallWellItem currentItem, IList<IConnection> connections, AudioDeviceTarget device)
    {
        // Other connection types, inactive connections and connections on other devices are
        // ignored.
        var clickToCallConnectionsOnDevice = connections.OfType<PbxConnection>()
            .Where(c => c.Device == device && c.IsActive)
            .ToList();

        // More than two matching connections counts as invalid data, so the method throws instead
        // of choosing an item.
        if (clickToCallConnectionsOnDevice.Count > 2)
        {
            throw new InvalidDataException("Invalid number of click to call calls detected on device");
        }

        if (clickToCallConnectionsOnDevice.Count > 0)
        {
            // Only the first match in each group is taken, so two connections in the same group
            // leave the other group null and lead to the throw further down.
            var onMutiteConnections = clickToCallConnectionsOnDevice.FirstOrDefault(c => c.InvokeMode == PbxInvokeMode.Mute || c.InvokeMode == PbxInvokeMode.Unknown);
            var exclusiveHoldConnections = clickToCallConnectionsOnDevice.FirstOrDefault(c => c.InvokeMode == PbxInvokeMode.ExclusiveHold || c.InvokeMode == PbxInvokeMode.JoinConference);

            // An Unknown-mode connection backed by a CallModel is given a timed end:
            // StartCallEnded receives 10 and a callback that releases the call with Channel as its
            // source.
            if (onMutiteConnections is {InvokeMode: PbxInvokeMode.Unknown} && onMutiteConnections.Underlying is CallModel connectionCallModel)
            {
                connectionCallModel.StartCallEnded(10, cm =>
                {
                    _pbxManager.ReleasePbx(cm, InvokeSource.Channel);
                });
            }

            // One of the connections has already been created and just needs to be updated
            if (currentItem is PbxCallWellItemBase item && item.IsSameConnection(exclusiveHoldConnections, onMutiteConnections))
            {
                // Returning the same object keeps the existing item and its state instead of
                // building a new one.
                return currentItem;
            }

            // Or we need to generate one of the types
            if (clickToCallConnectionsOnDevice.Count == 1)
            {
                // With one connection, the mute/unknown group is checked first; a connection whose
                // mode is in neither group falls through to return null.
                if (onMutiteConnections is not null)
                {
                    // Just mute or unknown
                    return new PbxCallWellItem(_logService, onMutiteConnections, device, _pbxManager, _cloudHubService, _taskFactory);
                }

                if (exclusiveHoldConnections is not null)
                {
                    // Exclusive hold or conference leg on its own, resumed on quick release
                    return new PbxTransferConferenceLeg1CallWellItem(_logService, exclusiveHoldConnections, device, _pbxManager, _cloudHubService, _taskFactory);
                }
            }
            // - or its transfer/conference
            else if (clickToCallConnectionsOnDevice.Count == 2)
            {
                // Two connections form a pair only when there is one in each group. For example,
                // two muted connections leave the exclusive-hold match null, so the method throws.
                if (onMutiteConnections is not null && exclusiveHoldConnections is not null)
                {
                    return new PbxTransferConferenceCallWellItem(_logService, exclusiveHoldConnections, onMutiteConnections, device, _pbxManager, _cloudHubService, _taskFactory);
                }
                throw new InvalidDataException("Invalid click to call calls detected");
            }
        }

        // This is reached when the device has no active click-to-call connection, or has a single
        // one whose mode is in neither group.
        return null;
    }
}
