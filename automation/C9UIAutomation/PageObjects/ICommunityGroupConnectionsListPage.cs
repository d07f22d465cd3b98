/*
 * A group connections list with details and two grouping modes. Each mode is read as a flag and
 * flipped by its Toggle method.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityGroupConnectionsListPage : ICommunityConnectionsListPageWithDetails
    {
        bool GroupByMyGroups { get; }
        bool GroupByCounterparty { get; }
        void ToggleGroupByMyGroup();
        void ToggleGroupByCounterparty();
    }
}
