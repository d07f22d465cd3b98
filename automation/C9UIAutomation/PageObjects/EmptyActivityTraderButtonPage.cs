/*
 * Page object for a trader button with empty activity. GetData returns a new empty dictionary on
 * each call, so callers see no data fields.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class EmptyActivityTraderButtonPage : TraderButtonPage, IEmptyActivityTraderButtonPage
    {
        public EmptyActivityTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>();
        }
    }
}
