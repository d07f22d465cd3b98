/*
 * A pagination item that always reports itself as blank, built on the shared BlankDialPadItem
 * instance and the given layout edit service.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.Pagination
{
    public class BlankPaginationItem : PaginationItemBase
    {
        public override bool IsBlank
        {
            get { return true; }
        }

        public BlankPaginationItem(IPaginationLayoutEditService paginationLayoutEditService)
            :base(BlankDialPadItem.Instance, paginationLayoutEditService)
        {
        }
    }
}
