using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Subscriber shown on a Hoot button.
    /// </summary>
    public class HootButtonSubscriber : IHootButtonSubscriber
    {
        /// <summary>
        /// Gets a boolean value that indicates whether the subscriber is a talker.
        /// </summary>
        public bool IsTalker { get; }

        /// <summary>
        /// Gets the first name of the subscriber.
        /// </summary>
        public string FirstName { get; }

        /// <summary>
        /// Gets the last name of the subscriber.
        /// </summary>
        public string LastName { get; }

        /// <summary>
        /// Names are captured once from their text elements. The talker flag is parsed strictly.
        /// </summary>
        internal HootButtonSubscriber(HootButtonUserPageBase pageBase)
        {
            FirstName = pageBase.GetFirstNameText().Name;
            LastName = pageBase.GetLastName().Name;
            // bool.Parse throws on null or on any text other than true or false in any case. An
            // unexpected value therefore fails construction instead of reading as false.
            IsTalker = bool.Parse(pageBase.IsTalkerString);
        }
    }
}
