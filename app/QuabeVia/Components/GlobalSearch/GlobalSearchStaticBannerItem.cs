/*
 * Carries a message and a banner type as a non-selectable Banner row in global search results;
 * both values are fixed at construction.
 */
namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchStaticBannerItem : GlobalSearchItemBase
    {
        public GlobalSearchStaticBannerItem(string message, GlobalSearchBannerType type)
        {
            Message = message;
            Type = type;
        }

        public override bool Selectable => false;

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Banner;

        public string Message { get; }

        public GlobalSearchBannerType Type { get; }
    }
}
