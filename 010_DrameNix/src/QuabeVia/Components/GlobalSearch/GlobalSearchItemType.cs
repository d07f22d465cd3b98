/*
 * Defines global search entries. Each item reports its GlobalSearchItemType, whether it can be
 * selected, and its selection state, and the generic form adds the Underlying object it wraps.
 * GlobalSearchBannerType lists three severities.
 */
namespace QuabeVia.Components.GlobalSearch
{
    public enum GlobalSearchBannerType
    {
        Info,
        Warning,
        Error
    }

    public enum GlobalSearchItemType
    {
        Header,
        Recent,
        Banner,
        OpenEnhancedDirectorySearch,
        ShoutDown,
        RingDown,
        Intercom,
        BroadcastGroup,
        Hoot,
        TvAudio,
        SpeedDial,
        ExtensionRegistered,
        ExtensionNotRegistered,
        BoxOn,
        Connection,
        DynamicIntercom,
        Contact,
        CommunityUser,
        CommunityGroup
    }

    public interface IGlobalSearchItem
    {
        bool Selectable { get; }
        bool IsSelected { get; set; }
        GlobalSearchItemType ItemType { get; }
    }

    /// <summary>
    /// T is covariant (out), so an item over a derived type can be used as an item over its base
    /// type.
    /// </summary>
    public interface IGlobalSearchItem<out T> : IGlobalSearchItem
    {
        T Underlying { get; }
    }
}
