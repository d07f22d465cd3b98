using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Non Multicast Hoot button in Trader Button Settings Page.
    /// </summary>
    public class NonMulticastHootTraderButtonSettingsPage : TraderButtonSettingsPage, INonMulticastHootTraderButtonSettingsPage
    {
        /// <summary>
        /// This type inherits everything from TraderButtonSettingsPage. It only distinguishes the
        /// non multicast hoot settings page by type.
        /// </summary>
        public NonMulticastHootTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(
            windowElement, element)
        {
        }
    }
}
