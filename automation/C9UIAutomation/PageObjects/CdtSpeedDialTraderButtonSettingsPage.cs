#nullable enable

using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// CDT Speed Dial/Intercom button in Trader Button Settings Page.
/// </summary>
public class CdtSpeedDialTraderButtonSettingsPage : TraderButtonSettingsPage, ICdtSpeedDialTraderButtonSettingsPage
{
    /// <summary>
    /// Adds no members of its own. It gives the CDT Speed Dial settings page its own type for its
    /// interface.
    /// </summary>
    public CdtSpeedDialTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement,
        element)
    {
    }
}
