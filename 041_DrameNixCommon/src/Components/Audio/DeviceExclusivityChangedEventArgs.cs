namespace DrameNix.Common.Components.Audio
{
    /// <summary>
    /// Occurs when the device exclusivity has been changed to
    /// ON or OFF.
    /// </summary>
    public class DeviceExclusivityChangedEventArgs
    {
        /// <summary>
        /// True when exclusive mode has just been turned on.
        /// </summary>
        public bool ExclusiveModeOn;
    }
}
