/*
 * Lists the outcomes a pagination drop can resolve to, starting with Invalid.
 */
namespace QuabeVia.Components.Community.Pagination.Adapters
{
    public enum DropResult
    {
        Invalid,
        Undecided,
        Insert,
        Replace,
        Move,
        Swap
    }
}
