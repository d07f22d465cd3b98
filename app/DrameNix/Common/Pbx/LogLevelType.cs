using System;

namespace DrameNix.Common.Pbx
{
    /// <summary>
    /// Marked with Flags, but the values are levels, not bits: 6 and 7 overlap 2, 3, and 4. Compare
    /// them by equality or order, never with HasFlag.
    /// </summary>
    [Flags]
    public enum LogLevelType
    {
        eLogNone = -1,
        eLogCritical = 2,
        eLogError = 3,
        eLogWarning = 4,
        eLogInfo = 6,
        eLogDebug = 7,

        // Members below are added from the callers.
        AbtoLogLevel_Max = eLogDebug
    }
}
