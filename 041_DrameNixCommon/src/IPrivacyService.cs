namespace DrameNix.Common
{
    /// <summary>
    /// Privacy settings for the user
    /// </summary>
    public interface IPrivacyService
    {
        /// <summary>
        /// Whether privacy is enabled
        /// </summary>
        bool IsPrivacyEnabled { get; }

        /// <summary>
        /// Whether privacy is on by default
        /// </summary>
        bool IsPrivacyDefaultOn { get; }
    }
}
