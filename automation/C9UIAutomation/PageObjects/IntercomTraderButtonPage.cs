/*
 * Captures an intercom button on the trader page as a nine-field string dictionary after a 1500 ms
 * pause. It adds receive-call and priority state to the common fields.
 */
#nullable enable

using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// Intercom button in Trader page.
/// </summary>
public class IntercomTraderButtonPage : TraderButtonPage, IIntercomTraderButtonPage
{
    public IntercomTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
    {
    }

    public override Dictionary<string, string> GetData()
    {
        Thread.Sleep(1500);

        // "ReceiveCallText" holds ReceiveCallState, and "IsPriorityDisplayed" holds the ToString
        // text of IsPriorityDisplay, so keys do not match property names one to one.
        return new Dictionary<string, string>
        {
            { "Label", Label },
            { "Type", Type.ToString() },
            { "Status", Status },
            { "ButtonLabel", ButtonLabel },
            { "ButtonContent", ButtonContentText },
            { "Device", DeviceText },
            { "ReceiveCallText", ReceiveCallState },
            { "Priority", Priority },
            { "IsPriorityDisplayed", IsPriorityDisplay.ToString() }
        };
    }
}
