#nullable enable

using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// Shout Down button in Trader Button Settings Page.
/// </summary>
public class ShoutDownTraderButtonSettingsPage : TraderButtonSettingsPage, IShoutDownTraderButtonSettingsPage
{
    /// <summary>
    /// Declares no members. It gives the Shout Down settings page a distinct type for its
    /// interface.
    /// </summary>
    public ShoutDownTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement,
        element)
    {
    }
}
