/*
 * Captures a TV audio button on the trader page as a five-field string dictionary, pausing 1500 ms
 * before reading inherited TraderButtonPage properties.
 */
using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class TvAudioTraderButtonPage : TraderButtonPage, ITvAudioTraderButtonPage
    {
        public TvAudioTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            Thread.Sleep(1500);

            // Uses the same keys as the audio broadcast page and has no ButtonContent entry;
            // "Device" holds DeviceText.
            return new Dictionary<string, string>
            {
                { "Label", Label },
                { "Type", Type.ToString() },
                { "Status", Status },
                { "ButtonLabel", ButtonLabel },
                { "Device", DeviceText }
            };
        }
    }
}
