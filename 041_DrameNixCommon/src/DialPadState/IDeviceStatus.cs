namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Introduced for LocalCallStateLogger so that
    /// it can get an array of in-use device name.
    /// </summary>
    public interface IDeviceStatus
    {
        /// <summary>
        /// True while the button holds an audio device.
        /// </summary>
        bool DeviceInUse { get; }
    }
}
