/*
 * Extends IPageBase into a panel of trader buttons, with one enumeration of its ITraderButtonPage
 * items.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IPagePanelPage : IPageBase
    {
        IEnumerable<ITraderButtonPage> GetTraderButtons();
    }
}
