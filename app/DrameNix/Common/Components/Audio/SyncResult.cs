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
        NoDevicesAvailable = InputNotAvailable | OutputNotAvailable,

        // Added from the callers: the audio profiles' and the notices' names for the same results.
        NoAudioChange = None,
        MicInput = InputDefaulted,
        MicOutput = OutputDefaulted,
        MicInputFailed = InputNotAvailable,
        MicOutputFailed = OutputNotAvailable,
        Input = InputDefaulted,
        Output = OutputDefaulted,
        Mixed = InputOutputDefaulted,
        NotAvailable = NoDevicesAvailable,
        MicInputDefault = InputDefaulted,
        MicOutputDefault = OutputDefaulted,
        MicInputDefaultOutputDefault = InputOutputDefaulted,
        DefaultDevices = CloudHubDefaulted,
        MicInputNotAvailable = InputNotAvailable,
        MicOutputNotAvailable = OutputNotAvailable,
        MicInputDecoder = InputCloudHub,
        MicOutputDecoder = OutputCloudHub,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        MicInputOutputDefault = 128,
        MicInputOutputDecoder = 256,
        MicOutputInputDefault = 512
    }
}
