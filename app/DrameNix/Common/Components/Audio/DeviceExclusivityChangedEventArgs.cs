/*
 * Carries one public flag, ExclusiveModeOn, for handlers of a device exclusivity change.
 */
namespace DrameNix.Common.Components.Audio
{
    public class DeviceExclusivityChangedEventArgs
    {
        public bool ExclusiveModeOn;
    }
}
