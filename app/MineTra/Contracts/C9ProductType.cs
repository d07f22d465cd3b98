namespace MineTra.Contracts
{
    public enum C9ProductType
    {
        /// <summary>
        /// Values follow declaration order, so new product types go at the end.
        /// </summary>
        Desktop,        // Electron (Windows/Macos/Linux).
        MobileHeadless, // iOS, Android, ChromeOs.
        Other,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        SoClassic = 3
    }
}
