/*
 * Flag set that profile syncing returns, so several outcomes combine in one value. The combined
 * names are unions: NoDevicesAvailable is 16 | 32 = 48, while GooseneckDefaulted is its own bit,
 * 64.
 */
using System;

namespace DrameNix.Common.Components.Audio
{
    [Flags]
    public enum SyncResult
    {
        None = 0,
        InputDefaulted = 1 << 0,
        OutputDefaulted = 1 << 1,
        InputCloudHub = 1 << 2,
        OutputCloudHub = 1 << 3,
        InputNotAvailable = 1 << 4,
        OutputNotAvailable = 1 << 5,

        InputOutputDefaulted = InputDefaulted | OutputDefaulted,
        CloudHubDefaulted = InputCloudHub | OutputCloudHub,
        GooseneckDefaulted = 1 << 6,
        NoDevicesAvailable = InputNotAvailable | OutputNotAvailable
    }
}
