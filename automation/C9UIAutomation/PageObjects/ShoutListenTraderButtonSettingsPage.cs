using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Shout Listen button in Trader Button Settings Page.
    /// </summary>
    public class ShoutListenTraderButtonSettingsPage : TraderButtonSettingsPage, IShoutListenTraderButtonSettingsPage
    {
        /// <summary>
        /// This type inherits all behaviour. It exists only to give Shout Listen settings its own
        /// interface type.
        /// </summary>
        public ShoutListenTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
