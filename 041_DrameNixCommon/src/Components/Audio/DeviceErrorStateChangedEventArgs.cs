namespace DrameNix.Common.Components.Audio
{
    /// <summary>
    /// Occurs when the device error state has been changed.
    /// </summary>
    public class DeviceErrorStateChangedEventArgs
    {
        /// <summary>
        /// True when the device has entered an error state.
        /// </summary>
        public bool Error;
    }
}
