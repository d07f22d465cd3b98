using MineTra.Contracts;
using C9StateMachine;

namespace C9CallTypes.ShoutDown.Utility;

public static class ShoutDownExtensions
{
    /// <summary>
    /// True only when the device in use has a toggle reference and that reference equals c9ref. Any
    /// device other than Mic, LeftHandset or RightHandset gives false. The state argument is not read.
    /// </summary>
    public static bool CanSwitchDevice(this ShoutDownState state, AudioDeviceTarget currentDevice, string c9ref, 
        string micCanToggleC9Ref, string lhsCanToggleC9Ref, string rhsCanToggleC9Ref)
    {
        if (currentDevice == AudioDeviceTarget.Mic) return c9ref == micCanToggleC9Ref;
        if (currentDevice == AudioDeviceTarget.LeftHandset) return c9ref == lhsCanToggleC9Ref;
        return currentDevice == AudioDeviceTarget.RightHandset && c9ref == rhsCanToggleC9Ref;
    }
}
