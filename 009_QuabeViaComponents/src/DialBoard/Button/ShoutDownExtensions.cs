/*
 * Reports whether a c9ref equals the toggle reference set for the currently selected audio device,
 * so callers can allow a device switch only on a match.
 */
using C9StateMachine;
using MineTra.Contracts;

namespace QuabeVia.Components.DialBoard.Button
{
    public static class ShoutDownExtensions
    {
        public static bool CanSwitchDevice(this ShoutDownState state, AudioDeviceTarget currentDevice, string c9ref, string micCanToggleC9Ref, string lhsCanToggleC9Ref, string rhsCanToggleC9Ref)
        {
            if (currentDevice == AudioDeviceTarget.Microphone)
            {
                // String == is ordinal and case-sensitive, and a null c9ref matches only a null
                // reference.
                return c9ref == micCanToggleC9Ref;
            }
            else if (currentDevice == AudioDeviceTarget.Lhs)
            {
                return c9ref == lhsCanToggleC9Ref;
            }
            else if (currentDevice == AudioDeviceTarget.Rhs)
            {
                return c9ref == rhsCanToggleC9Ref;
            }

            // A device target other than these three always returns false.
            return false;
        }
    }
}
