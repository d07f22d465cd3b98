/*
 * Dial-pad outcome: target device, notification action result, a from-C9-device flag, and
 * read-only open and close indicators.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface IDialPadActionResult : ILogInfo
    {
        AudioDeviceTarget TargetDevice { get; set; }
        NotificationActionResult NotificationActionResult { get; set; }
        bool FromC9Device { get; set; }
        bool IsOpen { get; }
        bool IsClose { get; }
    }
}
