/*
 * Picks the call-well item for one audio device from its active PBX connections. Generate keeps
 * only active PbxConnection objects on that device, throws on more than two, and sorts them into a
 * held leg (OnHold or PcOnHold) and an in-call leg (Click2Call or Conference). A held PcOnHold
 * call is scheduled for release through the PBX manager. After that, the current item is kept if
 * it already wraps the same legs. Otherwise a lone held leg gives a PbxCallWellItem, a lone
 * in-call leg gives a leg-1 transfer/conference item, and an in-call plus held pair gives the
 * two-leg transfer/conference item.
 */
using System.IO;
using System.Linq;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.Pbx;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class PbxCallWellStrategy
    {
        private readonly ILogService _logService;
        private readonly IPbxManager _pbxManager;
        private readonly ITaskFactory _taskFactory;

        public PbxCallWellStrategy(ILogService logService, IPbxManager pbxManager, ITaskFactory taskFactory)
        {
            _logService = logService;
            _pbxManager = pbxManager;
            _taskFactory = taskFactory;
        }

        public DrameNix.Common.CallWell.ICallWellItem Generate(DrameNix.Common.CallWell.ICallWellItem currentItem, System.Collections.Generic.IList<IConnection> connections, AudioDeviceTarget device)
        {
            // Only active connections on the requested device count, so inactive legs and legs on
            // other devices never reach the well.
            var pbxConnections = connections.OfType<PbxConnection>().Where(c => c.Device == device && c.IsActive).ToList();

            // this should never happen, but just in case we'll prevent any invalid data from getting into the "well
            if (pbxConnections.Count > 2)
            {
                throw new InvalidDataException("Invalid number of click to call calls detected on device");
            }

            if (pbxConnections.Count == 0)
            {
                return null;
            }

            // FirstOrDefault means that if both legs were held, only the first is picked up and
            // inCallConnection stays null, which ends in the exception in the two-connection
            // branch.
            PbxConnection heldConnection = pbxConnections.FirstOrDefault(c => c.InvokeMode == PbxInvokeMode.OnHold || c.InvokeMode == PbxInvokeMode.PcOnHold);
            
            PbxConnection inCallConnection = pbxConnections.FirstOrDefault(c => c.InvokeMode == PbxInvokeMode.Click2Call || c.InvokeMode == PbxInvokeMode.Conference);
            // This release runs on every Generate call that sees a PcOnHold leg, and it comes
            // before the reuse check, so it happens even when the existing item is returned; the
            // callback passes the call model to ReleasePbx as a self-user action.
            if (heldConnection is not null && heldConnection.InvokeMode == PbxInvokeMode.PcOnHold)
            {
                if (heldConnection.Underlying is CallModel callToRelease)
                {
                    // clean up the pc one
                    callToRelease.StartCallEnded(10, (cm) =>
                    {
                        // started from PC and its on hold, release it now
                        _pbxManager.ReleasePbx(cm, InvokeSource.SelfUserAction);
                    });
                }
            }

            // IsSameConnection gets the in-call leg first and the held leg second, and either may
            // be null; returning the existing item keeps its state, such as volume, instead of
            // rebuilding it.
            if (currentItem is PbxCallWellItemBase currentWell
                && currentWell.IsSameConnection(inCallConnection, heldConnection))
            {
                return currentItem;
            }

            // A single connection that is neither held nor in call falls through to the final
            // null.
            if (pbxConnections.Count == 1)
            {
                if (heldConnection is not null)
                {
                    return new PbxCallWellItem(_logService, heldConnection, device, _pbxManager, _taskFactory);
                }

                if (inCallConnection is not null)
                {
                    return new PbxTransferConferenceLeg1CallWellItem(_logService, inCallConnection, device, _pbxManager, _taskFactory);
                }
            }
            else if (pbxConnections.Count == 2)
            {
                if (inCallConnection is not null && heldConnection is not null)
                {
                    return new PbxTransferConferenceCallWellItem(_logService, inCallConnection, heldConnection, device, _pbxManager, _taskFactory);
                }

                throw new InvalidDataException("Invalid click to call calls detected");
            }

            return null;
        }
        
    }
}
