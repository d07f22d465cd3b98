/*
 * Captures a hoot button on the trader page as a six-field string dictionary read straight from
 * inherited TraderButtonPage properties.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Hoot button in Trader page.
    /// </summary>
    public class HootTraderButtonPage : TraderButtonPage, IHootTraderButtonPage
    {
        public HootTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            // Unlike the audio broadcast and intercom pages, this page reads without a pause, so a
            // call returns as soon as the properties are read.
            return new()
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
}
