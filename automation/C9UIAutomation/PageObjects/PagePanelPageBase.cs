/*
 * Finds the trader buttons and the layout title of one page panel. The trader button search is
 * scoped to this panel's element, so buttons on other panels are not matched.
 */
using System;
using System.Linq;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class PagePanelPageBase : PageBase
    {
        public PagePanelPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            // Assigned after the base constructor, which gets only the window here;
            // GetTraderButtonList searches under this element.
            Element = element;
        }

        internal IButtonElement GetTraderButtonButton(string label)
        {
            var buttonList = GetTraderButtonList();
            // Matches Name exactly and takes the first such button in list order.
            return buttonList.GetItems().First(elt => elt.Name == label)
                   ?? throw new Exception("did not find trader button");
        }

        internal IElementList<IButtonElement> GetTraderButtonList()
        {
            return WaitCreateElementList<IButtonElement>(
                Locate.ByElement(Element), Locate.ByAutomationId("TraderButton"));
        }

        internal IElement GetPageTitle()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("PageLayoutTitle"));
        }
    }
}
