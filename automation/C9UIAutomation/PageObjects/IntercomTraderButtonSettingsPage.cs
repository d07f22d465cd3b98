using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Intercom button in Trader Button Settings Page.
    /// </summary>
    public class IntercomTraderButtonSettingsPage : TraderButtonSettingsPage, IIntercomTraderButtonSettingsPage
    {
        /// <summary>
        /// Declares nothing new. It exists so that the Intercom settings page has its own interface
        /// type.
        /// </summary>
        public IntercomTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
