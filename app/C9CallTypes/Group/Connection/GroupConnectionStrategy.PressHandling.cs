// Stands in for the press handling of GroupConnectionStrategy (ExecuteMultiPress and ExecuteStandard), the half of the
// partial class that Execute calls and no part holds, written from its callers: a press opens one group connection on
// the device whose children are the selected shout-down members (GroupModel connects them as one shout) and the boxed-on
// lines (GroupModel unmutes them); a release, or a toggle of an open group, drops it (the main view turns the group's
// push-to-talk off). A boxed-on member on another device refuses the broadcast. With multi-press off, the other active
// lines on the device are held or released first by the auto-hold preference, as the shout-down strategy does.
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.Group.Contracts;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Group.Connection
{
    public partial class GroupConnectionStrategy
    {
        private GroupConnectionResult ExecuteMultiPress(InvokeMode invokeMode, IGroupDialPadItem source, List<IDialPadItem> members, AudioDeviceTarget device, bool autoHold)
            => Press(invokeMode, source, members, device, autoHold, false);

        private GroupConnectionResult ExecuteStandard(InvokeMode invokeMode, IGroupDialPadItem source, List<IDialPadItem> members, AudioDeviceTarget device, bool autoHold)
            => Press(invokeMode, source, members, device, autoHold, true);

        private GroupConnectionResult Press(InvokeMode invokeMode, IGroupDialPadItem source, List<IDialPadItem> members, AudioDeviceTarget device, bool autoHold, bool takeDevice)
        {
            var result = new GroupConnectionResult { Outcome = ConnectionResultOutcome.Success };
            var current = _connectionStore.Match(source.C9RefNum) as GroupConnection;
            var connect = invokeMode == InvokeMode.Connect || (invokeMode == InvokeMode.Automatic && current == null);

            if (!connect)
            {
                if (current != null)
                {
                    _connectionStore.RemoveConnection(current);
                    result.ToRelease.Add(current);
                }

                return result;
            }

            if (current != null)
                return result;

            var boxOns = members.OfType<ICdtBoxOnDialPadItem>().ToList();
            if (boxOns.Any(b => _connectionStore.Match(b.Underlying.C9RefNum) is ICloudDialToneBoxOnConnection { IsActive: true } boxOn && GetDevicesExcept(device).Contains(boxOn.Device)))
            {
                result.Outcome = ConnectionResultOutcome.Failure;
                result.NotificationMsg = BoxOnDifferentDeviceNotification;
                return result;
            }

            // The composite lines (shout-downs, hoots, boxed-on lines) share the device's composite
            // call well with the group, so only the other lines are taken.
            if (takeDevice)
            {
                foreach (var active in _connectionStore.RemoveActiveConnections(device, CallType.Pbx, CallType.CloudDialTone, CallType.RingDown, CallType.Intercom))
                    SetupHoldOrReleaseResult(_connectionStore, device, active, result, autoHold);
            }

            var group = _connectionStore.CreateConnection<GroupConnection>(device, source, invokeMode);
            foreach (var member in members.OfType<IButtonDialPadItem>())
                _connectionStore.AppendShoutDownConnection(device, member, group);
            foreach (var boxOn in boxOns)
                _connectionStore.AppendBoxOnConnection(device, boxOn.Underlying, group);

            result.ToConnect = group;
            return result;
        }
    }
}
