/*
 * Wraps one row of the intercom connections grid, reading each field live from its cell at a fixed
 * column index on every access. Cache gathers those values with the row id and the button states
 * from the base class into a snapshot that no longer depends on the grid.
 */
using C9UIAutomation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class
        CommunityIntercomConnectionsListItemPage : CommunityConnectionsApprovalListItemPageBase
            <CommunityIntercomConnectionsListItemCache>, ICommunityIntercomConnectionsListItemPage
    {
        internal CommunityIntercomConnectionsListItemPage(IWindowElement windowElement,
            IElement element) : base(windowElement, element)
        {
        }

        public string IntercomUsers
        {
            // Cells 0 to 5 follow the intercom tab's column order, which differs from the group
            // and hoot tabs.
            get { return GetDataGridTextElement(0).Text; }
        }

        public string Groups
        {
            get { return GetDataGridTextElement(1).Text; }
        }

        public string ButtonLabel
        {
            get { return GetDataGridTextElement(2).Text; }
        }

        public int Subscribers
        {
            // int.Parse throws FormatException if the cell text in column 3 is empty or not a
            // whole number.
            get { return int.Parse(GetDataGridTextElement(3).Text); }
        }

        public string Type
        {
            get { return GetDataGridTextElement(4).Text; }
        }

        public string Page
        {
            get { return GetDataGridTextElement(5).Text; }
        }

        /// <summary>
        /// Every property access reads the grid again, so the snapshot holds the row's values as
        /// they are while this runs.
        /// </summary>
        public override CommunityIntercomConnectionsListItemCache Cache()
        {
            return new CommunityIntercomConnectionsListItemCache(IntercomUsers, Groups, ButtonLabel, Subscribers,
                Type, Page, GetId(), HasAddButton, AddButtonEnabled, HasRemoveButton, RemoveButtonEnabled);
        }
    }
}
