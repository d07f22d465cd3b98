/*
 * A pagination slot that always reports itself blank and wraps the shared BlankDialPadItem
 * instance, for places where a slot holds no item.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.Pagination
{
    public class BlankPaginationItem : PaginationItemBase
    {
        public override bool IsBlank => true;

        public BlankPaginationItem(IPaginationLayoutEditService paginationLayoutEditService)
            : base(BlankDialPadItem.Instance, paginationLayoutEditService)
        {
        }
    }
}
