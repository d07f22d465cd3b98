/*
 * Lists the rows of the history search grid and wraps a chosen row as its own page object.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.HistoryPages;

namespace C9UIAutomation.PageObjects
{
    public class HistorySearchPageBase : PageBase
    {
        #region Grid Elements

        internal IElementList<IElement> GetDataGridListElement()
        {
            // Uses the page element itself as the container and collects the elements of class
            // DataGridRow located relative to it.
            return WaitCreateElementList<IElement>(
                Locate.ByElement(Element),
                Locate.ByClassName("DataGridRow", ReferenceType.Relative, Element));
        }

        internal IHistorySearchRowPage GetSearchResultRow(IElement element)
        {
            // Creates a new row page on each call, sharing this page's window.
            return new HistorySearchRowPage(WindowElement, element);
        }

        #endregion

        public HistorySearchPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
