namespace DrameNix.Common.Models
{
    /// <summary>
    /// Cloud and Local are bit flags, so CloudAndLocal equals 3, and Done is 4. Unset is -1, which
    /// has every bit set, so test it by equality, never with HasFlag.
    /// </summary>
    public enum RecordingStorage
    {
        Unset = -1,
        None = 0,
        Cloud = 1 << 0,
        Local = 1 << 1,
        CloudAndLocal = Cloud | Local,
        Done = 1 << 2,

        // Members below are added from the callers: the same values under the names they use.
        All = CloudAndLocal,
        Azure = Cloud,
        Both = CloudAndLocal,
        Uploaded = Done,
        RemoteOnly = Local,
        RemoteOrCloud = CloudAndLocal,
        C9Dir = Local,
        CustomDir = Local
    }
}
