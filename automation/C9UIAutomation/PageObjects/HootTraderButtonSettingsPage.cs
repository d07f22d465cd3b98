using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Hoot instance button in Trader Button Settings Page.
    /// </summary>
    public class HootTraderButtonSettingsPage : TraderButtonSettingsPage, IHootTraderButtonSettingsPage
    {
        /// <summary>
        /// The constructor just forwards its arguments. Hoot settings behaviour is entirely
        /// inherited from TraderButtonSettingsPage.
        /// </summary>
        public HootTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
