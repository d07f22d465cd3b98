/*
 * Lists the rows of a TV audio connections data grid as item page objects, with the base class
 * providing the grid and its surrounding elements.
 */
using C9UIAutomation.Elements;
using System.Collections.Generic;
using System.Linq;

namespace C9UIAutomation.PageObjects
{
    public class CommunityTVAudioConnectionsListPage : CommunityConnectionsListPageWithDetailsBase<CommunityTVAudioConnectionsListItemPage, CommunityTVAudioConnectionsListItemCache>, ICommunityTVAudioConnectionsListPage
    {
        public CommunityTVAudioConnectionsListPage(IWindowElement windowElement, ILegacyDataGridElement element, IElement outerElement) : base(windowElement, element, outerElement)
        {
        }

        public override List<CommunityTVAudioConnectionsListItemPage> GetItemList()
        {
            // Waits for the DataGridRow elements located relative to the grid and wraps each one
            // in an item page that shares the window element.
            var itemElements = this.WaitCreateElementList<IElement>(Locate.ByElement(Element), Locate.ByClassName("DataGridRow", ReferenceType.Relative)).GetItems();
            return itemElements.Select(l => new CommunityTVAudioConnectionsListItemPage(WindowElement, l)).ToList();
        }
    }
}
