namespace MineTra.Contracts
{
    /// <summary>
    /// The members' numeric values follow their declaration order.
    /// </summary>
    public enum TransmitFilterType
    {
        kTX_FILTER_PROXIMITY,
        kTX_FILTER_NARROWBAND,
        kTX_FILTER_USB_1KHZ,
        kTX_FILTER_USB_1KHZ_HARM,
        /// <summary>
        /// A count sentinel rather than a real filter; it equals the number of filters above it.
        /// </summary>
        kTX_FILTER_NUM_FITLERS,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        Equalizer = 5,
        NoiseReduction = 6
    }
}
