#nullable enable

using System.Windows.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// Page for configuring a group-assigned or group-broadcast button in the Trader Button Settings page.
/// </summary>
public class GroupAssignButtonSettingPage : GroupButtonPageBase, IGroupAssignedButtonSettingPage
{
    /// <summary>
    /// Only TraderButtonSettingsPage and similar page types can build this page, since the
    /// constructor is internal; it forwards both elements unchanged to GroupButtonPageBase.
    /// </summary>
    internal GroupAssignButtonSettingPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
    {
    }

    /// <inheritdoc />
    public string AssignedButtonLabel()
    {
        // Returns the Name property of the name text element, so the label is whatever the UI
        // Automation tree exposes for it.
        return GetNameText().Name;
    }

    /// <inheritdoc />
    public void RemoveButton()
    {
        // Clicks the remove control once and returns without waiting for the assigned button to
        // disappear.
        GetRemoveButton().Click();
    }
}
