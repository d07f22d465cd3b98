/*
 * Captures a pending trader button as a three-field dictionary of label, type and button label,
 * after a 1500 ms pause.
 */
using System.Collections.Generic;
using System.Threading;

using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class PendingTraderButtonPage : TraderButtonPage, IPendingTraderButtonPage
    {
        public PendingTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            Thread.Sleep(1500);

            // This page records no Status entry, unlike every other page here that returns fields.
            return new Dictionary<string, string>
            {
                { "Label", Label },
                { "Type", Type.ToString() },
                { "ButtonLabel", ButtonLabel }
            };
        }
    }
}
