namespace DrameNix.Common.ProductType
{
    public enum ProductType
    {
        /// <summary>
        /// Values are stored as integers, so reordering changes what stored numbers mean.
        /// </summary>
        Trader,
        DeskPlus,
        Desk,
        Ambient,
        InstantVoice,
        /// <summary>
        /// Explicit values keep these two fixed at 98 and 99.
        /// </summary>
        InstantVoiceEnforced = 98,

        // unspecified is 99 as backend INT value
        Unspecified = 99,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        Sales = 100,
        Admin = 101,
        Breeze = 102,
        Standard = 103,
        Mars = 104,
        ScalableTrader = 105,
        SeniorMso = 106,
        Omn = 107,
        Je2 = 108,
        CHD = 109
    }
}
