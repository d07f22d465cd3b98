/*
 * A ring-down connection that records how it was invoked. JustHold is treated as inactive: such a
 * connection reports no used devices and adds zero to every count, while other modes count as one
 * when the type, id and device filters match.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.RingDown.Contracts;


namespace C9CallTypes.RingDown.Connection
{

    public class RingDownConnection : ConnectionBase, IRingDownConnection
    {
        public RingDownConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, RingDownInvokeMode mode)
            : base(underlying, device)
        {
            InvokeMode = mode;
        }

        public RingDownInvokeMode InvokeMode { get; }

        /// <summary>
        /// Every mode except JustHold counts as active.
        /// </summary>
        public override bool IsActive => InvokeMode != RingDownInvokeMode.JustHold;

        public override IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetUsedDevices()
        {
            // Yields the base devices only while active, so a held line frees its device for other
            // calls.
            if (IsActive)
                foreach (var e in base.GetUsedDevices())
                    yield return e;
        }

        public override int CountConnection(CallType[] connectionTypes)
        {
            if (connectionTypes.Contains(ConnectionType))
                return IsActive ? 1 : 0;

            return 0;
        }

        public override int CountConnection(CallType[] connectionTypes, IList<string> ids)
        {
            // Connections whose Id is in the list are excluded. For example, ids containing this
            // Id give 0 even when active.
            if (connectionTypes.Contains(ConnectionType) && !ids.Contains(Id))
                return IsActive ? 1 : 0;

            return 0;
        }

        public override int CountConnection(IList<string> ids, CallType connectionType, IList<AudioDeviceTarget> devices)
        {
            // All three filters must pass: matching type, Id not excluded, and Device in the list.
            if (connectionType == ConnectionType && !ids.Contains(Id) && devices.Contains(Device))
                return IsActive ? 1 : 0;

            return 0;
        }

        public override string GenerateLog(string identifier)
        {
            return $"{base.GenerateLog(identifier)}. Invoke Mode: {InvokeMode}";
        }
    }
}
