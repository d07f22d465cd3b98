namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Generic invoke mode; Automatic lets the item choose.
    /// </summary>
    public enum InvokeMode
    {
        Automatic, Connect, Release, Hold,

        // Added from the callers: the group broadcast button and its search item name the same
        // presses as commands (an invoke toggles as Automatic does, with or without a preselected
        // device; a release releases).
        CommandInvoke = Automatic,
        CommandInvokeWithPreselect = Automatic,
        Invoke = Automatic,
        CommandRelease = Release
    }
}
