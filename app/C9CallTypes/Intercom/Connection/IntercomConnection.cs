/*
 * Intercom connection that keeps the mode it was opened in. Only Dynamic mode reports used devices
 * and can show busy on the busylight; in every other mode the connection reports no devices and is
 * never busy there.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9StateMachine;
using System.Collections.Generic;

namespace C9CallTypes.Intercom.Connection
{
    public class IntercomConnection : ConnectionBase, IIntercomConnection
    {
        public IntercomConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, IntercomMode invokeMode) : base(underlying, device)
        {
            InvokeMode = invokeMode;
        }

        public IntercomMode InvokeMode { get; }

        /// <summary>
        /// An iterator: for any mode but Dynamic it yields an empty sequence, so a ChannelOnly
        /// connection claims no device.
        /// </summary>
        public override IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetUsedDevices()
        {
            if (InvokeMode == IntercomMode.Dynamic)
            {
                foreach (var usedDevice in base.GetUsedDevices())
                {
                    yield return usedDevice;
                }
            }
        }

        public override string GenerateLog(string identifier)
        {
            return $"{base.GenerateLog(identifier)}. Intercom Mode: {InvokeMode}";
        }

        /// <summary>
        /// Both the base result and Dynamic mode are required; a busy base in Talk mode still
        /// returns false.
        /// </summary>
        public override bool IsBusyOnBusylight()
        {
            return base.IsBusyOnBusylight() && InvokeMode == IntercomMode.Dynamic;
        }
    }
}
