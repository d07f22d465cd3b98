/*
 * Captures a ring down button on the trader page as a ten-field string dictionary after a 1500 ms
 * pause. It adds privacy and priority values and their display flags.
 */
#nullable enable

using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// Ring Down button in Trader page.
/// </summary>
public class RingDownTraderButtonPage : TraderButtonPage, IRingDownTraderButtonPage
{
    public RingDownTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
    {
    }

    public override Dictionary<string, string> GetData()
    {
        Thread.Sleep(1500);

        // The two display flags are stored as ToString text, and IsPriorityDisplay appears under
        // the key "IsPriorityDisplayed".
        return new Dictionary<string, string>
        {
            { "Label", Label },
            { "Type", Type.ToString() },
            { "Status", Status },
            { "ButtonLabel", ButtonLabel },
            { "ButtonContent", ButtonContentText },
            { "Device", DeviceText },
            { "Privacy", Privacy },
            { "Priority", Priority },
            { "IsPrivacyDisplayed", IsPrivacyDisplayed.ToString() },
            { "IsPriorityDisplayed", IsPriorityDisplay.ToString() }
        };
    }
}
