/*
 * Slot that starts out holding the shared blank dial pad item and always reports IsFloat. IsBlank
 * stays true only while Item is that same shared instance, compared by reference.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.Pagination
{
    public class FloatPaginationItem : PaginationItemBase
    {
        public FloatPaginationItem(IPaginationLayoutEditService paginationLayoutEditService)
        : base(BlankDialPadItem.Instance, paginationLayoutEditService)
        {
        }

        public override bool IsBlank => Item == BlankDialPadItem.Instance;

        public override bool IsFloat => true;
    }
}
