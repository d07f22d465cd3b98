/*
 * Reads a panel that holds several pages. It can list the pages, their titles and their trader
 * buttons, searching either the whole panel element or only the page found by its name.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class PagesPanelPageBase : PageBase
    {
        public PagesPanelPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        internal IButtonElement GetTraderButtonButton(string label)
        {
            // Finds one button by its name with ReferenceType.Relative, rather than by the
            // TraderButton automation id that the list getters use.
            return WaitCreateElement<IButtonElement>(Locate.ByName(label, ReferenceType.Relative));
        }

        internal IElementList<IButtonElement> GetTraderButtonList()
        {
            return WaitCreateElementList<IButtonElement>(
                Locate.ByElement(Element), Locate.ByAutomationId("TraderButton"));
        }

        internal IElementList<IButtonElement> GetPageTraderButtonList(string label)
        {
            // The first locator picks the item named label and the second collects the
            // TraderButton items beneath it, so only that page's buttons come back.
            return WaitCreateElementList<IButtonElement>(
                Locate.ByName(label, ReferenceType.Relative),
                Locate.ByAutomationId("TraderButton"));
        }

        internal IElementList<IElement> GetPageTitleList()
        {
            return WaitCreateElementList<IElement>(
                Locate.ByElement(Element), Locate.ByAutomationId("PageLayoutTitle"));
        }

        internal IElementList<IElement> GetPageList()
        {
            return WaitCreateElementList<IElement>(
                Locate.ByElement(Element), Locate.ByAutomationId("ButtonPadPagePagePanel"));
        }

        internal IElement GetFirstPage()
        {
            // Not scoped to Element like GetPageList; it is created as a button element but
            // returned as a plain IElement.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonPadPagePagePanel"));
        }
    }
}
