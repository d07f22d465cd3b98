/*
 * Device swap flags: playback is 1, record is 2 and eBoth is their union, 3.
 */
using System;

namespace DrameNix.Common.Pbx
{
    [Flags]
    public enum SwapDevicesMode
    {
        ePlaybackOnly = 1,
        eRecordOnly = 1 << 1,
        eBoth = ePlaybackOnly | eRecordOnly
    }
}
