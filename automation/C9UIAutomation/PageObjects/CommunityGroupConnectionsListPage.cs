/*
 * List page for the group connections tab. It turns each DataGridRow under the grid into a row
 * page object and exposes the two grouping check boxes. The check boxes are found by automation id
 * relative to the outer page element, not the grid, and are looked up again on every call.
 */
using System.Collections.Generic;
using System.Linq;
using C9UIAutomation.Elements;


namespace C9UIAutomation.PageObjects
{
    public class
        CommunityGroupConnectionsListPage :
            CommunityConnectionsListPageWithDetailsBase<
                CommunityGroupConnectionsListItemPage,
                CommunityGroupConnectionsListItemCache
            >,
            ICommunityGroupConnectionsListPage,
            IScrollableVertical
    {
        public CommunityGroupConnectionsListPage(IWindowElement windowElement, ILegacyDataGridElement element,
            IElement outerElement) :
            base(windowElement, element, outerElement)
        {
        }

        /// <summary>
        /// Reads the check box's current state; ToggleGroupByMyGroup clicks the same box, so each
        /// toggle flips this value.
        /// </summary>
        public bool GroupByMyGroups
        {
            get
            {
                return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ConnectionMyGroupChk",
                    ReferenceType.Relative, OuterPageElement)).Checked;
            }
        }

        public bool GroupByCounterparty
        {
            get
            {
                return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ConnectionCounterPtyChk",
                    ReferenceType.Relative, OuterPageElement)).Checked;
            }
        }

        public void ToggleGroupByMyGroup()
        {
            WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ConnectionMyGroupChk",
                ReferenceType.Relative, OuterPageElement)).Click();
        }

        public void ToggleGroupByCounterparty()
        {
            WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ConnectionCounterPtyChk",
                ReferenceType.Relative, OuterPageElement)).Click();
        }


        /// <summary>
        /// Each call builds new row wrappers from the rows present at that moment. Rows are found
        /// by class name relative to the grid element.
        /// </summary>
        public override List<CommunityGroupConnectionsListItemPage> GetItemList()
        {
            return WaitCreateElementList<IElement>(Locate.ByElement(Element),
                    Locate.ByClassName("DataGridRow", ReferenceType.Relative)).GetItems()
                .Select(l => new CommunityGroupConnectionsListItemPage(WindowElement, l))
                .ToList();
        }
    }
}
