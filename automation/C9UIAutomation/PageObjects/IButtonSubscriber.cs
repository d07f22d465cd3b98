namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Button subscriber object.
    /// </summary>
    public interface IButtonSubscriber
    {
        /// <summary>
        /// Gets a boolean value that indicates whether warning tone is enabled for participating users in this conference.
        /// </summary>
        bool IsWarningToneEnabled { get; }

        /// <summary>
        /// Gets a boolean value that indicates whether global mute is activated for participating users in this conference.
        /// </summary>
        bool IsGlobalMuteActivated { get; }

        /// <summary>
        /// Gets a string value that contains the username value of the conference temporary user.
        /// </summary>
        string UserName { get; }
    }
}
