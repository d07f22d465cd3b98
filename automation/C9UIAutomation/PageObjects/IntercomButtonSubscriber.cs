using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Subscriber shown on an Intercom button.
    /// </summary>
    public class IntercomButtonSubscriber : IIntercomButtonSubscriber
    {
        /// <summary>
        /// Gets a boolean value that indicates whether do not disturb is enabled for the subscriber.
        /// </summary>
        public bool IsDoNotDisturbEnabled { get; }

        /// <summary>
        /// Gets a boolean value that indicates whether mute is enabled for the subscriber.
        /// </summary>
        public bool IsMuteEnabled { get; }

        /// <summary>
        /// Gets the username of the subscriber.
        /// </summary>
        public string UserName { get; }

        /// <summary>
        /// The username is captured once. Both flags are parsed strictly from strings that the page
        /// exposes.
        /// </summary>
        internal IntercomButtonSubscriber(IntercomButtonUserPageBase pageBase)
        {
            UserName = pageBase.GetUsernameText().Name;
            // bool.Parse throws if the page string is null or is not a boolean. This makes the
            // failure visible instead of silently defaulting to false.
            IsDoNotDisturbEnabled = bool.Parse(pageBase.IsDoNotDisturbEnabledString);
            IsMuteEnabled = bool.Parse(pageBase.IsMuteEnabledString);
        }
    }
}
