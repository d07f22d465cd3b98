#nullable enable

using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// Group button in Trader Button Settings Page.
/// </summary>
public class GroupTraderButtonSettingsPage : TraderButtonSettingsPage, IGroupTraderButtonSettingsPage
{
    /// <summary>
    /// Only forwards to TraderButtonSettingsPage. The separate type lets callers receive
    /// IGroupTraderButtonSettingsPage.
    /// </summary>
    public GroupTraderButtonSettingsPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
    {
    }
}
