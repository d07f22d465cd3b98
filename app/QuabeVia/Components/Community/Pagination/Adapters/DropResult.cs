/*
 * Lists the outcomes a drop can have in pagination: invalid, not yet decided, insert, replace,
 * move or swap.
 */
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Pagination;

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
