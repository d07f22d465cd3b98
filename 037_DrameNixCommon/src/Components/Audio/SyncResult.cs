using System;

namespace DrameNix.Common.Components.Audio
{
    /// <summary>
    /// A bit set; values combine with bitwise OR, so test with HasFlag or a bitwise AND, not ==.
    /// </summary>
    [Flags]
    public enum SyncResult
    {
        None = 0,
        InputDefaulted = 1,
        OutputDefaulted = 2,
        InputCloudHub = 4,
        OutputCloudHub = 8,
        InputNotAvailable = 16,
        OutputNotAvailable = 32,
        GooseneckDefaulted = 64,
        /// <summary>
        /// 1 | 2 = 3.
        /// </summary>
        InputOutputDefaulted = InputDefaulted | OutputDefaulted,
        /// <summary>
        /// 4 | 8 = 12.
        /// </summary>
        CloudHubDefaulted = InputCloudHub | OutputCloudHub,
        /// <summary>
        /// 16 | 32 = 48. For example, 48 | 64 = 112 means both devices are missing and the
        /// gooseneck was defaulted.
        /// </summary>
        NoDevicesAvailable = InputNotAvailable | OutputNotAvailable
    }
}
