/*
 * Captures a SIP dynamic intercom button on the trader page as a three-field dictionary of label,
 * type and status, read with no pause.
 */
#nullable enable

using System.Collections.Generic;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// SIP Dynamic Intercom button in Trader page.
/// </summary>
public class SipDynamicIntercomTraderButtonPage : TraderButtonPage, ISipDynamicIntercomTraderButtonPage
{
    public SipDynamicIntercomTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement,
        element)
    {
    }

    public override Dictionary<string, string> GetData()
    {
        // This button type records no ButtonLabel entry.
        return new Dictionary<string, string>
        {
            { "Label", Label },
            { "Type", Type.ToString() },
            { "Status", Status }
        };
    }
}
