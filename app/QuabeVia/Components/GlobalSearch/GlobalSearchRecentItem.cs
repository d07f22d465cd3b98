/*
 * Represents an earlier search term as a selectable recent-search result and holds only that term.
 */
namespace QuabeVia.Components.GlobalSearch
{
  public class GlobalSearchRecentItem : GlobalSearchItemBase
  {
    public override bool Selectable => true;

    public override GlobalSearchItemType ItemType => GlobalSearchItemType.Recent;

    public string SearchTerm { get; }

    public GlobalSearchRecentItem(string searchTerm)
    {
      SearchTerm = searchTerm;
    }
  }
}
