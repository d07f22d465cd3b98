/*
 * Captures a group button on the trader page as a five-field string dictionary, read from
 * inherited TraderButtonPage properties after a 1500 ms pause.
 */
#nullable enable

using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects;

/// <summary>
/// Group button in Trader page.
/// </summary>
public class GroupTraderButtonPage : TraderButtonPage, IGroupTraderButtonPage
{
    public GroupTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
    {
    }

    public override Dictionary<string, string> GetData()
    {
        Thread.Sleep(1500);

        // "ButtonContent" holds ButtonContentText. Unlike the hoot and intercom pages, this page
        // records no Device entry.
        return new Dictionary<string, string>
        {
            { "Label", Label },
            { "Type", Type.ToString() },
            { "Status", Status },
            { "ButtonLabel", ButtonLabel },
            { "ButtonContent", ButtonContentText }
        };
    }
}
