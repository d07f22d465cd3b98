// Stands in for the base of the shout-down connection request: it carries the device the button has selected, which the strategy maps to a target when the request names none.
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.ShoutDown.Connection;

public abstract class DeviceOverrideConnectionRequestBase : ConnectionRequestBase
{
    protected DeviceOverrideConnectionRequestBase(InvokeSource invokeSource, string c9Ref, AudioDeviceTarget? targetDevice, AudioDeviceAvailable audioDeviceSelected)
        : base(invokeSource, c9Ref, targetDevice)
    {
        AudioDeviceSelected = audioDeviceSelected;
    }

    public AudioDeviceAvailable AudioDeviceSelected { get; }
}
