/*
 * Wraps one row of the hoot connections grid. It reads cells 0 to 2 as the button label,
 * subscriber count and page, and Cache copies them with the row id and button states into an
 * immutable snapshot.
 */
using C9UIAutomation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class
        CommunityHootConnectionsListItemPage : CommunityConnectionsApprovalListItemPageBase
            <CommunityHootConnectionsListItemCache>, ICommunityHootConnectionsListItemPage
    {
        internal CommunityHootConnectionsListItemPage(IWindowElement windowElement,
            IElement element) : base(windowElement, element)
        {
        }

        public string ButtonLabel
        {
            get { return GetDataGridTextElement(0).Text; }
        }

        public int Subscribers
        {
            // int.Parse throws FormatException if the cell text is empty or not a whole number.
            get { return int.Parse(GetDataGridTextElement(1).Text); }
        }

        public string Page
        {
            get { return GetDataGridTextElement(2).Text; }
        }

        public override CommunityHootConnectionsListItemCache Cache()
        {
            return new CommunityHootConnectionsListItemCache(ButtonLabel,
                Subscribers, Page, GetId(), HasAddButton, AddButtonEnabled, HasRemoveButton, RemoveButtonEnabled);
        }
    }
}
