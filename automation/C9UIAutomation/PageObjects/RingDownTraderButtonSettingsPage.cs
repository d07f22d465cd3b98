#nullable enable

using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// Ring Down button in Trader Button Settings Page.
/// </summary>
public class RingDownTraderButtonSettingsPage : TraderButtonSettingsPage, IRingDownTraderButtonSettingsPage
{
    /// <summary>
    /// The constructor only forwards its arguments. The Ring Down settings page reuses
    /// TraderButtonSettingsPage unchanged.
    /// </summary>
    public RingDownTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
    {
    }
}
