using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Button subscriber object read from the conference user page.
    /// </summary>
    public class ButtonSubscriber : IButtonSubscriber
    {
        /// <summary>
        /// Gets a boolean value that indicates whether warning tone is enabled for participating users in this conference.
        /// </summary>
        public bool IsWarningToneEnabled { get; }

        /// <summary>
        /// Gets a boolean value that indicates whether global mute is activated for participating users in this conference.
        /// </summary>
        public bool IsGlobalMuteActivated { get; }

        /// <summary>
        /// Gets a string value that contains the username value of the conference temporary user.
        /// </summary>
        public string UserName { get; }

        /// <summary>
        /// The flags are read from strings that the page exposes, and the username comes from its
        /// text element. Each value is captured once.
        /// </summary>
        internal ButtonSubscriber(ButtonUserPageBase pageBase)
        {
            UserName = pageBase.GetUserNameText().Name;
            // Anything that does not parse as a boolean counts as false rather than throwing. That
            // includes null, an empty string or "yes". "True" in any letter case counts as true.
            IsWarningToneEnabled = bool.TryParse(pageBase.IsWarningToneString, out var isWarningTone) && isWarningTone;
            IsGlobalMuteActivated = bool.TryParse(pageBase.IsGlobalMuteActivatedString, out var isGlobalMute) && isGlobalMute;
        }
    }
}
