/*
 * The read-only fields of a group connection row: both sides' groups, the counterparty firm, the
 * button label and page, and an integer subscriber count.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityGroupConnectionsListItem
    {
        string MyGroup { get; }
        string CounterpartyFirm { get; }
        string CounterpartyGroup { get; }
        string ButtonLabel { get; }
        int Subscribers { get; }
        string Page { get; }
    }
}
