/*
 * Empty trader button page, separate from the floating one. It reports no fields and reuses the
 * shared empty-button click and context menu actions.
 */
using System;
using System.Collections.Generic;

using C9UIAutomation.Elements;



namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// DORBEDEX Empty Trader Button (not FLT empty TB)
    /// </summary>
    public class EmptyTraderButtonPage : EditableEmptyTraderButtonPage, IEmptyTraderButtonPage
    {
        public EmptyTraderButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            // Returns an empty dictionary, not null.
            return new();
        }

        ITraderButtonPage ITraderButtonPage.Click()
        {
            return Click();
        }
    }
}
