/*
 * Empty floating trader button page that reports no fields and exposes the inherited click through
 * its interface.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;


namespace C9UIAutomation.PageObjects
{
    public class EmptyFloatTraderButtonPage : EditableEmptyTraderButtonPage, IEmptyFloatTraderButtonPage
    {
        public EmptyFloatTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            return new();
        }

        /// <summary>
        /// Sends the interface Click to the inherited Click, which clicks the root element when it
        /// is an Element and returns this page.
        /// </summary>
        ITraderButtonPage ITraderButtonPage.Click()
        {
            return Click();
        }
    }
}
