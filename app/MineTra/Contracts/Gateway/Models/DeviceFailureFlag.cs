using System;

namespace MineTra.Contracts.Gateway.Models
{
    /// <summary>
    /// Answer the question why the device failure is be noticed.
    /// </summary>
    [Flags]
    public enum DeviceFailureFlag
    {
        /// <summary>
        /// Each flag is a distinct bit and they may be combined.
        /// </summary>
        None = 0,
        /// <summary>
        /// For example, mic input and output failing together give 1 | 2 = 3.
        /// </summary>
        MicInputError = 1,
        MicOutputError = 2,
        LhsInputError = 4,
        LhsOutputError = 8,
        RhsInputError = 16,
        RhsOutputError = 32,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        SipRinging = 64,
        SipOk = 128,
        SipOther = 256
    }
}
