#nullable enable

using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// SIP dynamic intercom button in Trader Button Settings Page.
/// </summary>
public class SipDynamicIntercomTraderButtonSettingsPage : TraderButtonSettingsPage, ISipDynamicIntercomTraderButtonSettingsPage
{
    /// <summary>
    /// Only forwards to the base class. The SIP dynamic intercom settings page is distinguished by
    /// type alone.
    /// </summary>
    public SipDynamicIntercomTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
    {
    }
}
