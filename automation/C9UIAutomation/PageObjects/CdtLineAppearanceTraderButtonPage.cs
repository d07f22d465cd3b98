/*
 * Captures a CDT line appearance button on the trader page as a twelve-field string dictionary,
 * reading inherited TraderButtonPage properties after a 1500 ms pause.
 */
#nullable enable

using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// CDT Line Appearance button in Trader page.
/// </summary>
public class CdtLineAppearanceTraderButtonPage : TraderButtonPage, ICdtLineAppearanceTraderButtonPage
{
    public CdtLineAppearanceTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement,
        element)
    {
    }

    public override Dictionary<string, string> GetData()
    {
        Thread.Sleep(1500);

        // Some keys differ from their property names: "Instance" holds InstanceId and
        // "IsPriorityDisplayed" holds IsPriorityDisplay. The two display flags are stored as their
        // ToString text.
        return new Dictionary<string, string>
        {
            { "Label", Label },
            { "Type", Type.ToString() },
            { "Status", Status },
            { "ButtonLabel", ButtonLabel },
            { "ButtonContent", ButtonContentText },
            { "ExtensionNumber", ExtensionNumber },
            { "Instance", InstanceId },
            { "BoxOnLabel", BoxOnLabel },
            { "Privacy", Privacy },
            { "IsPrivacyDisplayed", IsPrivacyDisplayed.ToString() },
            { "Priority", Priority },
            { "IsPriorityDisplayed", IsPriorityDisplay.ToString() }
        };
    }
}
