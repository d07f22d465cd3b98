namespace DrameNix.Common.Components.Audio
{
    /// <summary>
    /// Explicit values keep the numeric meaning fixed if members are reordered.
    /// </summary>
    public enum DeviceUsableMode
    {
        NotUsable = 0,
        Usable = 1
    }
}
