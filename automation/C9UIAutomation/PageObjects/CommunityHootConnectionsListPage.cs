/*
 * List page for the hoot connections tab. GetItemList wraps each DataGridRow found relative to the
 * grid element as a hoot row page object, building new wrappers on every call. These wrappers read
 * fewer columns than the group rows, which is why the connections page checks the selected tab
 * before creating this list.
 */
using System.Collections.Generic;
using System.Linq;
using C9UIAutomation.Elements;


namespace C9UIAutomation.PageObjects
{
    public class
        CommunityHootConnectionsListPage :
            CommunityConnectionsListPageWithDetailsBase<
                CommunityHootConnectionsListItemPage,
                CommunityHootConnectionsListItemCache
            >,
            ICommunityHootConnectionsListPage,
            IScrollableVertical
    {
        public CommunityHootConnectionsListPage(IWindowElement windowElement, ILegacyDataGridElement element,
            IElement outerElement) :
            base(windowElement, element, outerElement)
        {
        }

        public override List<CommunityHootConnectionsListItemPage> GetItemList()
        {
            return WaitCreateElementList<IElement>(Locate.ByElement(Element),
                    Locate.ByClassName("DataGridRow", ReferenceType.Relative))
                .GetItems()
                .Select(l => new CommunityHootConnectionsListItemPage(WindowElement, l)).ToList();
        }
    }
}
