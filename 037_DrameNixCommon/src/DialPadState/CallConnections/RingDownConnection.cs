/*
 * Ring-down connection that is active in every invoke mode except Hold. While held it claims no
 * devices and is left out of each connection count, so a held ring-down occupies no audio device.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using C9CallTypes.RingDown.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public class RingDownConnection : ConnectionBase
    {
        public RingDownConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, RingDownInvokeMode mode) : 
            base(underlying, device)
        {         
            InvokeMode = mode;
        }

        public RingDownInvokeMode InvokeMode { get; }

        public override bool IsActive => !(InvokeMode == RingDownInvokeMode.Hold);

        public override IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetUsedDevices()
        {
            if (IsActive)
            {
                foreach (var c in base.GetUsedDevices())
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// Counts 1 when its type is listed and it is active, else 0. For example, a held ring-down
        /// with a listed type gives 0.
        /// </summary>
        public override int CountConnection(CallType[] connectionTypes)
        {
            if (connectionTypes.Contains(ConnectionType))
            {
                return IsActive ? 1 : 0;
            }
            return 0;
        }

        /// <summary>
        /// Ids in the list are excluded, so passing this connection's own Id gives 0 even when it
        /// is active.
        /// </summary>
        public override int CountConnection(CallType[] connectionTypes, IList<string> ids)
        {
            if (connectionTypes.Contains(ConnectionType) && !ids.Contains(Id))
            {
                return IsActive ? 1 : 0;
            }

            return 0;
        }

        public override int CountConnection(IList<string> ids, CallType connectionType, IList<AudioDeviceTarget> devices)
        {
            // All three must hold: the same type, an Id not excluded, and a Device in the list.
            if (connectionType == ConnectionType && !ids.Contains(Id) && devices.Contains(Device))
            {
                return IsActive ? 1 : 0;
            }
            return 0;
        }

        public override string GenerateLog(string identifier)
        {
            return $"{base.GenerateLog(identifier)}. Invoke Mode: {InvokeMode}";
        }
    }
}
