using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Firm button subscriber (also called a Button Subscriber) object.
    /// Represents the Firm conference the representative subscriber shows on the conference type button.
    /// Firm conferences represent all the conferences in DORBEDEX. There is only one Firm conference in any firm.
    /// </summary>
    public class ButtonFirmSubscriber : IButtonSubscriber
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
        /// Only UserName is filled in. The warning tone and global mute flags stay at their default
        /// of false no matter what state is displayed.
        /// </summary>
        internal ButtonFirmSubscriber(ButtonUserPageBase pageBase)
        {
            // This is a snapshot of the username text element's Name taken at construction. Later
            // UI changes are not reflected.
            UserName = pageBase.GetUserNameText().Name;
        }
    }
}
