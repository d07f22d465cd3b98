using System;

namespace DrameNix.Common.Pbx
{
    /// <summary>
    /// eBoth is 3, the union of eLocalOnly (1) and eRemoteOnly (2).
    /// </summary>
    [Flags]
    public enum BeepFileDirection
    {
        eLocalOnly = 1,
        eRemoteOnly = 2,
        eBoth = 3,

        // Members below are added from the callers.
        Output = 4
    }
}
