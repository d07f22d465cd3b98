/*
 * Captures a non-multicast hoot button on the trader page as a string dictionary with the same six
 * keys as the hoot button page, read without any pause.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Non-Multicast hoot button in Trader Page.
    /// </summary>
    public class NonMulticastHootTraderButtonPage : TraderButtonPage, INonMulticastHootTraderButtonPage
    {
        public NonMulticastHootTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            // "Device" holds DeviceText and "ButtonContent" holds ButtonContentText; Type is
            // stored as its ToString text.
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
