namespace DrameNix.Common.Components.Audio
{
    /// <summary>
    /// Explicit values keep the numeric meaning fixed if members are reordered.
    /// </summary>
    public enum DeviceUsableMode
    {
        NotUsable = 0,
        Usable = 1,

        // Added from the callers: the audio wizard's names for the same states. An item without
        // both devices is set TempDisable, and the profile and PBX checks read it as NotUsable.
        UsableNow = Usable,
        NoUsableDevice = NotUsable,
        TempDisable = NotUsable
    }
}
