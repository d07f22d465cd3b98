/*
 * Models a boxed-on leg as a child connection. Whether it is active, which devices it reports and
 * how it is counted all depend on its mode being Box.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
    /// <summary>
    /// Boxed-on child connection; only the Box mode, the one the connection store gives a box-on leg, counts as active.
    /// </summary>
    public class CloudDialToneBoxOnConnection : ChildConnectionBase, ICloudDialToneBoxOnConnection
    {
        public CloudDialToneBoxOnConnection(IConnectionUnderlying underling, AudioDeviceTarget device, CloudDialToneBoxedOnInvokeMode mode) : base(underling, device)
        {
            InvokeMode = mode;
        }
        public override CallType ConnectionType => CallType.BoxOnCloudDialTone;
        public CloudDialToneBoxedOnInvokeMode InvokeMode { get; set; }

        /// <summary>
        /// Builds a new connection in Release mode from the given underlying object and device.
        /// This instance and its mode are left unchanged.
        /// </summary>
        public ICloudDialToneBoxOnConnection AsReleaseBoxOnConnection(IConnectionUnderlying underling, AudioDeviceTarget device)
        {
            return new CloudDialToneBoxOnConnection(underling, device, CloudDialToneBoxedOnInvokeMode.Release);
        }
        public override bool IsActive => InvokeMode == CloudDialToneBoxedOnInvokeMode.Box;
        public override IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetUsedDevices()
        {
            // A connection that is not active reports no devices at all, so a released box-on does
            // not occupy its device.
            if (IsActive)
            {
                foreach (var pair in base.GetUsedDevices())
                {
                    yield return pair;
                }
            }
        }

        public override int CountConnection(CallType[] connectionTypes)
        {
            // Each count overload gives only 0 or 1, and it gives 1 only when the type matches and
            // the mode is Box.
            if (connectionTypes.Contains(ConnectionType))
            {
                return IsActive ? 1 : 0;
            }

            return 0;
        }

        public override int CountConnection(CallType[] connectionTypes, IList<string> ids)
        {
            // Ids in the list are excluded. Example: this connection is active with id X; the
            // count is 1 for ids [Y] and 0 for ids [X].
            if (connectionTypes.Contains(ConnectionType) && !ids.Contains(Id))
            {
                return IsActive ? 1 : 0;
            }

            return 0;
        }

        public override int CountConnection(IList<string> ids, CallType connectionType, IList<AudioDeviceTarget> devices)
        {
            // All three filters must pass: exact type, id not excluded, and device in the list.
            if (connectionType == ConnectionType && !ids.Contains(Id) && devices.Contains(Device))
            {
                return IsActive ? 1 : 0;
            }

            return 0;
        }

        public override string GenerateLog(string identifier) => $"{base.GenerateLog(identifier)}. Invoke Mode: {InvokeMode}";
    }
}
