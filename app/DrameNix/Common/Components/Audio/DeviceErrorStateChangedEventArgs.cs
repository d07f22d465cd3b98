/*
 * Carries one public flag, Error, for handlers of a device error-state change.
 */
namespace DrameNix.Common.Components.Audio
{
    public class DeviceErrorStateChangedEventArgs
    {
        public bool Error;
    }
}
