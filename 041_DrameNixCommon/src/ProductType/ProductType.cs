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
        Unspecified = 99
    }
}
