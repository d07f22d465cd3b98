#nullable enable

using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// CDT Line Appearance button in Trader Button Settings Page.
/// </summary>
public class CdtLineAppearanceTraderButtonSettingsPage : TraderButtonSettingsPage, ICdtLineAppearanceTraderButtonSettingsPage
{
    /// <summary>
    /// All behaviour comes from TraderButtonSettingsPage. This type only marks the CDT Line
    /// Appearance settings page for its interface.
    /// </summary>
    public CdtLineAppearanceTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(
        windowElement, element)
    {
    }
}
