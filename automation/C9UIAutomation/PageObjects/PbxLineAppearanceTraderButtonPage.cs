/*
 * Captures a PBX line appearance button on the trader page as an eight-field string dictionary,
 * pausing 1500 ms before reading inherited TraderButtonPage properties.
 */
using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// PBX Line Appearance button in Trader page.
    /// </summary>
    public class PbxLineAppearanceTraderButtonPage : TraderButtonPage, IPbxLineAppearanceTraderButtonPage
    {
        public PbxLineAppearanceTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            Thread.Sleep(1500);

            // Adds ExtensionNumber and InstanceId to the common fields, with InstanceId stored
            // under the key "Instance". PbxSpeedDialTraderButtonPage builds the same eight keys.
            return new Dictionary<string, string>
            {
                { "Label", Label },
                { "Type", Type.ToString() },
                { "Status", Status },
                { "ButtonLabel", ButtonLabel },
                { "ButtonContent", ButtonContentText },
                { "Device", DeviceText },
                { "ExtensionNumber", ExtensionNumber },
                { "Instance", InstanceId }
            };
        }
    }
}
