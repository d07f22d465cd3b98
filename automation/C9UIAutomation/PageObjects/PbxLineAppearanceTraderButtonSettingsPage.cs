using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// PBX Line Appearance button in Trader Button Settings Page.
    /// </summary>
    public class PbxLineAppearanceTraderButtonSettingsPage : TraderButtonSettingsPage, IPbxLineAppearanceTraderButtonSettingsPage
    {
        /// <summary>
        /// Adds no behaviour. The constructor forwards both elements so that the PBX Line
        /// Appearance page satisfies its interface.
        /// </summary>
        public PbxLineAppearanceTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(
            windowElement, element)
        {
        }
    }
}
