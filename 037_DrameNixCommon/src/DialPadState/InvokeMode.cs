namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Generic invoke mode; Automatic lets the item choose.
    /// </summary>
    public enum InvokeMode { Automatic, Connect, Release, Hold }
}
