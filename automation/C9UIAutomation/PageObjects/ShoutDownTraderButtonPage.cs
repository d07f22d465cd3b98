/*
 * Captures a shout down button on the trader page as a six-field string dictionary, pausing 1500
 * ms before reading inherited TraderButtonPage properties.
 */
#nullable enable

using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// Shout Down button in Trader page.
/// </summary>
public class ShoutDownTraderButtonPage : TraderButtonPage, IShoutDownTraderButtonPage
{
    public ShoutDownTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
    {
    }

    public override Dictionary<string, string> GetData()
    {
        Thread.Sleep(1500);

        // Holds the same keys as the hoot page, with "Device" taken from DeviceText.
        return new Dictionary<string, string>
        {
            { "Label", Label },
            { "Type", Type.ToString() },
            { "Status", Status },
            { "ButtonLabel", ButtonLabel },
            { "ButtonContent", ButtonContentText },
            { "Device", DeviceText }
        };
    }
}
