/*
 * Wraps one row of the group connections grid. Each property reads its cell live, by fixed column
 * index, every time it is accessed. Cache reads all of them at once, together with the row id and
 * the add and remove button states from the base class, into a snapshot that keeps its values
 * after the grid changes.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class
        CommunityGroupConnectionsListItemPage : CommunityConnectionsApprovalListItemPageBase
            <CommunityGroupConnectionsListItemCache>, ICommunityGroupConnectionsListItemPage
    {
        internal CommunityGroupConnectionsListItemPage(IWindowElement windowElement,
            IElement element) : base(windowElement, element)
        {
        }

        public string MyGroup
        {
            // Cell indexes 0 to 5 in this class must follow the grid's column order for the group
            // tab.
            get { return GetDataGridTextElement(0).Text; }
        }

        public string CounterpartyFirm
        {
            get { return GetDataGridTextElement(1).Text; }
        }

        public string CounterpartyGroup
        {
            get { return GetDataGridTextElement(2).Text; }
        }

        public string ButtonLabel
        {
            get { return GetDataGridTextElement(3).Text; }
        }

        /// <summary>
        /// int.Parse throws FormatException if the cell text in column 4 is empty or not a whole
        /// number.
        /// </summary>
        public int Subscribers
        {
            get { return int.Parse(GetDataGridTextElement(4).Text); }
        }

        public string Page
        {
            get { return GetDataGridTextElement(5).Text; }
        }

        /// <summary>
        /// Each property call reads the grid again, so the snapshot holds the values present while
        /// this method runs.
        /// </summary>
        public override CommunityGroupConnectionsListItemCache Cache()
        {
            return new CommunityGroupConnectionsListItemCache(MyGroup, CounterpartyFirm, CounterpartyGroup, ButtonLabel,
                Subscribers, Page, GetId(), HasAddButton, AddButtonEnabled, HasRemoveButton, RemoveButtonEnabled);
        }
    }
}
