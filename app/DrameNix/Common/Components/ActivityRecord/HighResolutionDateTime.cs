// Stands in for HighResolutionDateTime, which no part holds: the current UTC time to the tick, as the
// time stamps of the refresh login service and the USB packet filters read it (DateTime.UtcNow is
// already of that precision).
using System;

namespace DrameNix.Common.Components.ActivityRecord
{
    public static class HighResolutionDateTime
    {
        public static DateTime UtcNow => DateTime.UtcNow;
    }
}
