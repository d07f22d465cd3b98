/*
 * Base for dial-pad action results: the target device, the notification result, the FromC9Device
 * flag, and an abstract log formatter.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.DialPadState
{
    public abstract class DialPadActionResultBase
    {
        public AudioDeviceTarget TargetDevice { get; set; }
        
        public NotificationActionResult NotificationActionResult { get; set; }
        public bool FromC9Device { get; set; }

        public abstract string GenerateLog(string identifier);
    }
}
