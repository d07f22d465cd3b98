/*
 * Lists the rows of an intercom connections data grid as item page objects. The base class
 * supplies the grid, window and outer element, and this class turns the grid's rows into items.
 */
using C9UIAutomation.Elements;
using System.Collections.Generic;
using System.Linq;

namespace C9UIAutomation.PageObjects
{
    public class CommunityIntercomConnectionsListPage:
        CommunityConnectionsListPageWithDetailsBase<CommunityIntercomConnectionsListItemPage, CommunityIntercomConnectionsListItemCache>,
        ICommunityIntercomConnectionsListPage
    {
        public CommunityIntercomConnectionsListPage(IWindowElement windowElement, ILegacyDataGridElement element, IElement outerElement)
            : base(windowElement, element, outerElement)
        {
        }

        public override List<CommunityIntercomConnectionsListItemPage> GetItemList()
        {
            // Waits for the elements with class name DataGridRow, located relative to the grid
            // element, and wraps each one in an item page that shares the window element.
            var itemElements = this.WaitCreateElementList<IElement>(Locate.ByElement(Element), Locate.ByClassName("DataGridRow", ReferenceType.Relative)).GetItems();
            return  itemElements.Select( l => new CommunityIntercomConnectionsListItemPage(WindowElement, l)).ToList();
        }
    }
}
