/*
 * Holds a fixed header text shown as a non-selectable row of type Header in global search results.
 */
namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchStaticHeaderItem : GlobalSearchItemBase
    {
        public GlobalSearchStaticHeaderItem(string header)
        {
            Header = header;
        }

        public override bool Selectable => false;
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Header;
        public string Header { get; }
    }
}
