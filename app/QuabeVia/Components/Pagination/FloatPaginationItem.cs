/*
 * A float slot that is built around the shared blank dial-pad item, so it reports blank only while
 * its Item is still that same instance.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.Pagination
{
    public class FloatPaginationItem : PaginationItemBase
    {
        public FloatPaginationItem(IPaginationLayoutEditService paginationLayoutEditService) : base(BlankDialPadItem.Instance, paginationLayoutEditService)
        {
        }

        public override bool IsBlank => Item == BlankDialPadItem.Instance;

        public override bool IsFloat => true;
    }
}
