using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Subscriber shown on a CDT Line Appearance button.
    /// </summary>
    public class CdtLineAppearanceButtonSubscriber : ICdtLineAppearanceButtonSubscriber
    {
        /// <summary>
        /// Gets the name of the subscriber.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Copies the name text element's Name once. Later changes on the page are not seen.
        /// </summary>
        internal CdtLineAppearanceButtonSubscriber(CdtLineAppearanceButtonUserPageBase pageBase)
        {
            Name = pageBase.GetNameText().Name;
        }
    }
}
