/*
 * Captures an audio broadcast button on the trader page as a string dictionary, reading inherited
 * TraderButtonPage properties after a fixed pause.
 */
using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class AudioBroadcastTraderButtonPage : TraderButtonPage, IAudioBroadcastTraderButtonPage
    {
        public AudioBroadcastTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            // Blocks the calling thread for 1500 ms before any property is read, so each call
            // takes at least 1.5 seconds.
            Thread.Sleep(1500);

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
