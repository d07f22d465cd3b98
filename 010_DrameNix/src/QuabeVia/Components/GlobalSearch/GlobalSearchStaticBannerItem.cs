/*
 * A non-selectable list entry that shows a message with a banner type. Both are fixed at
 * construction, so a different message needs a new item.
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

        public string Message { get; }
        public GlobalSearchBannerType Type { get; }
        public override bool Selectable => false;

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Banner;
    }
}
