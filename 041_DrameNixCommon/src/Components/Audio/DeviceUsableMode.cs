namespace DrameNix.Common.Components.Audio
{
    /// <summary>
    /// Explicit values keep the numeric meaning fixed if members are reordered.
    /// </summary>
    public enum DeviceUsableMode
    {
        NotUsable = 0,
        Usable = 1,

        // The names the audio device manager, the audio item and the custom audio profile use: the
        // item sets Usable for a device with input and output and no failure, TempDisable for any
        // other (missing, failed or the disabled extra device); the manager reads Usable as
        // UsableNow, and the profile reads a microphone without a usable device as NoUsableDevice.
        UsableNow = Usable,
        TempDisable = NotUsable,
        NoUsableDevice = NotUsable
    }
}
