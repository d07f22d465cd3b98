/*
 * Captures a PBX speed dial button on the trader page as a string dictionary, pausing 1500 ms and
 * then reading inherited TraderButtonPage properties.
 */
using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// PBX Speed Dial button in Trader page.
    /// </summary>
    public class PbxSpeedDialTraderButtonPage : TraderButtonPage, IPbxSpeedDialTraderButtonPage
    {
        public PbxSpeedDialTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            Thread.Sleep(1500);

            // Uses the same eight keys as the PBX line appearance page, including ExtensionNumber,
            // and stores InstanceId under "Instance".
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
