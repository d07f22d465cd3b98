/*
 * Holds a previously used search term as a selectable row of type Recent; the term is fixed at
 * construction.
 */
namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchRecentItem : GlobalSearchItemBase
    {
        public GlobalSearchRecentItem(string searchTerm)
        {
            SearchTerm = searchTerm;
        }

        public override bool Selectable => true;

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Recent;

        public string SearchTerm { get; }
    }
}
