using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// PBX Speed Dial/Intercom button in Trader Button Settings Page.
    /// </summary>
    public class PbxSpeedDialTraderButtonSettingsPage : TraderButtonSettingsPage, IPbxSpeedDialTraderButtonSettingsPage
    {
        /// <summary>
        /// Only forwards to the base class. The PBX Speed Dial settings page differs from the base
        /// by type alone.
        /// </summary>
        public PbxSpeedDialTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement,
            element)
        {
        }
    }
}
