using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Active Participants button subscriber (also called a Button Subscriber) object.
    /// Represents the Active conference the representative subscriber shows on the conference type button.
    /// Active conferences, which have the highest priority in the Conference User page, are conferences
    /// that the representative user has joined and where audio communication is available.
    /// </summary>
    public class ButtonActiveParticipants : IButtonSubscriber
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
        /// Only UserName is read here. IsWarningToneEnabled and IsGlobalMuteActivated are never
        /// assigned, so they are always false for this subscriber type, whatever the page shows.
        /// </summary>
        internal ButtonActiveParticipants(ButtonUserPageBase pageBase)
        {
            // The value is the Name of the username text element, read once at construction. It
            // does not follow later changes on the page.
            UserName = pageBase.GetUserNameText().Name;
        }
    }
}
